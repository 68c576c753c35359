/*
 * Shows a hand of cards as views kept in step with the hand's model. displayCards gathers the
 * non-null views and passes them to Animate, either at once or through a uniquely named scheduled
 * event. Animate parents each card to the hand, sets its disclosed flag from
 * m_allowsUserInteraction and calls placeCards, which here returns the list untouched so
 * subclasses can lay it out. placeCard and restore rebuild m_cards from the model's order, using
 * null for gaps.
 */
using UnityEngine;
using System.Collections.Generic;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Common.Card {
    public class LGVCardHand : LGVCardCollection
    {
        public LGVGameObject m_player;
        public bool m_allowsUserInteraction;

        /// <summary>
        /// Shared by every hand; each delayed displayCards raises it, so each event name is unique.
        /// </summary>
        private static int g_handCtr = 0;

        /// <summary>
        /// Does no layout here and returns the list as given.
        /// </summary>
        public virtual List<LGVCard> placeCards(List<LGVCard> pieceArray)
        {
            return pieceArray;
        }

        public override void displayCards(float delay)
        {
            List<LGVCard> placeArray = new List<LGVCard>();

            // Unlike the field, nulls are dropped, so the list holds only real cards and no slots.
            for (int i = 0; i < m_cards.Count; i++)
            {
                if(m_cards[i] == null)
                {
                    continue;
                }

                LGVCard card =  m_cards[i] as LGVCard;
                placeArray.Add(card);
            }
            
            // A zero delay runs Animate at once with an empty name; any other delay is cast to
            // long, so its fraction is dropped, and the event runs later.
            if (delay == 0)
            {
                LGEvent e = LGEvent.lgEvent(string.Empty, 0, this, placeArray);
                Animate(e);
            }
            else
            {
                string eventName = "placeCardsHand_" + (g_handCtr += 1);
                eventSign(eventName, Animate);
                eventSchedule(eventName, 1, 0, (long)delay, placeArray);
            }
        }

        public void Animate(LGEvent e)
        {
            // Scheduled runs unsubscribe by name, so each delayed display runs once.
            if (e.m_name != string.Empty)
            {
                eventUnsign(e.m_name, Animate);
            }

            List<LGVCard> placeArray = e.m_data as List<LGVCard>;

            for (int i = 0; i < placeArray.Count ; i++)
            {
                LGVCard card = placeArray[i];

                card.transform.SetParent(transform);
                
                m_owner.bringSubviewToFront(card);

                // When interaction is allowed cards are set not disclosed, and otherwise
                // disclosed. placeCards gets the whole list on each pass through the loop.
                if (m_allowsUserInteraction)
                {
                    card.disclosed = false;
                    placeCards(placeArray);
                }
                else
                {
                    card.disclosed = true;
                    placeCards(placeArray);
                }
            }
        }

        public override void destroy()
        {
            // Detaches each card from the owner and clears the model and view links both ways.
            foreach (LGVCard card in m_cards)
            {
                if (card == null)
                {
                    continue;
                }
                m_owner.removeChild(card);
                card.m_model.m_view = null;
                card.m_model = null;
            }
            m_cards.Clear();
        }

        /// <summary>
        /// Ignores card and pos and instead syncs m_cards to the model in one pass. Missing tail
        /// entries are added. When a model gap meets a view, or a view differs from the model's, an
        /// entry is inserted at i and later entries shift up. A null slot facing a model card is
        /// filled. Because of these inserts, m_cards can end up longer than the model.
        /// </summary>
        public override void placeCard(ILGVCard card, int pos)
        {
            for (int i = 0; i < m_model.cards().Count; i++)
            {
                if (m_cards.Count == i)
                {

                    LGMCard c = m_model.cards()[i];

                    if (c.m_gap)
                    {
                        m_cards.Add(null);
                    }
                    else if (c.m_view == null)
                    {
                        m_cards.Add(null);
                    }
                    else
                    {
                        m_cards.Add(c.m_view);
                    }

                }
                else
                {
                               LGMCard c = m_model.cards()[i];

                LGVCard other = m_cards[i] as LGVCard;
                if (c.m_gap && other != null)
                {
                    m_cards.Insert(i, null);
                }
                else if (!c.m_gap && other == null)
                {
                    m_cards[i] = c.m_view;
                }
                else if (!c.m_gap && c.m_view as LGVCard != other)
                {
                    if (c.m_view == null)
                    {
                        m_cards.Insert(i, null);

                         logMsg("CARD WITHOUT VIEW !!!!!");                           
                    }
                    else
                    {
                        m_cards.Insert(i, c.m_view);
                    }
                
                }
            }
            }
        }

        /// <summary>
        /// Removes the entry outright, so later cards shift down an index, unlike the field, which
        /// leaves a null.
        /// </summary>
        public override void removeCard(ILGVCard card)
        {
            m_cards.Remove(card);
        }

        public override void restore()
        {
            if (m_model == null)
                return;

            // With views already present, the list is rebuilt from the model's existing views and
            // no cards are created; a missing view becomes null.
            if (m_cards.Count != 0)
            {
                m_cards.Clear();

                for (int i = 0; i < m_model.cards().Count; i++)
                {
                    LGMCard mCard = m_model.cards()[i];

                    if (mCard.m_gap)
                    {
                        m_cards.Add(null);
                    }
                    else if (mCard.m_view == null)
                    {
                        m_cards.Add(null);
                    }
                    else
                    {
                        m_cards.Add(mCard.m_view);
                    }
                }
                displayCards(0f);
            }
            else
            {
                // With no views yet, a view card is created for each model card, linked two ways,
                // sized to the template and started at the template's position before the display.
                for (int i = 0; i < m_model.cards().Count; i++)
                {
                    LGMCard mCard = m_model.cards()[i];

                    if (mCard.m_gap)
                    {
                        m_cards.Add(null);
                    }
                    else
                    {
                        LGVCard card = LGVCard.card(m_cardPrefab, m_owner);

                        card.m_model = mCard;
                        mCard.m_view = card;

                        m_owner.bringSubviewToFront(card);

                        card.scaleTo(m_cardTemplate.rect.width / card.GetComponent<RectTransform>().rect.width,
                            m_cardTemplate.rect.height / card.GetComponent<RectTransform>().rect.height);

                        card.transform.SetParent(transform);
                        card.transform.position = m_cardTemplate.transform.position;

                        m_cards.Add(card);
                    }
                }


                displayCards(0);
            }

            
        }
    }
}
