/*
 * Turns a card field into a touch-driven surface. Raw touches go both to a swipe recognizer and,
 * through a hit test, to the card under the finger; that card then calls back the per-object
 * handlers here. A press picks m_currentCard and enlarges it. Moving past a threshold moves
 * m_interfaceState from 1 to 2, which either starts a swipe or drags the card over the cards with
 * no model, which act as drop targets. Release either reports a drop with onDrag or sends the card
 * back. The swipe handlers pass m_currentCard to the owner's onSwipe and then clear it or restore
 * it, depending on whether the card's location changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Common.Card
{
    public class LGVCardFieldActive : LGVCardField
    {
        /// <summary>
        /// Set from the factory's props; a value above zero turns it on.
        /// </summary>
        public bool m_swiping;
        /// <summary>
        /// Lets the card follow the finger and be dropped on a card with no model; when it is
        /// false, movement only feeds the swipe recognizer.
        /// </summary>
        public bool m_dragging;

        LGVSvipeGestureRecognizer m_recognizer;

        /// <summary>
        /// The card being pressed or dragged; it is cleared on release, on cancel and whenever
        /// placeCards runs.
        /// </summary>
        protected LGVCard m_currentCard;
        /// <summary>
        /// m_currentOld is the card's position at press time, and m_targetOld is the finger's. Drag
        /// moves add the finger's offset to m_currentOld.
        /// </summary>
        protected Vector2 m_currentOld;
        protected Vector2 m_targetOld;
        /// <summary>
        /// m_correct is true while the card sits over a drop target, and m_correctPlace holds that
        /// target's m_index.
        /// </summary>
        protected bool m_correct;
        protected int m_correctPlace;

        protected bool m_currentIsSelected;

        /// <summary>
        /// The owner's answer from setAvailablePlacesForCard; when it is true, movement is handled
        /// as a swipe instead of a drag.
        /// </summary>
        protected bool m_willSwipe;

        /// <summary>
        /// 0 is idle, 1 is pressed but not yet moved far, and 2 is moving.
        /// </summary>
        protected int m_interfaceState;

        /// <summary>
        /// Raised only while touchesMoved re-presses the card, so begin and end skip their scaling.
        /// </summary>
        protected bool m_scale;

        /// <summary>
        /// Builds the field like the base factory, using the active prefab, and also registers it
        /// in the owner's m_activeObjects. Only the keys m_swiping, m_dragging and m_straight in
        /// props are read; any other key is ignored. The recognizer is made last, so it needs the
        /// owner and target set first.
        /// </summary>
        public static LGVCardFieldActive fieldA(LGMCardField f, LGVGame parent, string templateName, int resizeType, Dictionary<string, int> props)
        {
            GameObject fieldGo = LGVCardSpriteStorage.current.FieldActivePrefab.instantiate();
            LGVCardFieldActive cardField = fieldGo.GetComponent<LGVCardFieldActive>();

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

            if (f.cards().Count != 0)
            {
                cardField.restore();
            }

            if (props != null)
            {
                // Props are applied after the first restore, so m_straight only affects layouts
                // that run after this loop.
                foreach (var v in props.Keys)
                {
                    if (v == "m_swiping")
                    {
                        cardField.m_swiping = props[v] > 0;
                    }
                    else if (v == "m_dragging")
                    {
                        cardField.m_dragging = props[v] > 0;
                    }
                    else if (v == "m_straight")
                    {
                        cardField.m_straight = props[v] > 0;
                    }
                }
            }

            cardField.m_availCards = new List<LGVCard>();

            cardField.m_owner.m_activeObjects.Add(cardField);

            if (f.cards().Count != 0)
            {
                cardField.restore();
            }

            cardField.m_recognizer = new LGVSvipeGestureRecognizer();
            cardField.m_recognizer.m_isRound = true;
            cardField.m_recognizer.m_owner = cardField.m_owner;
            cardField.m_recognizer.m_target = cardField;

            return cardField;
        }

        /// <summary>
        /// Any relayout drops the card being handled, so a later swipe or touch cannot act on a
        /// card that has moved.
        /// </summary>
        public override System.Collections.Generic.List<LGVCard> placeCards(List<LGVCard> pieceArray)
        {
            if (m_currentCard != null)
            {
                m_currentCard = null;
            }

            return base.placeCards(pieceArray);
        }

        public override void swipeUp()
        {
            if (m_currentCard == null)
            {
                return;
            }

            // The location is saved before onSwipe so the code can tell afterwards whether the
            // owner moved the card.
            var locationBefore = m_currentCard.m_model.location();

            m_owner.onSwipe(m_currentCard, LGSwipeInterface.LGSW_UP);

            // onSwipe can clear m_currentCard itself, for example by running placeCards, so it is
            // checked again before use.
            if (m_currentCard == null)
            {
                return;
            }

            // A changed location means the card left the field, so it is forgotten; otherwise the
            // card is restored.
            if (m_currentCard.m_model.location() != locationBefore)
            {
                m_currentCard = null;
            }
            else
            {
                m_currentCard.restore();
            }
        }

        public override void swipeDown()
        {
            if (m_currentCard == null)
            {
                return;
            }
            var locationBefore = m_currentCard.m_model.location();

            m_owner.onSwipe(m_currentCard, LGSwipeInterface.LGSW_DOWN);

            if (m_currentCard == null)
            {
                return;
            }

            if (m_currentCard.m_model.location() != locationBefore)
            {
                m_currentCard = null;
            }
            else
            {
                m_currentCard.restore();
            }
        }

        public override void swipeLeft()
        {
            if (m_currentCard == null)
            {
                return;
            }

            var locationBefore = m_currentCard.m_model.location();

            m_owner.onSwipe(m_currentCard, LGSwipeInterface.LGSW_LEFT);

            if (m_currentCard == null)
            {
                return;
            }


            if (m_currentCard.m_model.location() != locationBefore)
            {
                m_currentCard = null;
            }
            else
            {
                m_currentCard.restore();
            }
        }

        public override void swipeRight()
        {
            if (m_currentCard == null)
            {
                return;
            }

            var locationBefore = m_currentCard.m_model.location();

            m_owner.onSwipe(m_currentCard, LGSwipeInterface.LGSW_RIGHT);

            if (m_currentCard == null)
            {
                return;
            }

            if (m_currentCard.m_model.location() != locationBefore)
            {
                m_currentCard = null;
            }
            else
            {
                m_currentCard.restore();
            }
        }

        /// <summary>
        /// Only cards in this field start a press. setAvailablePlacesForCard both prepares the
        /// possible targets for this card and tells whether it will swipe. If it will not, the
        /// recognizer's gesture is ended at once with a touch-end at z -1.
        /// </summary>
        public override void touchesBegan(LGVActiveObject obj, Vector2 coords)
        {
            var card = obj as LGVCard;

            if (!m_cards.Contains(card))
            {
                return;
            }

            m_currentCard = card;

            m_interfaceState = 1;

            m_willSwipe = m_owner.setAvailablePlacesForCard(m_currentCard.m_model.m_id);

            if (!m_willSwipe)
            {
                m_recognizer.touchesEnded(new Vector3(coords.x, coords.y, -1));
            }




            m_correct = false;

           


            // The finger's start point; touchesMoved measures distances from it.
            m_targetOld = coords;

            m_currentIsSelected = true;


            // Enlarges the card over 0.35 s unless this is a re-press from touchesMoved, which
            // keeps the current scale.
            if (!m_scale)
                m_currentCard.scaleTo(1.46f, 1.47f, 0.35f);


            // Saved after the scale starts, so drags are measured from where the card was at press
            // time.
            m_currentOld = new Vector2(m_currentCard.x(), m_currentCard.y());
        }

        public override void touchesMoved(LGVActiveObject obj, Vector2 coords)
        {
            var card = obj as LGVCard;

            if (!m_currentIsSelected)
            {
                return;
            }

            if (m_interfaceState == 0)
            {
                return;
            }

            if (m_interfaceState == 1)
            {
                // Compares squared distances, so the move counts once the finger is more than a
                // quarter of the card's height away. For a card 200 high, that is 50 units.
                if ((m_targetOld.y - coords.y) * (m_targetOld.y - coords.y) + (m_targetOld.x - coords.x) * (m_targetOld.x - coords.x) >
                        card.GetComponent<RectTransform>().rect.height * card.GetComponent<RectTransform>().rect.height / 16)
                {
                    m_interfaceState = 2;

                    // When not dragging, or when the card will swipe, the move starts a new swipe;
                    // otherwise the card starts following the finger.
                    if (!m_dragging || m_willSwipe)
                    {
                        m_recognizer.m_newSwipe = true;
                    }
                    else
                    {
                        m_currentCard.moveTo(m_currentOld.x - (m_targetOld.x - coords.x), m_currentOld.y - (m_targetOld.y - coords.y));
                    }


                }

                return;
            }



            // A move to a lower y than the start, less than half a card width to the side,
            // re-presses the card. It ends and begins its touch again with m_scale raised, so the
            // size stays the same.
            if (coords.y - m_targetOld.y < 0)
            {
                if (Mathf.Abs(m_targetOld.x - coords.x) < card.GetComponent<RectTransform>().rect.width / 2)
                {
                    m_scale = true;
                    card.touchesEnded(coords);
                    card.touchesBegan(coords);
                    m_scale = false;
                }
            }

            if (!m_dragging || m_willSwipe)
            {
                return;
            }


            // Looks for a card with no model under the finger. The touch is shifted by half the
            // owner's width and height to match the bounds, which
            // CalculateRelativeRectTransformBounds gives relative to the owner's transform.
            for (int i = 0; i < m_availCards.Count; i++)
            {
                LGVCard c = m_availCards[i];

                if (c == null)
                {
                    continue;
                }

                Vector2 point = new Vector2(coords.x - m_owner.transform.GetComponent<RectTransform>().rect.width / 2, 
                    coords.y - m_owner.transform.GetComponent<RectTransform>().rect.height / 2);

                Bounds bound;
                bound = RectTransformUtility.CalculateRelativeRectTransformBounds(m_owner.transform, c.transform);
                
                if (Mathf.Abs(point.x - bound.center.x) < (c.GetComponent<RectTransform>().rect.width * 0.5f))
                {
                    if (Mathf.Abs(point.y - bound.center.y) < (c.GetComponent<RectTransform>().rect.height * 0.5f))
                    {
                        // On first entry the card takes the target's rotation and the template's
                        // size and moves onto the target's centre, measured relative to this
                        // field, over 0.35 s. m_correct keeps it from animating again while the
                        // finger stays on the target.
                        m_correctPlace = c.m_index;
                        if (!m_correct)
                        {
                            m_currentCard.rotateTo(c.rotation(), 0.35f);
                            m_currentCard.scaleTo(m_cardTemplate.rect.width / m_currentCard.GetComponent<RectTransform>().rect.width,
                                m_cardTemplate.rect.height / m_currentCard.GetComponent<RectTransform>().rect.height, 0.35f);
                            var b = RectTransformUtility.CalculateRelativeRectTransformBounds(this.transform, c.transform);
                            m_currentCard.moveTo(b.center.x, b.center.y, 0.35f);
                        }
                        m_correct = true;
                        return;
                    }
                }
            }
            
            // Leaving a target undoes the snap: the rotation goes back to 0 and the card is
            // enlarged again before it follows the finger.
            if (m_correct)
            {
                m_currentCard.rotateTo(0, 0.35f);
                m_currentCard.scaleTo(1.46f, 1.47f);
            }

            m_correct = false;

            m_currentCard.moveTo(m_currentOld.x - (m_targetOld.x - coords.x), m_currentOld.y - (m_targetOld.y - coords.y));
        }

        public override void touchesEnded(LGVActiveObject obj, Vector2 coords)
        {
            // The drop targets are only needed during a drag, so the list is cleared on every
            // release.
            m_availCards.Clear();

            // If dragging is off or no card is selected, the card and the field are restored. If
            // no card is selected, that is all; if one is, the release still goes on below.
            if (!m_dragging || !m_currentIsSelected)
            {
                if (m_currentCard != null)
                {
                    m_currentCard.restore();
                    m_owner.restoreField();
                }
                if (!m_currentIsSelected)
                {
                    m_currentCard = null;
                    return;
                }
            }

            // When the card was not snapped to a target, it shrinks back to the template size and
            // returns to its press position over 0.5 s.
            if (!m_scale && !m_correct)
            {
                m_currentCard.scaleTo(m_cardTemplate.rect.width / m_currentCard.GetComponent<RectTransform>().rect.width,
                                m_cardTemplate.rect.height / m_currentCard.GetComponent<RectTransform>().rect.height, 0.5f);

                if (!(m_correct && m_dragging))
                {
                    m_currentCard.moveTo(m_currentOld.x, m_currentOld.y, 0.5f);
                }
            }


            // A drop on a target hands the card and the target's m_index to the owner's onDrag.
            // Any other release just restacks the cards and restores the field.
            if (m_correct && m_dragging)
            {
                m_owner.restoreField();
                m_owner.onDrag(m_currentCard, m_correctPlace, null);
            }
            else
            {
                arrange();
                m_owner.restoreField();
            }



            // The press state is reset last, so the owner calls above still see m_currentCard.
            m_currentIsSelected = false;
            m_currentCard = null;

            m_interfaceState = 0;
        }

        /// <summary>
        /// Ends the press the same way as a release but tells the owner nothing: there is no onDrag
        /// and no field restore.
        /// </summary>
        public override void touchesCancelled(LGVActiveObject obj, Vector2 coords)
        {
            m_availCards.Clear();
            if (!m_scale && !m_correct && m_currentCard != null)
                m_currentCard.scaleTo(m_cardTemplate.rect.width / m_currentCard.GetComponent<RectTransform>().rect.width,
                                m_cardTemplate.rect.height / m_currentCard.GetComponent<RectTransform>().rect.height, 0.5f);

            m_interfaceState = 0;
            m_currentIsSelected = false;
            m_currentCard = null;
        }

        public override void touchesBegan(Vector2 touch)
        {
            var pp = new Vector3(touch.x, touch.y, 0);
            m_recognizer.touchesBegan(pp);

            // A new press starts only when no card is active and the owner accepts touches; the
            // hit card must belong to this field.
            if (m_currentCard == null && m_owner.isTouchesAvailable())
            {
                logMsg(string.Concat("LGVCardHandActive Touches began", touch));

                var active = m_owner.hitTest(touch) as LGVCard;

                if (active != null && m_cards.Contains(active))
                {
                    active.touchesBegan(touch);
                }
            }
        }

        public override void touchesMoved(Vector2 touch)
        {
            var pp = new Vector3(touch.x, touch.y, 0);
            // The recognizer always gets moves, and an active card also gets them, which leads
            // back to the per-object touchesMoved.
            m_recognizer.touchesMoved(pp);

            if (m_currentCard != null)
            {
                m_currentCard.touchesMoved(touch);
            }
        }

        public override void touchesEnded(Vector2 touch)
        {
            var pp = new Vector3(touch.x, touch.y, 0);
            m_recognizer.touchesEnded(pp);

            if (m_currentCard != null)
            {
                m_currentCard.touchesEnded(touch);
            }
        }

        public override void touchesCancelled(Vector2 touch)
        {
            var pp = new Vector3(touch.x, touch.y, 0);
            // A cancel is passed on as an end to both the recognizer and the card, so it follows
            // the same release path.
            m_recognizer.touchesEnded(pp);

            if (m_currentCard != null)
            {
                m_currentCard.touchesEnded(touch);
            }
        }
        public override void destroy()
        {
            // Removes the registration made in fieldA before the base teardown.
            m_owner.m_activeObjects.Remove(this);
            
            m_recognizer = null;

            base.destroy();
        }

        /// <summary>
        /// Brings each card to the front in list order, so later entries end up drawn over earlier
        /// ones.
        /// </summary>
        public void arrange()
        {
            for (int i = 0; i < m_cards.Count; i++)
            {
                LGVCard card = m_cards[i] as LGVCard;

                if (card != null)
                {
                    m_owner.bringSubviewToFront(card);
                }
            }
        }
    }
}
