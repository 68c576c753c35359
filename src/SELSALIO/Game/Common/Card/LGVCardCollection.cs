/*
 * Base view for a group of card views kept in m_cards. Placing, removing, layout and delay are
 * virtual no-ops for subclasses to override, while highlighting, shadowing and clearing are done
 * here. Both clearing paths remove each card from the owner and break the link between the card
 * view and its model in both directions. The active, disclosed and freezed property methods do
 * nothing, and neither do the delayed overloads for highlight and shadow.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SELSALIO.Game.Common.Card {
    public class LGVCardCollection : LGVActiveObject, ILGVCardCollection
    {
        //префаб карты - создаются карты через него
        protected LGVObject m_cardPrefab;
        //вью - поле на которое надо класть карты!
        public RectTransform m_view;
        //Temlate - шаблон прямоугольника с позицией карт
        public RectTransform m_cardTemplate;

        public bool m_immediate; //если на карты нет ссылок (m_model==null) то сделать это так быстро как только сможем (без анимации)

        //моделя!
        public LGMCardCollection m_model; //модель

        //current card set
        protected List<ILGVCard> m_cards;

        #region ILGVCardCollection implementation

        /// <summary>
        /// m_cards is created here, so cards() does not return null on a constructed collection.
        /// </summary>
        public LGVCardCollection() {
            m_cards = new List<ILGVCard>();
        }

        public virtual void placeCard(ILGVCard card, int pos) {
        }
        public virtual void removeCard(ILGVCard card) {
        }
        public virtual void displayCardsFrom(float delay) {
        }
        public virtual void displayCardsTo(float delay) {
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers that change it change this collection.
        /// </summary>
        public virtual List<ILGVCard> cards() {
            return m_cards;
        }
        public virtual void setDelay(float delay) {
        }

        public virtual void displayCards(float delay) {
        }
        public virtual void destroy() {
        }
        /// <summary>
        /// Every item must be an LGVCard, or the foreach cast throws. Each card fades to alpha 0
        /// over its own duration, and onDestroyCard runs when its fade ends. The list is emptied at
        /// once, before the fades finish.
        /// </summary>
        public virtual void clean() {
            foreach (LGVCard card in m_cards) {
                if (card == null) continue;
                card.onAlphaEnd = onDestroyCard;
                card.alphaTo(0, card.m_animationDuration, 0);
            }
            m_cards.Clear();
        }
        /// <summary>
        /// Fade-end callback used by clean. It removes the card from the owner, if there is one,
        /// then clears the model's view and the card's model. The argument must be an LGVCard, or c
        /// is null and this throws.
        /// </summary>
        public void onDestroyCard(LGVObject card) {
            LGVCard c = card as LGVCard;
            if (this.m_owner != null) this.m_owner.removeChild(c);
            if (c.m_model != null)
                c.m_model.m_view = null;
            c.m_model = null;
        }
        /// <summary>
        /// Like clean, but with no fade: each card is removed and unlinked at once.
        /// </summary>
        public virtual void cleanImmediate() {
            foreach (LGVCard card in m_cards) {
                if (card == null) continue;
                if (this.m_owner != null) this.m_owner.removeChild(card);
                if (card.m_model != null)
                    card.m_model.m_view = null;
                card.m_model = null;
            }
            m_cards.Clear();
        }

        #region cardsPropertyActive NOT implemented
        public void cardsPropertyActive(SELSALIO.Game.Core.LGMCardSet cards, bool active, bool modify) {
        }
        public void cardsPropertyActive(SELSALIO.Game.Core.LGMCardSet cards, bool active, bool modify, float delay) {
        }
        public void cardsPropertyActive(bool active) {
        }
        public void cardsPropertyActive(bool active, float delay) {
        }
        #endregion
        #region cardsPropertyHighlighted

        /// <summary>
        /// A null set applies highlighted to every real card. With modify true, each card that has
        /// a model and is not a gap is set to highlighted if its model is in the set, and to the
        /// opposite otherwise. For example, set {A} with true over cards A and B lights A and
        /// unlights B. With modify false, only set members whose view is in this collection change,
        /// and all other cards keep their state.
        /// </summary>
        public void cardsPropertyHighlighted(SELSALIO.Game.Core.LGMCardSet cards, bool highlighted, bool modify) {
            if (cards == null) {
                cardsPropertyHighlighted(highlighted);
                return;
            }

            if (modify)
                foreach (LGVCard c in m_cards) {
                    if (c == null) continue;
                    if (c.m_model == null) continue; //если пустышка
                    if (c.m_model.m_gap) continue; //если пустышка
                    if (cards.cards().Contains(c.m_model)) c.highlighted = highlighted;
                    else c.highlighted = !highlighted;
                }
            else
                foreach (LGMCard card in cards.cards())
                    if ((m_cards.Contains(card.m_view)))
                        (card.m_view as LGVCard).highlighted = highlighted;
        }

        /// <summary>
        /// Skips null entries, cards without a model, and gap models, which are placeholders.
        /// </summary>
        public void cardsPropertyHighlighted(bool highlighted){
            foreach (LGVCard c in m_cards) {
                if (c == null) continue;
                if (c.m_model == null) continue; //если пустышка
                if (c.m_model.m_gap) continue; //если пустышка
                c.highlighted = highlighted;
            }
        }

        public void cardsPropertyHighlighted(SELSALIO.Game.Core.LGMCardSet cards, bool highlighted, bool modify, float delay) {
        }
        public void cardsPropertyHighlighted(bool highlighted, float delay) {
        }
        #endregion
        #region cardsPropertyShadowed

        /// <summary>
        /// Follows the same rules as cardsPropertyHighlighted, applied to shadowed instead.
        /// </summary>
        public void cardsPropertyShadowed(SELSALIO.Game.Core.LGMCardSet cards, bool shadowed, bool modify) {
            if (cards == null) {
                cardsPropertyShadowed(shadowed);
                return;
            }

            if (modify)
                foreach (LGVCard card in m_cards) {
                    if (card == null) continue;
                    if (card.m_model == null) continue; //если пустышка
                    if (card.m_model.m_gap) continue; //если пустышка
                    if (cards.cards().Contains(card.m_model)) card.shadowed = shadowed;
                    else card.shadowed = !shadowed;
                }
            else
                foreach (LGMCard card in cards.cards())
                    if ((m_cards.Contains(card.m_view)))
                        (card.m_view as LGVCard).shadowed = shadowed;
        }

        public void cardsPropertyShadowed(bool shadowed) {
            foreach (LGVCard card in m_cards) {
                if (card == null) continue;
                if (card.m_model == null) continue; //если пустышка
                if (card.m_model.m_gap) continue; //если пустышка
                card.shadowed = shadowed;
            }
        }

        public void cardsPropertyShadowed(SELSALIO.Game.Core.LGMCardSet cards, bool shadowed, bool modify, float delay) {
        }
        public void cardsPropertyShadowed(bool shadowed, float delay) {
        }
        #endregion
        #region cardsPropertyDisclosed NOT implemented
        public void cardsPropertyDisclosed(SELSALIO.Game.Core.LGMCardSet cards, bool disclosed, bool modify) {
        }

        public void cardsPropertyDisclosed(bool disclosed) {
        }

        public void cardsPropertyDisclosed(SELSALIO.Game.Core.LGMCardSet cards, bool disclosed, bool modify, float delay) {
        }
        public void cardsPropertyDisclosed(bool disclosed, float delay) {
        }
        #endregion
        #region cardsPropertyFreezed NOT implemented
        public void cardsPropertyFreezed(SELSALIO.Game.Core.LGMCardSet cards, bool freezed, bool modify) {
        }

        public void cardsPropertyFreezed(bool freezed) {
        }

        public void cardsPropertyFreezed(SELSALIO.Game.Core.LGMCardSet cards, bool freezed, bool modify, float delay) {
        }
        public void cardsPropertyFreezed(bool freezed, float delay) {
        }
        #endregion
        #endregion

    }
}
