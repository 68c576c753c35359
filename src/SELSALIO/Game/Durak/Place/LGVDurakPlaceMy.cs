/*
 * Controls the local player's seat in Durak. Start builds a swipeable, draggable hand and hides
 * the action buttons. updateDurak runs at start and after recovery data loads: it works out which
 * cards can be played, which are dimmed, and which of the take, pass and turn buttons show. It
 * reads the game model's available cards, priority holders, next and current place ids, takes
 * count, phase and field, so it has to be called again whenever these change.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Durak.Convention;
using SELSALIO.Game.Durak.Place;

namespace SELSALIO.Game.Durak.Place
{
public class LGVDurakPlaceMy : LGVGamePlaceMy, ILGVDurakPlaceMy
{
    public LGVCardHandActive m_hand = null;

    public LGMDurakPlace m_durak = null;
    public bool          m_phaseEnd = false;

    public LGVDurakPlaceMy() : base()
    {
    }

    protected override void onCreate()
    {
        base.onCreate();
    }

    void Start()
    {
        m_durak = m_model as LGMDurakPlace;

        // Unlike the opponent's fanned hand, this hand accepts swipes and drags.
        m_hand = LGVCardHandActive.handA((LGMCardHand)m_durak.m_hand, m_game as LGVGame, this, "Player 0 Field");
        m_hand.m_swiping = true;
        m_hand.m_dragging = true;

        buttonTitleEmpty(localizable("game.game_exit"));
        // The coloured buttons start hidden; updateDurak decides which ones to show.
        m_buttonWhite.gameObject.SetActive(false);
        m_buttonRed.gameObject.SetActive(false);
        m_buttonYellow.gameObject.SetActive(false);
        m_buttonGreen.gameObject.SetActive(false);

        updateDurak();
    }

    override protected sealed void onEnterAsCreator()
    {
    }
    override protected sealed void onLeaveAsCreator()
    {
    }
    override protected sealed void onEnterAsWaiter()
    {
    }
    override protected sealed void onLeaveAsWaiter()
    {
        onDestroy();
    }
    override protected sealed void onEnterAsPlayer()
    {
    }
    override protected sealed void onLeaveAsPlayer()
    {
        onDestroy();
    }
    override protected sealed void onEnterAsWatcher()
    {
    }
    override protected sealed void onLeaveAsWatcher()
    {
        onDestroy();
    }
    /// <summary>
    /// Unlike the opponent place, this override does not call base.onDestroy, so the leave
    /// callbacks that route here do no cleanup.
    /// </summary>
    override protected sealed void onDestroy()
    {
    }

    override protected sealed void onGameEnd()
    {
        blockButton();
    }

    override protected sealed void onLoadRecoverData(LGData data, bool immediate)
    {
        if(m_hand != null)
        {
            m_hand.m_immediate = immediate;
            m_hand.restore();
            m_hand.m_immediate = false;
        }
        updateDurak();
    }

    public void updateDurak()
    {
logMsg("Update Avail 1");
        // Reset on every call; only the priority turn branch at the end sets it again.
        m_phaseEnd = false;
        bool bDO = false;
        if(m_hand != null)
        {
logMsg("Update Avail 2");
            foreach(LGVCard c in m_hand.cards())
            { 
                // With priority play on, a place that holds neither priority nor prepriority has
                // every card disabled. Otherwise a card is active only if its id is in getAvail,
                // and bDO records that at least one card is playable.
                if((m_game.m_model.m_convention as  LGMDurakConvention).m_priority &&
                    (m_game.m_model as LGMDurak).priority() != m_model.m_id &&
                    (m_game.m_model as LGMDurak).prepriority() != m_model.m_id){
                    c.m_active = false;
                }else if((m_game.m_model as LGMDurak).getAvail().ContainsKey(c.m_model.m_id)){
                    c.m_active = true;
                    bDO = true;
                }else{
                    c.m_active = false;
                }
            }
            // bDO ends true if any card is playable or the place is active.
            if(m_model.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive) bDO = true;
            foreach(LGVCard c in m_hand.cards())
            { 
                // Playable cards are never dimmed. The rest are dimmed only when bDO is set, so a
                // hand with nothing playable, at a place that is not active, stays undimmed.
                if((m_game.m_model as LGMDurak).getAvail().ContainsKey(c.m_model.m_id)){
                    logMsg("Update Avail 2 shadow" + false);
                    c.shadowed = false;
                }else{
                    logMsg("Update Avail 2 shadow" + bDO);
                    c.shadowed = bDO;
                }
            }
        }
logMsg("Update Avail 3");
        // Without both buttons, the game and the place model, only the card states are updated.
        if(m_buttonRed == null || m_buttonGreen == null || m_game == null || m_durak == null) return;
logMsg("Update Avail 4");
        // With priority play on, a place without priority shows no take, pass or back button.
        if((m_game.m_model.m_convention as  LGMDurakConvention).m_priority && (m_game.m_model as LGMDurak).priority() != m_model.m_id){
            m_buttonRed.gameObject.SetActive(false);
            m_buttonGreen.gameObject.SetActive(false);
            m_buttonBack.gameObject.SetActive(false);
        }else if((m_game.m_model as LGMDurak).next() == m_durak.m_place.m_id){
            m_buttonRed.gameObject.SetActive(true);
            buttonTitleRed(localizable("durak.durak_game_take"));
            m_buttonGreen.gameObject.SetActive(false);
            m_buttonBack.gameObject.SetActive(true);
            bool bFIx = false;
            foreach(LGMCard c in (m_game.m_model as LGMDurak).m_field.cards())
            { 
                if(c.m_gap) bFIx = true;
            }
            if((m_game.m_model as LGMDurak).takes() == 1) bFIx = false;
            if(bFIx){
                m_buttonRed.gameObject.SetActive(true);
                m_buttonBack.gameObject.SetActive(true);
            }else{
                m_buttonRed.gameObject.SetActive(false);
                m_buttonBack.gameObject.SetActive(false);
            }
        }else{
            // Otherwise the pass button shows, relabelled pass1 when takes() is 1. Pass and back
            // are hidden while a field card has m_gap, unless takes() is 1, and always when the
            // field or this player's hand is empty.
            m_buttonRed.gameObject.SetActive(false);
            m_buttonGreen.gameObject.SetActive(true);
            m_buttonBack.gameObject.SetActive(true);
            buttonTitleGreen(localizable("durak.durak_game_pass"));
            bool bFIx = false;
            foreach(LGMCard c in (m_game.m_model as LGMDurak).m_field.cards())
            { 
                if(c.m_gap) bFIx = true;
            }
            if((m_game.m_model as LGMDurak).takes() == 1) {bFIx = false; buttonTitleGreen(localizable("durak.durak_game_pass1"));}
            if((m_game.m_model as LGMDurak).m_field.cardCount() == 0 || (m_durak.m_hand.cardCount()) == 0){ bFIx = true; }
            m_buttonGreen.gameObject.SetActive(!bFIx);
            m_buttonBack.gameObject.SetActive(!bFIx);

            // Under priority play, the current place gets a turn button in phase 0 or 3 with cards
            // on the field. This overrides the hiding above and sets m_phaseEnd.
            if((m_game.m_model.m_convention as  LGMDurakConvention).m_priority && (m_game.m_model as LGMDurak).current() == m_model.m_id){
                if((((m_game.m_model as LGMDurak).getphase() == 0 || (m_game.m_model as LGMDurak).getphase() == 3) && (m_game.m_model as LGMDurak).m_field.cardCount() != 0)){
                    m_phaseEnd = true;
                    m_buttonGreen.gameObject.SetActive(true);
                    m_buttonBack.gameObject.SetActive(true);
                    buttonTitleGreen(localizable("durak.durak_game_turn"));
                }
            }
        }
    }

    public void blockButton()
    {
        // Hides take, pass and back; the white and yellow buttons are left as they are.
        m_buttonRed.gameObject.SetActive(false);
        m_buttonGreen.gameObject.SetActive(false);
        m_buttonBack.gameObject.SetActive(false);
    }

    public void showstart(int card)
    {
        // Same guards as the opponent view, but only two steps: the card moves out and back along
        // its angle, and its face is never hidden.
        if(card < 1) return;
        if(m_hand != null)
        {
            LGMCard cc = m_hand.m_model.cardFind(card);
            if(cc == null) return;
            (cc.m_view as LGVCard).onMoveEnd = showCard1;
        }
    }


    void showCard1(MonoBehaviour oo)
    {
        LGVObject o = oo as LGVObject;
        LGVCard c = o as LGVCard;
        if(c == null) return;
        c.onMoveEnd = showCard2;

        int distance = LGVRoot.current.isPad() ? 20 : 10;
        c.move(-distance * Mathf.Sin(c.rotation() * Mathf.Deg2Rad), distance * Mathf.Cos(c.rotation() * Mathf.Deg2Rad), 0.5f);
   }

    void showCard2(MonoBehaviour oo)
    {
        LGVObject o = oo as LGVObject;
        LGVCard c = o as LGVCard;
        if(c == null) return;
        // Clearing the callback ends the chain after the return move.
        c.onMoveEnd = null;

        int distance = LGVRoot.current.isPad() ? -20 : -10;
        c.move(-distance * Mathf.Sin(c.rotation() * Mathf.Deg2Rad), distance * Mathf.Cos(c.rotation() * Mathf.Deg2Rad), 0.5f, 0.5f);
    }
}

}
