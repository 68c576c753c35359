/*
 * Unity view for a Durak table that builds card views for the trump, deck, trash and field from
 * the LGMDurak model and forwards player input back to it. Whichever of onEnterAsPlayer,
 * onGameBegin or onLoadRecoverData runs first creates the model link and sub-views, each guarded
 * by m_durak being null. onDestroy drops them so the next entry builds them again. Swipes and
 * drags become turn calls, and the two buttons become take, pass or phase. A take is shown as a
 * looping card wobble that takeStart begins and takeFinish stops.
 */
using System;
using System.Linq;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Durak;
using SELSALIO.Game.Durak.Place;

namespace SELSALIO.Game.Durak {
  public class LGVDurak : LGVGame, ILGVDurak {

    [HideInInspector]
    public LGVCardDeck				      m_deck;
    [HideInInspector]
    public LGVCardTrash				      m_trash;
    [HideInInspector]
    public LGVCardField				      m_field;
    [HideInInspector]
    public LGMDurak					        m_durak;	
    [HideInInspector]
    public LGVCardTrump             m_trump;
    [SerializeField]
    protected GameObject            back22P;
    [SerializeField]
    protected GameObject            back22W;
    private int                     m_offset;
    /// <summary>
    /// Set while the take wobble is scheduled or running, so takeStart does not schedule it twice.
    /// takeFinish and onDestroy clear it.
    /// </summary>
    protected bool                  m_isTakesStarted;

    public LGVDurak() 
      : base() {
    }

    public override void onStart() {
      base.onStart();
    }

    protected override sealed void onEnterAsCreator() {
    }

    protected override sealed void onLeaveAsCreator() {
    }

    protected override sealed void onEnterAsWaiter() {
    }

    protected override sealed void onLeaveAsWaiter() {
      onDestroy();
    }

    /// <summary>
    /// Players see Back22P only at team tables and never see Back22W; onEnterAsWatcher does the
    /// reverse for watchers.
    /// </summary>
    protected override sealed void onEnterAsPlayer() {
      back22W.SetActive(false);
      if ( m_model.m_convention.team() ) {
        back22P.SetActive(true);
      }
      else {
        back22P.SetActive(false);
      }

      // Skips rebuilding when the views already exist, for example after onGameBegin or a recovery
      // ran first.
      if ( m_durak != null ) {
        return;
      }

      m_durak = m_model as LGMDurak;
      m_trump = LGVCardTrump.trump(m_durak.m_trump, this, "Trump", "Suit", false, false);
      m_deck = LGVCardDeck.deck(m_durak.m_deck, this, "Deck");
      m_trash = LGVCardTrash.trash(m_durak.m_trash, this, "Trash", true);
      m_field = LGVCardField.field(m_durak.m_field, this, "Field");
    }

    protected override sealed void onLeaveAsPlayer() {
      onDestroy();
    }

    protected override sealed void onEnterAsWatcher() {
      back22P.SetActive(false);
      if ( m_model.m_convention.team() ) {
        back22W.SetActive(true);
      }
      else {
        back22W.SetActive(false);
      }
    }

    protected override sealed void onLeaveAsWatcher() {
      onDestroy();
    }

    protected override sealed void onGameBegin( bool begin ) {
      if ( m_durak != null ) {
        return;
      }

      m_durak = m_model as LGMDurak;
      m_trump = LGVCardTrump.trump(m_durak.m_trump, this, "Trump", "Suit", false, false);
      m_deck = LGVCardDeck.deck(m_durak.m_deck, this, "Deck");
      m_trash = LGVCardTrash.trash(m_durak.m_trash, this, "Trash", true);
      m_field = LGVCardField.field(m_durak.m_field, this, "Field");
    }

    /// <summary>
    /// Removes every child except the root and the two background objects, which are matched by
    /// name. Detaching with SetParent(null) takes each child out of the hierarchy at once, because
    /// Destroy only takes effect later in the frame.
    /// </summary>
    protected override sealed void onDestroy() {
      base.onDestroy();

      m_durak = null;
      m_isTakesStarted = false;

      foreach ( var tf in transform.GetComponentsInChildren<Transform>() ) {
        if ( tf.gameObject.name != "Back22P" && tf.gameObject.name != "Back22W" && tf != transform ) {
          tf.SetParent(null);
          GameObject.Destroy(tf.gameObject);
        }
      }
    }

    /// <summary>
    /// When the views already exist, only their state is refreshed. The trump shows its card while
    /// isEmpty() is false and its suit once it is true. The field is restored with m_immediate
    /// turned on just for this call, so later updates animate again.
    /// </summary>
    protected override sealed void onLoadRecoverData( LGData data, bool immediate ) {
      if ( m_durak != null ) {
        m_trump.m_showCard = !m_durak.isEmpty();
        m_trump.m_showSuit = m_durak.isEmpty();
        m_trump.update();

        m_field.m_immediate = immediate;
        m_field.restore();
        m_field.m_immediate = false;

        updateDurak(-1);

        // A recovery in the middle of a take restarts the wobble; takeStart ignores the call if
        // the wobble is already scheduled or running.
        if ( m_durak.takes() == 1 ) {
          takeStart();
        }
        
        return;
      }

      m_durak = m_model as LGMDurak;
      m_trump = LGVCardTrump.trump(m_durak.m_trump, this, "Trump", "Suit", false, false);
      m_deck = LGVCardDeck.deck(m_durak.m_deck, this, "Deck");
      m_trash = LGVCardTrash.trash(m_durak.m_trash, this, "Trash", true);
      m_field = LGVCardField.field(m_durak.m_field, this, "Field");

      if ( m_durak.takes() == 1 ) {
        takeStart();
      }
    }

    /// <summary>
    /// Refreshes my own place first, then calls showstart on every place, casting my place to
    /// LGVDurakPlaceMy and the others to LGVDurakPlace.
    /// </summary>
    public void updateDurak( int showstart ) {
      if ( m_durak == null ) {
        return;
      }

      var place = m_durak.placeMy();
      if ( place != null ) {
        (place.m_view as LGVDurakPlaceMy).updateDurak();
      }

      foreach ( var p in m_places.Values ) {
        if ( p.isMyPlace() ) {
          (p as LGVDurakPlaceMy).showstart(showstart);
        }
        else {
          (p as LGVDurakPlace).showstart(showstart);
        }
      }
    }

    /// <summary>
    /// Lays out a placeholder card view in each field slot the model lists as legal for this card,
    /// and adds each one to my hand's available cards. A slot index past the end first pads the
    /// list with nulls: with 2 entries and slot 4, nulls go into 2 and 3 and the placeholder into
    /// 4. Placeholders have no model, which is how restoreField finds them. Returns true only when
    /// exactly one slot is legal.
    /// </summary>
    public override bool setAvailablePlacesForCard( int card ) {
      var avail = m_durak.getAvail()[card];
      if ( avail.Count == 0 ) {
        return false;
      }
      var place = m_durak.placeMy();
      if ( place == null ) {
        return false;
      }

      foreach ( var c in avail ) {
        var obj = LGVCard.card(LGVCardSpriteStorage.current.CardPrefab, this);
        obj.transform.SetParent(m_field.transform);
        obj.m_index = c;
        if ( c < m_field.cards().Count ) {
          m_field.cards()[c] = obj;
        }
        else {
          while ( c > m_field.cards().Count ) {
            m_field.cards().Add(null);
          }
          m_field.cards().Add(obj);
        }
        (place.m_view as LGVDurakPlaceMy).m_hand.m_availCards.Add(obj);
      }

      // The field takes its rotation template from this card's own view in my hand.
      m_field.m_rotationTemplate = (place as LGMDurakPlace).m_hand.cardFind(card).m_view as LGVObject;
      m_field.displayCards(0);
      if ( avail.Count == 1 ) {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Undoes setAvailablePlacesForCard by clearing field entries that have no model. A placeholder
    /// in the last position at an even index is removed from the list, and any other becomes null
    /// so later slot indexes keep their positions. For example, with 3 entries a placeholder at
    /// index 2 is removed, while one at index 1 becomes null.
    /// </summary>
    public override void restoreField() {
      m_field.m_rotationTemplate = null;
      for ( int i = 0; i < m_field.cards().Count; ++i ) {
        if ( m_field.cards()[i] == null ) {
          continue;
        }
        if ( m_field.cards()[i].m_model == null ) {
          if ( i == m_field.cards().Count - 1 && i % 2 == 0 ) {
            m_field.cards().RemoveAt(i);
          }
          else {
            m_field.cards()[i] = null;
          }
        }
      }
      m_field.displayCards(0);
    }

    /// <summary>
    /// Only direction 2 plays a card. If a first available field entry exists, the card flies to it
    /// and is scaled to the field's card template, and the model is then told to play it to the
    /// first legal slot. Returns true for direction 2 even when no legal slot exists.
    /// </summary>
    public override bool onSwipe( LGVGameObject obj, int direction ) {
      if ( direction == 2 ) {
        logMsg("Turn Card");
        var card = obj as LGVCard;

        if ( m_field.m_availCards.Count > 0 && m_field.m_availCards[0] != null ) {
          card.transform.SetParent(m_field.transform);
          card.moveTo(m_field.m_availCards[0].x(), m_field.m_availCards[0].y(), 0.5f);
          card.scaleTo(
            m_field.m_cardTemplate.rect.width / (card.transform as RectTransform).rect.width,
            m_field.m_cardTemplate.rect.height / (card.transform as RectTransform).rect.height,
            card.m_animationDuration);
        }

        card.touchesCancelled(new Vector2());
        var avail = m_durak.getAvail();
        if ( avail != null && avail.ContainsKey(card.m_model.m_id) && avail[card.m_model.m_id] != null && avail[card.m_model.m_id].Count > 0 ) {
          m_durak.turn(card.m_model.m_id, avail[card.m_model.m_id][0]);
        }
        return true;
      }
      return false;
    }

    public override bool onDrag( LGVGameObject obj, int place, LGVGameObject dst ) {
      logMsg("Turn Card");
      var card = obj as LGVCard;
      m_durak.turn(card.m_model.m_id, place);
      card.bringToFront();
      return true;
    }
    
    public override void onButtonRedTouch( ILGVGamePlaceMy place ) {
      logMsg("Take");
      m_durak.take();
    }

    /// <summary>
    /// Ends the phase when my place has m_phaseEnd set, and passes otherwise.
    /// </summary>
    public override void onButtonGreenTouch( ILGVGamePlaceMy place ) {
      logMsg("Pass");

      if ( (placeMy() as LGVDurakPlaceMy).m_phaseEnd ) {
        m_durak.phase();
      }
      else {
        m_durak.pass();
      }
    }

    /// <summary>
    /// Handler for the scheduled takeStart event. It unsubscribes and unschedules itself so it runs
    /// once, then starts every field card that has a model rocking toward -5.
    /// </summary>
    void takeStart( LGEvent e ) {
      eventUnsign(e.m_name, takeStart);
      eventUnschedule(e.m_name);
      foreach ( LGVCard card in m_field.cards() ) {
        if ( card == null ) {
          continue;
        }
        if ( card.m_model == null ) {
          continue;
        }
        card.onRotateEnd = onRotateEnd1;
        card.rotate2(-5.0f, 0.15f, 0.0f);
      }
    }

    /// <summary>
    /// Schedules the wobble through the takeStart event instead of starting it at once.
    /// </summary>
    public void takeStart() {
      if ( !m_isTakesStarted ) {
        m_isTakesStarted = true;
        eventSign("takeStart", takeStart);
        eventSchedule("takeStart", 1, 1000, 1000, this);
      }
    }

    /// <summary>
    /// Hooks a card added during a take into the wobble chain, so its next finished rotation starts
    /// the rocking.
    /// </summary>
    public void takeAdd( ILGVCard iv ) {
      var card = iv as LGVCard;
      if ( card == null ) {
        return;
      }
      card.onRotateEnd = onRotateEnd1;
    }

    /// <summary>
    /// onRotateEnd1 and onRotateEnd2 hand off to each other, swinging each card between +5 and -5
    /// until takeFinish clears onRotateEnd.
    /// </summary>
    void onRotateEnd1( LGVObject o ) {
      o.onRotateEnd = onRotateEnd2;
      o.rotate2(5.0f, 0.15f, 0.0f);
    }

    void onRotateEnd2( LGVObject o ) {
      o.onRotateEnd = onRotateEnd1;
      o.rotate2(-5.0f, 0.15f, 0.0f);
    }

    /// <summary>
    /// Stops the chain: a rotation already under way still finishes but starts no next one.
    /// </summary>
    public void takeFinish() {
      m_isTakesStarted = false;
      foreach ( LGVCard card in m_field.cards() ) {
        if ( card == null ) {
          continue;
        }
        card.onRotateEnd = null;
      }
    }

    protected override void onGameEnd( LGMGameResult result ) {
      clear();
    }

    /// <summary>
    /// Each sub-view may still be null if the table is cleared before any of the lazy creators has
    /// run.
    /// </summary>
    protected override void onClear() {
      if ( m_deck != null ) {
        m_deck.clean();
      }
      if ( m_field != null ) {
        m_field.clean();
      }
      if ( m_trash != null ) {
        m_trash.clean();
      }
    }
  }
}
