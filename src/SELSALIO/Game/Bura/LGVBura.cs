/*
 * Drives the table view. It builds the trump, deck, field and turner views from the model the
 * first time the player enters, the game begins or recover data loads, and it destroys its child
 * objects when a player, waiter or watcher leaves. updateBura rebuilds the selection state from
 * the model's available card lists. Swipes grow or shrink the selection through checkAvail, then
 * lay the chosen cards on the turner and the rest back into the hand. The buttons and combo() send
 * a move to the model as a comma-separated string of card ids.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Bura.Place;
using SELSALIO.Game.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SELSALIO.Game.Bura
{
    public class LGVBura : LGVGame, ILGVBura
    {
        [HideInInspector]
        public LGVCardDeck m_deck;
        [HideInInspector]
        public LGVCardField m_field;
        [HideInInspector]
        public LGVCardFieldActive m_turner;
        [HideInInspector]
        public LGMBura m_bura;

        [HideInInspector]
        public LGVCardTrump m_trump;

        /// <summary>
        /// Ids of the cards the player has selected, in selection order; the order decides which
        /// turner row each card takes.
        /// </summary>
        public List<int> m_cards;
        /// <summary>
        /// Available moves copied from the model, each a list of card ids. Lists of five or more
        /// whose first entry equals my place minus one are treated as combos.
        /// </summary>
        public List<List<int>> m_availCards;
        /// <summary>
        /// Comma-joined ids of the only longest available move of at most four cards. It is null
        /// when there is no such move, when several share that length, or after any manual
        /// selection.
        /// </summary>
        public string m_maxCards;
        
        /// <summary>
        /// Every entry of the combo list found for my place, including its leading entry; this
        /// stays empty when there is none.
        /// </summary>
        public List<int> m_comboCards;

        protected bool m_all;

        public LGVBura()
            : base()
        {
        }

        public override void onStart()
        {
            base.onStart();
        }

        protected sealed override void onEnterAsCreator()
        {
        }
        protected sealed override void onLeaveAsCreator()
        {
        }

        protected sealed override void onEnterAsWaiter()
        {
        }
        protected sealed override void onLeaveAsWaiter()
        {
            onDestroy();
        }

        /// <summary>
        /// The null check on m_bura makes the views get built only once across this method,
        /// onGameBegin and onLoadRecoverData. Here the turner is always created, whereas the other
        /// two create it only when placeMy() is not null.
        /// </summary>
        protected sealed override void onEnterAsPlayer()
        {
            if (m_bura != null)
            {
                return;
            }
            
            m_bura = m_model as LGMBura;

            m_trump = LGVCardTrump.trump(m_bura.m_trump, this, "Trump", "Suit");
            m_trump.m_showCard = false;
            m_trump.m_showSuit = true;

            m_deck = LGVCardDeck.deck(m_bura.m_deck, this, "Deck");

            m_field = LGVCardField.field(m_bura.m_field, this, "Field", 1);
            m_turner = LGVCardFieldActive.fieldA(m_bura.m_turner, this, "Turner", 1, null);
            m_turner.m_swiping = true;
            m_turner.m_straight = true;
        }
        protected sealed override void onLeaveAsPlayer()
        {
            onDestroy();
        }

        protected sealed override void onEnterAsWatcher()
        {
        }
        protected sealed override void onLeaveAsWatcher()
        {
            onDestroy();
        }

        // State changing

        protected sealed override void onGameBegin(bool begin)
        {
            if (m_bura != null)
            {
                return;
            }
            
            m_bura = m_model as LGMBura;

            m_trump = LGVCardTrump.trump(m_bura.m_trump, this, "Trump", "Suit");
            m_trump.m_showCard = false;
            m_trump.m_showSuit = true;

            m_deck = LGVCardDeck.deck(m_bura.m_deck, this, "Deck");

            m_field = LGVCardField.field(m_bura.m_field, this, "Field", 1);
            if (placeMy() != null)
            {
                m_turner = LGVCardFieldActive.fieldA(m_bura.m_turner, this, "Turner", 1, null);
                m_turner.m_swiping = true;
                m_turner.m_straight = true;
            }
        }

        /// <summary>
        /// Clearing m_bura lets the next enter, game begin or recover rebuild every view from
        /// scratch.
        /// </summary>
        protected sealed override void onDestroy()
        {
            base.onDestroy();
            m_bura = null;

            // GetComponentsInChildren also returns this object's own transform, so it is skipped.
            // Each child is detached before Destroy, which Unity defers to the end of the frame,
            // so it leaves the hierarchy at once.
            foreach (Transform child in GetComponentsInChildren<Transform>())
            {
                if (child != transform)
                {
                    child.SetParent(null);
                    GameObject.Destroy(child.gameObject);
                }
            }
        }

        protected sealed override void onLoadRecoverData(LGData data, bool immediate)
        {
            // When the views already exist, only the field is restored. The immediate flag is
            // reset afterwards so that later field updates are not immediate.
            if (m_bura != null)
            {
                m_field.m_immediate = immediate;
                m_field.restore();
                m_field.m_immediate = false;
            }
            else
            {
                m_bura = m_model as LGMBura;

                m_trump = LGVCardTrump.trump(m_bura.m_trump, this, "Trump", "Suit");
                m_trump.m_showCard = false;
                m_trump.m_showSuit = true;

                m_deck = LGVCardDeck.deck(m_bura.m_deck, this, "Deck");

                m_field = LGVCardField.field(m_bura.m_field, this, "Field", 1);
                if (placeMy() != null)
                {
                    m_turner = LGVCardFieldActive.fieldA(m_bura.m_turner, this, "Turner", 1, null);
                    m_turner.m_swiping = true;
                    m_turner.m_straight = true;
                }
            }
            
            // The next steps highlight the field cards of one player and set their facing.
            if (m_field.m_model.cardCount() > 0)
            {
                // cp starts at the zero-based index of the next place and steps back once per full
                // group of non-gap cards, wrapping from 0 to placeCount() - 1. For example, with 4
                // field cards, m_rows 1 and all 4 without gaps, 4 / 4 = 1 step; with only 2
                // without gaps, 2 / 4 = 0 steps.
                int cp = m_bura.next() - 1;
                for (int i = 0; i < m_field.m_model.cardCountNoGap() / (m_field.m_model.cardCount() / m_field.m_rows); i++)
                {
                    cp--;
                    if (cp < 0)
                    {
                        cp = m_bura.placeCount() - 1;
                    }
                }
                
                LGMCardSet set = LGMCardSet.set();
                int current = m_bura.current();
                // In phase 1, when current equals next, the previous place is used instead,
                // wrapping from 1 to placeCount(). For example, with 2 places and next 1, current
                // becomes 2.
                if (m_bura.current() == m_bura.next() && m_bura.phase() == 1)
                {
                    current = m_bura.next() == 1 ? m_bura.placeCount() : m_bura.next() - 1;
                }
                for (int i = 0; i < m_field.cards().Count; i++)
                {
                    // This keeps the slots whose column i % placeCount() equals current's offset
                    // from cp. For example, with 2 places, cp 0 and current 2, (2 - 1 - 0 + 2) % 2
                    // = 1, so slots 1, 3, 5 and so on are kept.
                    if ((current - 1 - cp + m_bura.placeCount()) % m_bura.placeCount() ==
                            i % m_bura.placeCount())
                    {
                        set.cardAdd(m_field.m_model.cardAt(i));
                    }
                }
                
                m_field.cardsPropertyHighlighted(set, true, true);
                m_field.cardsPropertyShadowed(set, false, true);
                
                // With m_facedown 2, only the highlighted set is turned face down; otherwise the
                // overload without a set is called with false.
                if (m_bura.m_facedown == 2)
                {
                    m_field.cardsPropertyDisclosed(set, false, true);
                }
                else
                {
                    m_field.cardsPropertyDisclosed(false);
                }
            }
        }

        /// <summary>
        /// Rebuilds the selection state from the model. It resets the selection, copies the
        /// available moves, and then works out either m_all or the combo and longest-move hints. At
        /// the end it refreshes my place view.
        /// </summary>
        public void updateBura()
        {
            if (m_bura == null)
            {
                return;
            }

            m_cards = new List<int>();
            m_comboCards = new List<int>();

            m_availCards = new List<List<int>>();
            m_maxCards = null;
            
            // The inner lists are added by reference, so they are the model's own list objects.
            for (int i = 0; i < m_bura.getAvail().Count; i++)
            {
                m_availCards.Add(m_bura.getAvail()[i]);
            }

            m_all = false;
            
            // When only one move exists on my turn, the combo and longest-move searches are
            // skipped.
            if (m_bura.next() == m_adapterHelper.m_myPlace && m_availCards.Count == 1)
            {
                m_all = true;
            }
            else
            {
                for (int i = 0; i < m_availCards.Count; i++)
                {
                    List<int> it = m_availCards[i];
                    
                    // Only the first list of five or more that matches my place is taken as the
                    // combo.
                    if (it.Count >= 5)
                    {
                        if (it[0] == m_adapterHelper.m_myPlace - 1)
                        {
                            for (i = 0; i < it.Count; i++)
                            {
                                m_comboCards.Add(it[i]);
                            }
                            
                            break;
                        }
                    }
                }
                
                // The longest-move hint is computed only when the current place is mine.
                if (m_bura.current() == m_adapterHelper.m_myPlace)
                {
                    int maxCount = 0;
                    
                    for (int i = 0; i < m_availCards.Count; i++)
                    {
                        List<int> it = m_availCards[i];
                        
                        // Lists longer than four are skipped here, so combo-sized lists never
                        // become m_maxCards.
                        if (it.Count > 4)
                        {
                            continue;
                        }
                        
                        // A tie clears the hint, but maxCount stays, so only a strictly longer
                        // list can set the hint again. For example, sizes 2, 3, 3 give null, while
                        // sizes 3, 3, 4 give the 4-card list.
                        if (it.Count > maxCount)
                        {
                            maxCount = it.Count;
                            
                            string s = it[0].ToString();
                            for (int j = 1; j < it.Count; j++)
                            {
                                s = s + "," + it[j];
                            }
                            m_maxCards = s;
                        }
                        else if (it.Count == maxCount)
                        {
                            m_maxCards = null;
                        }
                    }
                }
            }
            
            LGMGamePlace iplace = m_bura.placeMy();
            
            if (iplace != null)
            {
                (iplace.m_view as LGVBuraPlaceMy).updateBura();
            }
        }


        /// <summary>
        /// Directions 1 and 2 both toggle the card: a card in my hand goes through swipeUp and any
        /// other card goes through swipeDown. Every other direction is left unhandled and returns
        /// false.
        /// </summary>
        public override bool onSwipe(LGVGameObject obj, int direction)
        {
            if (direction == 2 || direction == 1)
            {
                logMsg("Turn Card");

                LGVCard card = obj as LGVCard;

                if (card.m_model.location() == (placeMy() as Place.LGVBuraPlaceMy).m_hand.m_model)
                {
                    swipeUp(card);
                }
                else
                {
                    swipeDown(card);
                }

                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Plays the first available move whole, ignoring the current selection.
        /// </summary>
        public override void onButtonRedTouch(ILGVGamePlaceMy place)
        {
            if (m_availCards != null && m_availCards.Count > 0)
            {
                string s = m_availCards[0][0].ToString();
                for (int i = 1; i < m_availCards[0].Count; i++)
                {
                    s = s + "," + m_availCards[0][i];
                }
                m_bura.turn(s);
            }
        }

        /// <summary>
        /// Sends the combo only when at least five ids were collected by updateBura.
        /// </summary>
        public void combo()
        {
            if (m_comboCards.Count < 5)
            {
                return;
            }
            
            string s = m_comboCards[0].ToString();
            for (int i = 1; i < m_comboCards.Count; i++)
            {
                s = s + "," + m_comboCards[i];
            }
            
            m_bura.combo(s);
        }

        /// <summary>
        /// The order of checks matters. A bura claim comes first, when m_winByBura is 2 and the
        /// field is empty. Next comes the longest-move hint, which is cleared once sent, and last
        /// the current selection in selection order.
        /// </summary>
        public override void onButtonGreenTouch(ILGVGamePlaceMy place)
        {
            if (m_bura.m_winByBura == 2 && m_field.cards().Count == 0)
            {
                m_bura.bura();
                return;
            }
            
            if (m_maxCards != null)
            {
                m_bura.turn(m_maxCards);
                m_maxCards = null;
                return;
            }
            string s = m_cards[0].ToString();
            for (int i = 1; i < m_cards.Count; i++)
            {
                s = s + "," + m_cards[i];
            }
            m_bura.turn(s);
        }
        
        /// <summary>
        /// The deck and field views may be null if they were never built, so each is checked before
        /// cleaning.
        /// </summary>
        protected override void onGameEnd(LGMGameResult result)
        {
            clear();
        }

        protected override void onClear()
        {
            if (m_deck != null)
            {
                m_deck.clean();
            }
            if (m_field != null)
            {
                m_field.clean();
            }
        }

        public void swipeDown(LGVCard currentCard)
        {
            swipe(currentCard);
        }

        /// <summary>
        /// Priorities on a swipe up are: a pending combo first, then the single whole move, then a
        /// plain toggle of this card.
        /// </summary>
        public void swipeUp(LGVCard currentCard)
        {
            if (m_comboCards != null && m_comboCards.Count > 0)
            {
                logMsg("Combo!");
                combo();
                return;
            }
            if (m_all)
            {
                logMsg("All!");
                onButtonRedTouch(null);
                return;
            }
            swipe(currentCard);
        }

        /// <summary>
        /// A card is refused unless toggling it still leaves a selection that fits some available
        /// move. Any manual change drops the longest-move hint.
        /// </summary>
        public void swipe(LGVCard currentCard)
        {
            if (currentCard == null || !checkAvail(currentCard))
            {
                logMsg("!Avail ((");
                return;
            }
            
            m_maxCards = null;

            if (m_cards.Contains(currentCard.m_model.m_id))
            {
                m_cards.Remove(currentCard.m_model.m_id);
            }
            else
            {
                m_cards.Add(currentCard.m_model.m_id);
            }
            
            int i;
            
            List<LGVCard> cards = new List<LGVCard>();
            
            LGVCard action;
            
            LGMCardHand hand = (m_bura.placeMy() as Place.LGMBuraPlace).m_hand;
            
            int place = 0;
            
            // place counts the leading non-gap field cards and picks the column that my cards
            // fill. Slot i belongs to column i % placeCount() and row i / placeCount(), so my k-th
            // selected card lands in slot k × placeCount() + place.
            if (m_bura.m_field.cardCount() > 0)
            {
                for (int yo = 0; yo < m_bura.m_field.cardCount(); yo++)
                {
                    if (m_bura.m_field.cardAt(yo) == null || m_bura.m_field.cardAt(yo).m_gap)
                    {
                        break;
                    }
                    
                    place++;
                }
                
                for (i = 0; i < m_bura.m_field.cardCount(); i++)
                {
                    if (i % m_bura.placeCount() != place)
                    {
                        cards.Add(null);
                    } 
                    else if (i / m_bura.placeCount() >= m_cards.Count)
                    {
                        cards.Add(null);
                    }
                    else
                    {
                        int id = m_cards[i / m_bura.placeCount()];
                        action = hand.cardFind(id).m_view as LGVCard;
                
                        if (action != null)
                        {
                            bringSubviewToFront(action);
                        }
                        action.disclosed = false;

                        cards.Add(action);
                    }
                }
            }   
            else
            {
                // On an empty field, each selected card is followed by placeCount() - 1 nulls, so
                // the selection fills column 0. For example, with 2 places and a selection of a
                // and b, the layout is a, null, b, null.
                for (i = 0; i < m_cards.Count; i++)
                {
                    int id = m_cards[i];
                    action = (hand.cardFind(id).m_view as LGVCard);
                    
                    if (action != null)
                    {
                        bringSubviewToFront(action);
                    }
                    action.disclosed = false;
                    cards.Add(action);
                    
                    for (int yo = 1; yo < m_bura.placeCount(); yo++)
                    {
                        cards.Add((LGVCard)null);
                    }
                }
            }
            logMsg("PlaceCards" + cards.Count);
            // The turner's available list is reset before the new layout is placed.
            m_turner.m_availCards = new List<LGVCard>();
            m_turner.placeCards(cards);

            cards = new List<LGVCard>();
            
            // The hand view gets back, in hand order, every card that is not selected.
            for (i = 0; i < hand.cardCount(); i++)
            {
                int id = (hand.cardAt(i)).m_id;
                action = (hand.cardAt(i).m_view as LGVCard);
                
                if (!m_cards.Contains(id))
                {
                    cards.Add(action);
                }
            }
            
            (hand.m_view as LGVCardHandActive).placeCards(cards);

            // Finally my place view is refreshed through updateBura2.
            LGMGamePlace iplace = m_bura.placeMy();

            if (iplace != null)
            {
                (iplace.m_view as LGVBuraPlaceMy).updateBura2();
            }
        }

        /// <summary>
        /// Checks the selection as it would be after toggling this card. The result is true if that
        /// selection is empty, or if some available move has at least as many ids and contains them
        /// all. For example, with selection [5] and a toggle of 7, a move {5, 7, 9} gives true and
        /// a move {5, 9} gives false.
        /// </summary>
        public bool checkAvail(LGVCard currentCard)
        {
            List<int> cards = new List<int>();

            for (int i = 0; i < m_cards.Count; i++)
            {
                if (m_cards[i] != currentCard.m_model.m_id)
                {
                    cards.Add(m_cards[i]);
                }
            }

            if (!m_cards.Contains(currentCard.m_model.m_id))
            {
                cards.Add(currentCard.m_model.m_id);
            }

            if (cards.Count == 0)
            {
                return true;
            }


            for (int i = 0; i < m_availCards.Count; i++)
            {
                List<int> val = m_availCards[i];

                if (val.Count < cards.Count)
                {
                    continue;
                }

                bool ch = true;

                for (int j = 0; j < cards.Count; j++)
                {
                    if (!val.Contains(cards[j]))
                    {
                        ch = false;
                    }
                }

                if (ch)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true only when an available move has exactly as many ids as the selection and
        /// contains every one of them, in any order. An empty selection gives false.
        /// </summary>
        public bool checkStrongAvail()
        {
            List<int> cards = new List<int>();

            for (int i = 0; i < m_cards.Count; i++)
            {
                cards.Add(m_cards[i]);
            }

            if (cards.Count == 0)
            {
                return false;
            }

            for (int i = 0; i < m_availCards.Count; i++)
            {
                List<int> val = m_availCards[i];

                if (val.Count != cards.Count)
                {
                    continue;
                }

                bool ch = true;

                for (int j = 0; j < cards.Count; j++)
                {
                    if (!val.Contains(cards[j]))
                    {
                        ch = false;
                    }
                }

                if (ch)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when no available move strictly extends the selection, meaning the
        /// selection cannot grow. For example, with selection [5, 7], a move {5, 7, 9} gives false,
        /// while only {5, 7} gives true. An empty selection gives false if any move is non-empty.
        /// </summary>
        public bool checkAuto()
        {
            bool val = true;

            for (int i = 0; i < m_availCards.Count; i++)
            {
                List<int> v = m_availCards[i];
                if (v.Count <= m_cards.Count)
                {
                    continue;
                }
                bool ch = true;
                for (int j = 0; j < m_cards.Count; j++)
                {
                    if (!v.Contains(m_cards[j]))
                    {
                        ch = false;
                    }
                }

                if (ch)
                {
                    val = false;
                }
            }

            return val;
        }
    }
}
