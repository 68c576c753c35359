/*
 * Renders one playing card as a Unity UI view. setCard turns a card index into sprite keys for the
 * centre, corner suit and corner name images and looks them up in LGVCardSpriteStorage.current;
 * when a key is missing it uses the storage's cardBG sprite and logs a warning. Index 0 instead
 * shows the Art and ArtColor images and hides the face. The highlighted, shadowed and disclosed
 * properties toggle overlay images, setInverted picks which of two corner image sets is visible,
 * and move hands the card from one ILGVCardCollection to another. The content prefix is static and
 * shared by every card, while the rank strings are kept per card.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Game.Common.Card;

using SELSALIO.Common.Events;

namespace SELSALIO.Game.Common.Card {
    /// <summary>
    /// Игральная карта...
    /// </summary>
    public class LGVCard: LGVActiveObject, ILGVCard {
        /// <summary>
        /// Shared by every card at once; setCard compares it only with "joker" to decide whether to
        /// use the alternate centre sprite.
        /// </summary>
        private static string g_prefix = string.Empty;
        public bool placed;
        public bool freezed;
        protected bool inverted; //инвертированная карта или нет

        #region Ссылки
        /// <summary>
        /// The highlighted setter keeps Shine and Shade opposite, so exactly one of them is active
        /// after each change.
        /// </summary>
        [SerializeField] protected Image Shine;
        [SerializeField] protected Image Shade;
        /// <summary>
        /// Root of the face. setCard activates it on every call, while setYellow and setWhite hide
        /// it.
        /// </summary>
        [SerializeField] protected GameObject MainView;
        [SerializeField] protected Image Center;
        [SerializeField] protected Image Name1;
        [SerializeField] protected Image Name2;
        /// <summary>
        /// The Inverted images are a second set of corner images. setInverted shows either them or
        /// the plain Name and Suit images, never both.
        /// </summary>
        [SerializeField] protected Image Name1Inverted;
        [SerializeField] protected Image Name2Inverted;
        [SerializeField] protected Image Suit1;
        [SerializeField] protected Image Suit2;
        [SerializeField] protected Image Suit1Inverted;
        [SerializeField] protected Image Suit2Inverted;
        [SerializeField] protected Image Art;
        [SerializeField] protected Image ArtColor;
        [SerializeField] protected Image Disable;
        #endregion

        #region свойства
        private bool m_highlighted;
        public bool highlighted {
            get { return m_highlighted; }
            // The objects are toggled only on a real change, so the prefab's Shine and Shade must
            // already match the default false when the card is created.
            set {
                if (m_highlighted == value) return;
                m_highlighted = value;
                Shine.gameObject.SetActive(highlighted);
                Shade.gameObject.SetActive(!highlighted);
            }
        }
        private bool m_shadowed;
        public bool shadowed {
            get { return m_shadowed; }
            set {
                if (m_shadowed == value) return;
                m_shadowed = value;
                Disable.gameObject.SetActive(shadowed);
            }
        }
        private bool m_disclosed;
        public bool disclosed {
            get { return m_disclosed; }
            set {
                // There is no change check, so every assignment rebuilds the face. true calls
                // setCard(0), which shows only the art; false calls setCard with m_model.m_id, so
                // m_model must be set first.
                m_disclosed = value;
                if (m_disclosed)
                    setCard(0);
                else
                    setCard(m_model.m_id);
            }
        }
        #endregion
        public float m_animationDuration;
        /// <summary>
        /// Reads the inherited owner as ILGVGame. Writes go through an as-cast to LGVGame, so a
        /// value of any other type is stored as null.
        /// </summary>
        public ILGVGame m_owner { 
            get { return base.m_owner as ILGVGame; } 
            set { base.m_owner = value as LGVGame; } 
        }
        /// <summary>
        /// Creates a card under parent with a 0.7 animation duration, plain corners and disclosed
        /// set to true, which shows only the art. m_model is not set here.
        /// </summary>
        public static LGVCard card(LGVObject prefab, LGVGame parent) {
            GameObject cardObj = prefab.instantiate();
            cardObj.transform.SetParent(parent.transform, false);
            LGVCard card = cardObj.GetComponent<LGVCard>();
            card.m_owner = parent;
            card.m_animationDuration = 0.7f;
            card.setInverted(false);
            card.disclosed = true;
            return card;
        }
        /// <summary>
        /// Same as the overload above, then attaches the model. disclosed has already been applied
        /// by then, which works because setCard(0) does not read the model.
        /// </summary>
        public static LGVCard card(LGVObject prefab, LGVGame parent, LGMCard c) {
            LGVCard card = LGVCard.card(prefab, parent);
            card.m_model = c;
            return card;
        }
        #region префикс контента 
        /// <summary>
        /// Because the prefix is static, it changes for every card at once; setCard reads it on
        /// each rebuild.
        /// </summary>
        public static void setPrefix(string prefix) { //устанавливает префикс комплекта
            g_prefix = prefix;
        }
        #endregion

        /// <summary>
        /// If stateCurrent returns a non-empty name, that state is applied again through
        /// stateChange when the card starts.
        /// </summary>
        public override void onStart() {
            m_name = "card";
            if (stateCurrent() != null && stateCurrent().Length > 0)
                this.stateChange(stateCurrent());
        }
        #region префиксы карт
        /// <summary>
        /// Per-card name parts for the sprite keys. setCard lowercases the suit and rank parts, so
        /// setAcePrefix("A") and setAcePrefix("a") produce the same key.
        /// </summary>
        private string g_spadesStr="spades";
        private string g_clubsStr="clubs";
        private string g_diamondsStr="diamonds";
        private string g_heartsStr="hearts";
        private string g_jackStr="J";
        private string g_queenStr="Q";
        private string g_kingStr="K";
        private string g_aceStr="A";
        private string g_redStr="red";
        private string g_blackStr="black";
        public void setAcePrefix(string prefix) {
            g_aceStr=prefix;
        }
        public void setKingPrefix(string prefix) {
            g_kingStr=prefix;
        }
        public void setQueenPrefix(string prefix) {
            g_queenStr=prefix;
        }
        public void setJackPrefix(string prefix) {
            g_jackStr=prefix;
        }
        #endregion
        /// <summary>
        /// Index 0 shows the art side. Any other index is split using LGMCard.piecesInSuit: suit =
        /// (index - 1) / piecesInSuit + 1 and rank = (index - 1) % piecesInSuit + 2. If
        /// piecesInSuit were 13, index 14 gives suit value 2 and rank 2, and index 13 gives suit
        /// value 1 and rank 14, which is the ace string.
        /// </summary>
        public void setCard(int index) {
            MainView.gameObject.SetActive(true);
            if (index == 0) {
                Art.gameObject.SetActive(true);
                ArtColor.gameObject.SetActive(true);
                Center.gameObject.SetActive(false);
                Suit1.gameObject.SetActive(false);
                Name1.gameObject.SetActive(false);
                Suit2.gameObject.SetActive(false);
                Name2.gameObject.SetActive(false);
                Suit1Inverted.gameObject.SetActive(false);
                Name1Inverted.gameObject.SetActive(false);
                Suit2Inverted.gameObject.SetActive(false);
                Name2Inverted.gameObject.SetActive(false);
            }
            else {
                Art.gameObject.SetActive(false);
                ArtColor.gameObject.SetActive(false);
                Center.gameObject.SetActive(true);
                // The index-0 branch hides all eight corner images, so the set that matches the
                // stored orientation is switched back on here.
                setInverted(inverted);
                string sName1="", sName2="", cName="";

                //Масть
                switch((LGCardSuit)((index - 1) / LGMCard.piecesInSuit + 1)) {
                    case LGCardSuit.LGCardSuitSpades:
                        sName1 += g_spadesStr;
                        sName2 += g_spadesStr;
                        cName += g_blackStr;
                        break;
                    case LGCardSuit.LGCardSuitClubs:
                        sName1 += g_clubsStr;
                        sName2 += g_clubsStr;
                        cName += g_blackStr;
                        break;
                    case LGCardSuit.LGCardSuitDiamonds:
                        sName1 += g_diamondsStr;
                        sName2 += g_diamondsStr;
                        cName += g_redStr;
                        break;
                    case LGCardSuit.LGCardSuitHearts:
                        sName1 += g_heartsStr;
                        sName2 += g_heartsStr;
                        cName += g_redStr;
                        break;
                }
                sName1 += "_"; cName += "_";
                // Ranks 11 to 14 use the jack, queen, king and ace strings. Ranks 2 to 10 use
                // their own number, so rank 7 gives "7".
                switch((index - 1) % LGMCard.piecesInSuit + 2) {
                    case 11:
                        sName1 += g_jackStr;
                        cName += g_jackStr;
                        break;
                    case 12:
                        sName1 += g_queenStr;
                        cName += g_queenStr;
                        break;
                    case 13:
                        sName1 += g_kingStr;
                        cName += g_kingStr;
                        break;
                    case 14:
                        sName1 += g_aceStr;
                        cName += g_aceStr;
                        break;
                    default:
                        string s = ((index - 1) % LGMCard.piecesInSuit + 2).ToString();
                        sName1 += s;
                        cName += s;
                        break;
                }
                // The centre key is suit_rank. For example, hearts with the default queen string
                // gives deck_54_card_hearts_q.
                sName1 = "deck_54_card_" + sName1.ToLower();
                if (LGVCardSpriteStorage.current.m_cardCenters.ContainsKey(sName1)) //только если есть
                    Center.overrideSprite = LGVCardSpriteStorage.current.m_cardCenters[sName1].getSprite();
                else
                {
                    Center.overrideSprite = LGVCardSpriteStorage.current.cardBG.getSprite();
                    Debug.LogWarning(sName1 + " not found in LGVCardSpriteStorage.current.m_cardCenters");
                }
                // The suit key carries no rank, for example deck_54_card_suit_hearts. All four
                // corner suit images get the same sprite, so flipping with setInverted needs no
                // reload.
                sName2 = "deck_54_card_suit_" + sName2.ToLower();
                if (LGVCardSpriteStorage.current.m_cardSuits.ContainsKey(sName2))//только если есть
                {
                    Suit1.overrideSprite = LGVCardSpriteStorage.current.m_cardSuits[sName2].getSprite();
                    Suit2.overrideSprite = LGVCardSpriteStorage.current.m_cardSuits[sName2].getSprite();
                    Suit1Inverted.overrideSprite = LGVCardSpriteStorage.current.m_cardSuits[sName2].getSprite();
                    Suit2Inverted.overrideSprite = LGVCardSpriteStorage.current.m_cardSuits[sName2].getSprite();
                }
                else
                {
                    Suit1.overrideSprite = LGVCardSpriteStorage.current.cardBG.getSprite();
                    Suit2.overrideSprite = LGVCardSpriteStorage.current.cardBG.getSprite();
                    Suit1Inverted.overrideSprite = LGVCardSpriteStorage.current.cardBG.getSprite();
                    Suit2Inverted.overrideSprite = LGVCardSpriteStorage.current.cardBG.getSprite();
                    Debug.LogWarning(sName2 + " not found in LGVCardSpriteStorage.current.m_cardSuits");
                }
                // The name key uses the colour instead of the suit, for example
                // deck_54_card_red_q, so both red suits share one name sprite per rank.
                cName = "deck_54_card_" + cName.ToLower();
                if (LGVCardSpriteStorage.current.m_cardNames.ContainsKey(cName))//только если есть
                {
                    Name1.overrideSprite = LGVCardSpriteStorage.current.m_cardNames[cName].getSprite();
                    Name2.overrideSprite = LGVCardSpriteStorage.current.m_cardNames[cName].getSprite();
                    Name1Inverted.overrideSprite = LGVCardSpriteStorage.current.m_cardNames[cName].getSprite();
                    Name2Inverted.overrideSprite = LGVCardSpriteStorage.current.m_cardNames[cName].getSprite();
                }
                else
                {
                    Name1.overrideSprite = LGVCardSpriteStorage.current.cardBG.getSprite();
                    Name2.overrideSprite = LGVCardSpriteStorage.current.cardBG.getSprite();
                    Name1Inverted.overrideSprite = LGVCardSpriteStorage.current.cardBG.getSprite();
                    Name2Inverted.overrideSprite = LGVCardSpriteStorage.current.cardBG.getSprite();
                    Debug.LogWarning(cName + " not found in LGVCardSpriteStorage.current.m_cardNames");
                }

                // With the "joker" prefix, the six of clubs or spades swaps its centre for
                // deck_54_card_jokers_B. This check reads value and suit from m_model rather than
                // from index, so the model must be set. The key is not lowercased, so its capital
                // B must match the storage.
                if (g_prefix != null && g_prefix != string.Empty && g_prefix == "joker" && m_model.m_value == LGCardValue.LGCardValue6)
                    if (m_model.m_suit == LGCardSuit.LGCardSuitClubs || m_model.m_suit == LGCardSuit.LGCardSuitSpades)
                    {
                        if (LGVCardSpriteStorage.current.m_cardCenters.ContainsKey("deck_54_card_jokers_B")) //только если есть
                            Center.overrideSprite = LGVCardSpriteStorage.current.m_cardCenters["deck_54_card_jokers_B"].getSprite();
                        else
                        {
                            Center.overrideSprite = LGVCardSpriteStorage.current.cardBG.getSprite();
                            Debug.LogWarning("deck_54_card_jokers_B not found in LGVCardSpriteStorage.current.m_cardCenters");
                        }
                    }
            }
        }
        /// <summary>
        /// Stores the orientation for later setCard calls, then shows either the plain or the
        /// Inverted corner images.
        /// </summary>
        public void setInverted(bool _inverted)
        {
            inverted = _inverted;
            if (_inverted)
            {
                Name1.gameObject.SetActive(false);
                Name2.gameObject.SetActive(false);
                Suit1.gameObject.SetActive(false);
                Suit2.gameObject.SetActive(false);
                Name1Inverted.gameObject.SetActive(true);
                Name2Inverted.gameObject.SetActive(true);
                Suit1Inverted.gameObject.SetActive(true);
                Suit2Inverted.gameObject.SetActive(true);
            }
            else
            {
                Name1.gameObject.SetActive(true);
                Name2.gameObject.SetActive(true);
                Suit1.gameObject.SetActive(true);
                Suit2.gameObject.SetActive(true);
                Name1Inverted.gameObject.SetActive(false);
                Name2Inverted.gameObject.SetActive(false);
                Suit1Inverted.gameObject.SetActive(false);
                Suit2Inverted.gameObject.SetActive(false);
            }
        }
        #region ILGVCard implements

        public LGMCard m_model { get; set; }

        /// <summary>
        /// Removes this card from the source, then places it at position in the target, and each
        /// collection lays out its cards with zero delay. Either collection may be null, which
        /// skips that side.
        /// </summary>
        public void move(ILGVCardCollection fromCollection, ILGVCardCollection toCollection, int position) {
            if (fromCollection != null) {
                fromCollection.setDelay(0);
                fromCollection.removeCard(this);
                fromCollection.displayCards(0);
            }
            if (toCollection != null) {
                toCollection.setDelay(0);
                toCollection.placeCard(this, position);
                toCollection.displayCards(0);
            }
        }
        /// <summary>
        /// Same as above, except the source uses delay for both setDelay and its layout. The target
        /// gets setDelay(0) before placeCard and receives delay only for displayCards.
        /// </summary>
        public void move(ILGVCardCollection fromCollection, ILGVCardCollection toCollection, int position, float delay) {
            if (fromCollection != null) {
                fromCollection.setDelay(delay);
                fromCollection.removeCard(this);
                fromCollection.displayCards(delay);
            }
            if (toCollection != null) {
                toCollection.setDelay(0);
                toCollection.placeCard(this, position);
                toCollection.displayCards(delay);
            }

        }

        /// <summary>
        /// The owner must be an LGVGame; the card is removed from it.
        /// </summary>
        public void destroy() {
            (this.m_owner as LGVGame).removeChild(this);
        }

        /// <summary>
        /// Setting highlighted to true turns Shine on and Shade off. Then MainView and every face,
        /// art and Disable image are hidden.
        /// </summary>
        public void setYellow() {
            this.highlighted = true;
            this.MainView.gameObject.SetActive(false);
            this.Center.gameObject.SetActive(false);
            this.Name1.gameObject.SetActive(false);
            this.Name2.gameObject.SetActive(false);
            this.Name1Inverted.gameObject.SetActive(false);
            this.Name2Inverted.gameObject.SetActive(false);
            this.Suit1.gameObject.SetActive(false);
            this.Suit2.gameObject.SetActive(false);
            this.Suit1Inverted.gameObject.SetActive(false);
            this.Suit2Inverted.gameObject.SetActive(false);
            this.Art.gameObject.SetActive(false);
            this.ArtColor.gameObject.SetActive(false);
            this.Disable.gameObject.SetActive(false);
        }

        /// <summary>
        /// Performs the same steps as setYellow.
        /// </summary>
        public void setWhite() {
            this.highlighted = true;
            this.MainView.gameObject.SetActive(false);
            this.Center.gameObject.SetActive(false);
            this.Name1.gameObject.SetActive(false);
            this.Name2.gameObject.SetActive(false);
            this.Name1Inverted.gameObject.SetActive(false);
            this.Name2Inverted.gameObject.SetActive(false);
            this.Suit1.gameObject.SetActive(false);
            this.Suit2.gameObject.SetActive(false);
            this.Suit1Inverted.gameObject.SetActive(false);
            this.Suit2Inverted.gameObject.SetActive(false);
            this.Art.gameObject.SetActive(false);
            this.ArtColor.gameObject.SetActive(false);
            this.Disable.gameObject.SetActive(false);
        }
        /// <summary>
        /// Explicit ILGVCard member that forwards reads and writes to the inherited tag.
        /// </summary>
        string ILGVCard.tag { 
            get { return base.tag;} 
            set { base.tag = value;} 
        }

        #endregion
    }
}
