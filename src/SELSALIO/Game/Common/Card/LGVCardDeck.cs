/*
 * Shows a card deck as a fanned stack of up to cardsCount art-side card views, and the number of
 * visible views follows the model's card count. The deck factory builds the stack under a named
 * template in the game view. onDrawCard creates a view for a drawn model card, and placeCard fades
 * a returned card into the deck. Both act at once when the stored delay is zero, and otherwise run
 * through a scheduled event. Each path that adds or removes cards ends in setImage, which re-syncs
 * the stack.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Common.Card {
    public class LGVCardDeck: LGVCardCollection, ILGVCardDeck {
        [SerializeField] protected int cardsCount = 8; //количество карт, которое можно увидеть в игре
        [SerializeField] protected RectTransform cardsPlace; //место, где будут карты
        /// <summary>
        /// Stack views created by deck. This code does not bind them to models; they only show how
        /// many cards are left.
        /// </summary>
        protected List<LGVCard> m_cardViews;

        /// <summary>
        /// Finds the template RectTransform by templateName in parent and parents the deck under
        /// it; the template's child named card supplies the size and position for cards. Links
        /// model and view both ways, then builds cardsCount stack views. Each is shifted right by
        /// the template width / 25, so a width of 100 gives steps of 4. Each is also scaled to the
        /// template, so a 120-wide template over a 240-wide card gives 0.5.
        /// </summary>
        public static LGVCardDeck deck(LGMCardDeck d, LGVGame parent, string templateName) {
            GameObject deckObj = LGVCardSpriteStorage.current.DeckPrefab.instantiate() as GameObject;
            LGVCardDeck cardDeck=deckObj.GetComponent<LGVCardDeck>();
            cardDeck.m_owner=parent;
            RectTransform template=parent.find<RectTransform>(templateName);

            deckObj.transform.SetParent(template, false);
            cardDeck.m_cardTemplate=template.transform.FindChild("card").GetComponent<RectTransform>();

            cardDeck.m_model = d;
            d.m_view = cardDeck;

            cardDeck.m_cardPrefab=LGVCardSpriteStorage.current.CardPrefab;
            cardDeck.m_cardViews = new List<LGVCard>();
            for (int i = 0; i < cardDeck.cardsCount; i++) {
                GameObject cardObj = cardDeck.m_cardPrefab.instantiate() as GameObject;
                cardObj.transform.SetParent(cardDeck.cardsPlace, false);
                LGVCard card = cardObj.GetComponent<LGVCard>();

                cardDeck.m_cardViews.Add(card);
                card.setCard(0);
                RectTransform rt = cardObj.transform as RectTransform;
                rt.localPosition = new Vector3((cardDeck.m_cardTemplate.rect.width / 25) * i, 0, 0);
                card.scaleTo(cardDeck.m_cardTemplate.rect.width / rt.rect.width, cardDeck.m_cardTemplate.rect.height / rt.rect.height);
            }
            cardDeck.setImage();
            return cardDeck;
        }
        private float m_delay;
        /// <summary>
        /// Static, so the generated event names stay distinct across all decks.
        /// </summary>
        private static int g_deckCtr;
        public override void onStart() {
            m_name = "deck";
            setImage();
        }

        #region меняется количество карт в колоде - отображаем это

        /// <summary>
        /// Shows the first modelCount stack views and hides the rest, so 3 cards in the model with
        /// 8 views leaves 5 hidden. If the model holds more cards than there are views, all views
        /// are shown. Returns early while there is no model.
        /// </summary>
        private void setImage() {
            if (m_model == null) return;
            int modelCount = (m_model as LGMCardDeck).cards().Count;

            for (int i = 0; i < modelCount && i< m_cardViews.Count; i++) {
                m_cardViews[i].gameObject.SetActive(true);
            }
            for (int i = modelCount; i < m_cardViews.Count; i++)
            {
                m_cardViews[i].gameObject.SetActive(false);
            }
        }

        #endregion
        #region реализация interfaces
        /// <summary>
        /// Drops the card's view from the owner and clears the link before recounting the stack.
        /// </summary>
        public void onReturnCard(LGMCard card) {
            if (card.m_view != null) {
                this.m_owner.removeChild(card.m_view as LGVObject);
                card.m_view = null;
            }
            setImage();
        }

        #region взяли карту в колоду
        /// <summary>
        /// The view is built by LGVCard.card, so it starts disclosed. With zero delay it is brought
        /// to the front, scaled and placed on the template at once. Otherwise it is placed there
        /// now and Animate1 runs later, setting disclosed again and scaling it.
        /// </summary>
        public void onDrawCard(LGMCard card) {
            LGVCard cardView = LGVCard.card(this.m_cardPrefab, this.m_owner);
            cardView.m_model = card;
            card.m_view = cardView;
            if (m_delay == 0f) {
                m_owner.bringSubviewToFront(cardView);
                cardView.scaleTo(m_cardTemplate.rect.width / (cardView.GetComponent<RectTransform>()).rect.width,
                m_cardTemplate.rect.height / (cardView.GetComponent<RectTransform>()).rect.height
                );
                cardView.transform.SetParent(transform);
                cardView.transform.position = m_cardTemplate.transform.position;
                setImage();
            } else {
                cardView.transform.SetParent(transform);
                cardView.transform.position = m_cardTemplate.transform.position;
                string name = "drawCardDeck_" + (++g_deckCtr).ToString();
                this.eventSign(name, Animate1);
                // The cast drops any fraction, so a delay of 0.7 is scheduled as 0.
                this.eventSchedule(name, 1, 0, (long)(m_delay), cardView);
            }
        }
        #endregion

        public void onShuffle() {
            setImage();
        }

        /// <summary>
        /// Read by onDrawCard and placeCard. LGVCard.move sets the target's delay to 0 before
        /// calling placeCard, so placeCard reached that way takes the immediate path.
        /// </summary>
        public override void setDelay(float delay) {
            m_delay = delay;
        }

        /// <summary>
        /// Unsubscribes first, because each event name is used for one call only.
        /// </summary>
        public void Animate1(LGEvent e) {
            eventUnsign(e.m_name, Animate1);
            LGVCard card = e.m_data as LGVCard;

            m_owner.bringSubviewToFront(card);
            card.disclosed = true;
            card.scaleTo(m_cardTemplate.rect.width / (card.GetComponent<RectTransform>()).rect.width,
                            m_cardTemplate.rect.height / (card.GetComponent<RectTransform>()).rect.height);
            card.transform.position = m_cardTemplate.transform.position;
            setImage();
        }
        #region положила карту в колоду
        /// <summary>
        /// The card slides to the template, scales to it and fades to 0. onDestroyCard then removes
        /// and unlinks it and recounts the stack.
        /// </summary>
        public override void placeCard(ILGVCard card, int pos) {
            LGVCard cardView = card as LGVCard;
            if (m_delay == 0f) {
                cardView.highlighted = false;
                cardView.onAlphaEnd = onDestroyCard;
                cardView.transform.SetParent(transform);

                cardView.moveTo(m_cardTemplate.transform.position.x, m_cardTemplate.transform.position.y, cardView.m_animationDuration);
                cardView.scaleTo(m_cardTemplate.rect.width / (cardView.GetComponent<RectTransform>()).rect.width, m_cardTemplate.rect.height / (cardView.GetComponent<RectTransform>()).rect.height,
                    cardView.m_animationDuration);

                cardView.alphaTo(0, cardView.m_animationDuration, 0);
            } else {
                string name = "placeCardDeck_" + (++g_deckCtr).ToString();
                this.eventSign(name, Animate2);
                this.eventSchedule(name, 1, 0, (long)(m_delay), card);
            }
        }

        /// <summary>
        /// Same as the immediate path of placeCard, but it moves the card to the template's
        /// localPosition rather than its world position.
        /// </summary>
        public void Animate2(LGEvent e) {
            eventUnsign(e.m_name, Animate2);
            LGVCard card = e.m_data as LGVCard;
            card.highlighted = false;
            card.onAlphaEnd = onDestroyCard;
            card.transform.SetParent(transform);


            card.moveTo(m_cardTemplate.transform.localPosition.x, m_cardTemplate.transform.localPosition.y, card.m_animationDuration);
            card.scaleTo(m_cardTemplate.rect.width / (card.GetComponent<RectTransform>()).rect.width, 
                            m_cardTemplate.rect.height / (card.GetComponent<RectTransform>()).rect.height, card.m_animationDuration);

            card.alphaTo(0, card.m_animationDuration, 0);
        }

        #endregion
        #region больше не показываем эту колоду
        public override void destroy() {
            m_owner.removeChild(this);
            m_cardTemplate = null;
        }
        #endregion
        #region кто-то нам сообщил о том, что не нужно обратить на него внимания
        /// <summary>
        /// Unlike the base version, this one also recounts the stack, and it is the version
        /// placeCard and Animate2 bind.
        /// </summary>
        public void onDestroyCard(LGVObject card) {
            LGVCard c = card as LGVCard;
            if (this.m_owner != null) this.m_owner.removeChild(c);
            if (c.m_model != null)
                c.m_model.m_view = null;
            c.m_model = null;
            setImage();
        }
        #endregion
        #endregion

        #region ILGVCardCollection implementation
        /// <summary>
        /// base.clean binds the base onDestroyCard, which does not recount, so setImage runs here
        /// instead.
        /// </summary>
        public override void clean() {
            base.clean();
            setImage();
        }
        #endregion
    }
}
