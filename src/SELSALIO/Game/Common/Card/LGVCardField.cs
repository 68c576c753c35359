/*
 * Lays out the cards of one card-field model as UI views in a grid of m_rows rows, filled column
 * by column. The field factory builds the view, links it two ways with the model and, if the model
 * already has cards, calls restore. restore turns the model's cards into views; displayCards sorts
 * them into a placement list and sends it to Animate, either at once or after a delay through the
 * event system. Animate readies each card and passes the list to placeCards, which works out each
 * position and starts the move, scale, rotate and fade. Cards with no model (m_availCards) are
 * marked yellow or white and laid out with the rest.
 */
using UnityEngine;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Common.Card
{
    /// <summary>
    /// Keeps m_cards aligned with the model's card list by index, so a gap in the model stays as a
    /// null slot and the layout keeps its place.
    /// </summary>
    public class LGVCardField : LGVCardCollection
    {
        /// <summary>
        /// Row count copied from the model by the factory; placeCards divides by it, so entry k
        /// goes to column k / m_rows and row k % m_rows.
        /// </summary>
        public int m_rows;
        public int m_resizeType; // 0 - hard, 1 - soft
        public bool m_straight;

        /// <summary>
        /// View cards in m_cards that have no model; displayCards and restore destroy the old ones
        /// and rebuild this list each pass.
        /// </summary>
        public List<LGVCard> m_availCards;

        public bool m_allowsUserInteraction;

        /// <summary>
        /// Its rotation is applied with no animation to cards found in m_availCards when placeCards
        /// lays them out.
        /// </summary>
        public LGVObject m_rotationTemplate;

        public UnityEngine.UI.Image m_background;

        /// <summary>
        /// Shared by every field and raised on each delayed displayCards, so each scheduled event
        /// gets its own name.
        /// </summary>
        private static int g_fieldCtr = 0;

        /// <summary>
        /// Instantiates the field prefab under the parent's RectTransform named templateName, with
        /// worldPositionStays false so it takes the template's local layout. The template must have
        /// a child named "card", whose rect sets the card size. The template rect becomes m_view,
        /// the area placeCards measures. The field is registered in the owner's m_fieldObjects, and
        /// destroy removes it again.
        /// </summary>
        public static LGVCardField field(LGMCardField f, LGVGame parent, string templateName, int resizeType = 0)
        {
            GameObject fieldGo = LGVCardSpriteStorage.current.FieldPrefab.instantiate();
            LGVCardField cardField = fieldGo.GetComponent<LGVCardField>();
            
            cardField.m_owner = parent;
            RectTransform rect = parent.find<RectTransform>(templateName);
            fieldGo.transform.SetParent(rect, false);

            cardField.m_cardTemplate = rect.transform.FindChild("card").GetComponent<RectTransform>();

            cardField.m_cardPrefab = LGVCardSpriteStorage.current.CardPrefab;

            cardField.m_model = f;
            f.m_view = cardField;

            cardField.m_rows = f.m_rows;
            cardField.m_resizeType = resizeType;
            cardField.m_availCards = new List<LGVCard>();

            cardField.m_view = rect.GetComponent<RectTransform>();
            cardField.m_owner.m_fieldObjects.Add(cardField);
            
            // restore only runs when the model already holds cards; an empty field waits for later
            // placeCard and displayCards calls.
            if (f.cards().Count != 0)
            {
                cardField.restore();
            }

            return cardField;
        }

        public override void onStart()
        {
             m_background = find<UnityEngine.UI.Image>("Back");
        }

        //  Place cards in the correct place
        public virtual List<LGVCard> placeCards(List<LGVCard> pieceArray)
        {
            // Integer division, so only the first eCols * m_rows entries are placed: with 7
            // entries and 2 rows, eCols is 3 and the seventh entry is not moved.
            int eCols = pieceArray.Count / m_rows;

            if (eCols < 1)
            {
                logMsg("no cards");
                return pieceArray;
            }

            int posX;

            int posY;
            

            // smallHelper gets the larger side of the card template and bigHelper the smaller. So
            // wCardaTemplate is the short side and hCardTemplate the long side, whatever the
            // template's orientation.
            int smallHelper = (int)Mathf.Max(m_cardTemplate.rect.width, m_cardTemplate.rect.height);
            int bigHelper = (int)Mathf.Min(m_cardTemplate.rect.width, m_cardTemplate.rect.height);

            bool toHaveHadAnimation = false;
            int wCardaTemplate = bigHelper;
            int hCardTemplate = smallHelper;
            int padding = 2;
            // sizes is the least column step the fit test allows. Hard resizing keeps a full card
            // width. Soft resizing lets columns close up to 1 unit apart, so nearly any column
            // count fits.
            int sizes = wCardaTemplate;           //for hard resizing
            if (m_resizeType == 1)                     // for soft resizing
                sizes = 1;

            int fieldWidth = (int)m_view.rect.width;
            int fieldHeight = (int)m_view.rect.height;

            int startX = 0;
            int startY = 0;


            int       visibleCols;
            int       spaceX;

            // Works out how many columns fit across the field. Example, hard mode with width 100,
            // field 300 and 5 columns: 100 + 4 * 100 = 500 > 300, so visibleCols = 200 / 100 + 1 =
            // 3. The division is on ints, so it truncates before Floor.
            if (fieldWidth < wCardaTemplate + (eCols - 1) * sizes)
            {
                visibleCols = Mathf.Max(1, (int)Mathf.Floor((fieldWidth - wCardaTemplate) / sizes) + 1);
            }
            else
            {
                visibleCols = eCols;
            }
            // With two or more visible columns the spare width is shared between them, but never
            // more than a card width plus padding. In the example above, 200 / 2 = 100, which is
            // under the cap of 102.
            if (visibleCols < 2)
            {
                spaceX = sizes;
            }
            else
            {
                spaceX = (fieldWidth - wCardaTemplate) / (visibleCols - 1);
                if (spaceX > padding + wCardaTemplate)
                    spaceX = padding + wCardaTemplate;
            }


            int eVisibleCols = eCols;

            int actualSpaceY;
            // Upper limit on the row step: 30 on phones, 60 otherwise.
            int cardTemplateSpaceY = LGVRoot.current.isPhone() ? 30 : 60;

            if (m_rows > 1)
            {
                if (m_resizeType == 1)                                  // for soft resizing
                {
                    // Both resize types use the same formula: the spare height split across the
                    // row gaps, capped at the limit above and never under 15. Example: field 400,
                    // card 150, 3 rows gives 250 / 2 = 125, capped to 60.
                    actualSpaceY = Mathf.Max(Mathf.Min(((fieldHeight - hCardTemplate) / (m_rows - 1)), cardTemplateSpaceY), 15);
                }
                else                                                                  // for hard resizing
                {
                    actualSpaceY = Mathf.Max(Mathf.Min(((fieldHeight - hCardTemplate) / (m_rows - 1)), cardTemplateSpaceY), 15);
                }
            }
            else
            {
                actualSpaceY = 0;
            }

            // k walks pieceArray in order, column by column. It moves on for null entries too, so
            // a gap keeps its slot empty.
            int k = 0;

            // Columns are drawn in groups of up to visibleCols, each group centred on startX. With
            // 5 columns and 3 visible, the first group starts at -100 and the last two at -50, so
            // later groups sit over earlier ones.
            while (eVisibleCols > 0)
            {
                int cc = Mathf.Min(visibleCols, eVisibleCols);
                posX = startX - spaceX * (Mathf.Min(visibleCols, eVisibleCols) - 1) / 2;
                while (cc > 0)
                {
                    // Rows are centred on startY and stepped downward: with 3 rows and a step of
                    // 60, posY is 60, 0 and -60.
                    posY = startY + (m_rows - 1) * actualSpaceY / 2;
                    for (int h = 0; h < m_rows; ++h)
                    {
                        // Null entries are gaps and get no view work.
                        if (pieceArray[k] != null)
                        {
                            LGVCard card = pieceArray[k];

                            RectTransform cardTransform = card.find<RectTransform>();

                            // In straight mode every card is squared up to 0 rotation and
                            // animated, whether or not it is in m_availCards.
                            if (m_straight)
                            {
                                if (!toHaveHadAnimation)
                                {
                                    // Only the first animated card gets onMoveEnd, so onArrange
                                    // runs once per layout pass rather than once per card.
                                    card.onMoveEnd = onArrange;
                                    toHaveHadAnimation = true;
                                }

                                // When m_immediate is set, every duration is 0 and the cards jump
                                // straight to their slots.
                                card.rotateTo(0, m_immediate ? 0f : card.m_animationDuration);
                                card.scaleTo(bigHelper / cardTransform.rect.width, smallHelper / cardTransform.rect.height,
                                    m_immediate ? 0 : card.m_animationDuration);
                                card.moveTo(posX, posY, m_immediate ? 0 : card.m_animationDuration);
                                card.alphaTo(1.0f, m_immediate ? 0 : card.m_animationDuration);
                            }
                            else if (card.transform.localPosition.x == posX && card.transform.localPosition.y == posY)
                            {

                            }
                            else if (!m_availCards.Contains(card))
                            {
                                // The same single-callback rule as above. A card already at its
                                // target is skipped above, so it neither animates nor takes the
                                // callback.
                                if (!toHaveHadAnimation)
                                {
                                    card.onMoveEnd = onArrange;
                                    toHaveHadAnimation = true;
                                }
                                
                                // Gives a small random tilt: getRnd(0, 10) shifted down by 5.
                                float rnd = SELSALIO.Common.LGCommon.getRnd(0, 10) - 5;

                                card.rotateTo(rnd, m_immediate ? 0f : card.m_animationDuration); 
                                card.scaleTo(bigHelper / cardTransform.rect.width, smallHelper / cardTransform.rect.height,
                                    m_immediate ? 0 : card.m_animationDuration);
                                card.moveTo(posX, posY, m_immediate ? 0f : card.m_animationDuration);
                                card.alphaTo(1.0f, m_immediate ? 0f : card.m_animationDuration);
                                m_owner.bringSubviewToFront(card);
                            }
                            else
                            {
                                // Cards with no model are snapped into place with no duration and
                                // take the rotation template's angle, so these slots line up
                                // alike.
                                if (!toHaveHadAnimation)
                                {
                                    card.onMoveEnd = onArrange;
                                    toHaveHadAnimation = true;
                                }

                                card.rotateTo(m_rotationTemplate.rotation());
                                card.scaleTo(bigHelper / cardTransform.rect.width, smallHelper / cardTransform.rect.height);
                                card.moveTo(posX, posY);
                                card.alphaTo(1.0f, 0, 0);
                                m_owner.bringSubviewToFront(card);
                            }
                            // Set on every non-null entry that is reached, whatever branch handled
                            // it.
                            card.placed = true;
                        }
                        // The row step is taken off after each row, which walks down the column.
                        k++;
                        posY -= actualSpaceY;
                    }
                    --eVisibleCols;
                    --cc;
                    posX += spaceX;
                }
            }

            return pieceArray;
        }

        void onArrange(MonoBehaviour oo)
        {
            arrange(m_cards);
        }

        public void arrange(List<ILGVCard> cards)
        {
        }

        public override void displayCards(float delay)
        {
            List<LGVCard> pendingPlacement = new List<LGVCard>();

            LGVCard availCard;

            List<LGVCard> destroyList = new List<LGVCard>();

            // Old cards with no model are destroyed first. destroyList records them, so the scan
            // below does not put them back.
            if (m_availCards.Count > 0)
            {
                foreach (var l in m_availCards)
                {
                    if (!destroyList.Contains(l))
                    {
                        l.destroy();
                        destroyList.Add(l);
                    }

                    else if (l != null)
                    {
                        l.destroy();
                    }
                }
                m_availCards.Clear();
            }

            int pos;

            // One placement entry per model card. A missing slot or an entry that is not an
            // LGVCard becomes null and so stays a gap.
            for (pos = 0; pos < m_model.cards().Count; pos++)
            {
                if (pos >= m_cards.Count)
                {
                    pendingPlacement.Add(null);
                }
                else if ((availCard = m_cards[pos] as LGVCard) == null)
                {
                    pendingPlacement.Add(null);
                }
                else if (availCard.m_model == null && !destroyList.Contains(availCard))
                {
                    // Cards with no model are re-registered. Index 0 of each column (pos % m_rows
                    // == 0) is set white and the other rows yellow.
                    m_availCards.Add(availCard);

                    if (pos % m_rows != 0)
                    {
                        logMsg("yellow");
                        availCard.setYellow();
                    }
                    else
                    {
                        logMsg("white");
                        availCard.setWhite();
                    }
                    pendingPlacement.Add(availCard); 
                }
                else
                {
                    pendingPlacement.Add(availCard);
                }
            }

            // Entries past the model's length are kept only if they are cards with no model;
            // everything else there is left out of the placement.
            for (; pos < m_cards.Count; pos++)
            {
                availCard = m_cards[pos] as LGVCard;

                if (availCard == null)
                {
                    continue;
                }
                	
                if (availCard.m_model == null && !destroyList.Contains(availCard))
                {
                    m_availCards.Add(availCard);

                    if(pos % m_rows != 0)
                    {
                        logMsg("yellow");
                        availCard.setYellow();
                    }
                    else
                    {
                        logMsg("white");
                        availCard.setWhite();
                    }

                    pendingPlacement.Add(availCard);
                    // A null follows each extra card, so the list gets an empty slot after it.
                    pendingPlacement.Add(null);

                }
                else
                {
                    continue;
                }
            }

            destroyList.Clear();

            // A zero delay calls Animate at once with an empty event name, so Animate has no
            // subscription to remove.
            if (delay == 0)
            {
                LGEvent e = LGEvent.lgEvent(string.Empty, 0, this, pendingPlacement);
                Animate(e);
            }
            else
            {
                // The name is made unique by the shared counter, so fields scheduled at the same
                // time do not clash; Animate unsubscribes using this name.
                string eventName = "placeCardsField_" + (g_fieldCtr += 1);
                eventSign(eventName, Animate);
                // The delay is cast to long, which drops any fraction: 2.7 becomes 2.
                eventSchedule(eventName, 1, 0, (long)delay, pendingPlacement);
            }
        }

        public void Animate(LGEvent e)
        {
            // Only scheduled events carry a name; removing the handler here makes each scheduled
            // placement run once.
            if (e.m_name != string.Empty)
            {
                eventUnsign(e.m_name, Animate);
            }

            List<LGVCard> placeArray = e.m_data as List<LGVCard>;

            for (int i = 0; i < placeArray.Count; i++)
            {
                LGVCard card = placeArray[i];
                // Gaps and cards with no model are left out of the readying below but stay in the
                // list, so placeCards still gives them their slots.
                if (card == null)
                {                  
                    continue;
                }
                
                if (card.m_model == null)
                {
                    continue;
                }
                
                card.disclosed = false;
                
                m_owner.bringSubviewToFront(card);

                // A card that is fully transparent, such as one hidden by restore in immediate
                // mode, is faded in over 1 second.
                if (card.find<RectTransform>().getAlpha() == 0)
                {
                    card.alphaTo(1.0f, 1.0f, 0f);                    
                }
            }

            // placeCards runs with the same list in both branches.
            if (m_allowsUserInteraction)
            {
                placeCards(placeArray);
            }
            else
            {
                placeCards(placeArray);
            }

        }

        /// <summary>
        /// Reparents the view to the field, then sets the slot: appends when pos equals the count,
        /// overwrites when pos is below it, and pads with nulls when pos is above it. For example,
        /// with count 2 and pos 5, nulls go in at 2, 3 and 4 and the card goes at 5.
        /// </summary>
        public override void placeCard(ILGVCard card, int pos)
        {
            (card as LGVCard).transform.SetParent(transform);
            if (pos == m_cards.Count)
            {
                m_cards.Add(card);
            }
            else if (pos < m_cards.Count)
            {
                m_cards[pos] = card;
            }
            else
            {
                while (m_cards.Count < pos)
                {
                    m_cards.Add(null);
                }
                m_cards.Add(card);
            }
        }

        public override void removeCard(ILGVCard card)
        {
            // The slot is set to null rather than removed, so later cards keep their indexes and
            // grid positions.
            m_cards[m_cards.IndexOf(card)] = null;

            // The field counts as empty when no entry has a model, even if views with no model are
            // left.
            bool empty = true;
            foreach (LGVCard cc in m_cards)
            {
                if (cc != null && cc.m_model != null)
                {
                    empty = false;
                    break;
                }
            }

            // Once empty, the list is cleared, so later placeCard calls start again from index 0.
            if (empty)
            {
                m_cards.Clear();
            }
        }

        public override void restore()
        {
            // With no model there is nothing to rebuild, and the current views are left alone.
            if (m_model == null)
            { return; }

            // clean runs before m_cards is refilled, so the loop below builds the list from
            // scratch.
            clean();

            for (int i = 0; i < m_model.cards().Count; i++)
            {
                LGMCard mCard = m_model.cards()[i];

                // Model gaps become null slots, which keeps view indexes equal to model indexes.
                if (mCard.m_gap)
                {
                    m_cards.Add(null);
                }
                else
                {
                    // Each new view is linked two ways with its model card, sized to the card
                    // template and placed at the template's spot, so the later layout moves it
                    // from there.
                    LGVCard card = LGVCard.card(m_cardPrefab, m_owner);

                    card.m_model = mCard;
                    mCard.m_view = card;

                    m_owner.bringSubviewToFront(card);

                    card.scaleTo(m_cardTemplate.rect.width / card.GetComponent<RectTransform>().rect.width,
                        m_cardTemplate.rect.height / card.GetComponent<RectTransform>().rect.height);

                    card.transform.SetParent(transform);
                    // position is set in world space, so the card starts exactly over the template
                    // whatever its new parent is.
                    card.transform.position = m_cardTemplate.transform.position;

                    m_cards.Add(card);
                }
            }

            List<LGVCard> pendingPlacement = new List<LGVCard>();

            // Old cards with no model are destroyed before the list is rebuilt from the fresh
            // m_cards.
            if (m_availCards.Count > 0)
            {
                foreach (var l in m_availCards)
                {
                    l.destroy();
                }
            }
            m_availCards.Clear();

            LGVCard availCard;

            // Builds the placement list. Cards with no model are coloured as in displayCards, and
            // real cards are hidden at once when m_immediate is set, ready for Animate's fade-in.
            for (int i = 0; i < m_cards.Count; i++)
            {
                if ((availCard = m_cards[i] as LGVCard) == null)
                {
                    pendingPlacement.Add(null);
                }
                else if (availCard.m_model == null)
                {
                    m_availCards.Add(availCard);
                    if (i % m_rows != 0)
                    {
                        availCard.setYellow();
                    }
                    else
                    {
                        availCard.setWhite();
                    }
                    pendingPlacement.Add(availCard);
                }
                else
                {
                    m_owner.bringSubviewToFront(availCard);

                    availCard.disclosed = false;

                    if (m_immediate)
                    {
                        availCard.alphaTo(0, 0, 0);
                    }
                    pendingPlacement.Add(availCard);
                }
            }

            // Lays the cards out here, then displayCards rebuilds the list and lays them out again
            // through Animate.
            placeCards(pendingPlacement);
            displayCards(0f);
        }

        public override void destroy()
        {
            // Undoes the registration made by the factory before the base teardown.
            m_owner.m_fieldObjects.Remove(this);
            base.destroy();
        }
    }
}
