/*
 * Shows another player's seat at the Durak table. Start wraps the place model's hand in a fanned
 * card view, and the leave callbacks for waiter, player and watcher tear the view down through
 * onDestroy. showstart arms a three-step animation on one hand card: it hides the card's face,
 * moves the card out along its own angle and back, then reveals it again.
 */
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Durak.Place;

namespace SELSALIO.Game.Durak.Place
{

public class LGVDurakPlace : LGVGamePlace
{
    public LGVCardHandFan m_hand = null;

    public LGMDurakPlace m_durak = null;

    public LGVDurakPlace() : base()
    {
    }

    void Start()
    {
        m_durak = m_model as LGMDurakPlace;

        m_hand = LGVCardHandFan.hand((LGMCardHand)m_durak.m_hand, m_game as LGVGame, this);

        // Moving the hand to the first sibling draws it beneath the place's other UI children.
        m_hand.transform.SetAsFirstSibling();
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
    override protected sealed void onDestroy()
    {
        base.onDestroy();
    }

    override protected sealed void onReceive(LGData data)
    {
        // Any data received for this place raises the view above its siblings.
        bringToFront();
    }

    override protected sealed void onLoadRecoverData(LGData data, bool immediate)
    {
        if(m_hand != null)
        {
            // The immediate flag applies only to this restore and is cleared afterwards.
            m_hand.m_immediate = immediate;
            m_hand.restore();
            m_hand.m_immediate = false;
        }
    }

    public void showstart(int card)
    {
        // Card ids below 1 are ignored, as is an id not found in this hand.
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
        c.disclosed = false;

        int distance = LGVRoot.current.isPad() ? 20 : 10;
        // The offset is turned by the card's own angle, so the card moves along its facing: at 0
        // degrees it moves by (0, 10), or by (0, 20) on a pad.
        c.move(-distance * Mathf.Sin(c.rotation() * Mathf.Deg2Rad), distance * Mathf.Cos(c.rotation() * Mathf.Deg2Rad), 0.5f);
    }

    void showCard2(MonoBehaviour oo)
    {
        LGVObject o = oo as LGVObject;
        LGVCard c = o as LGVCard;
        if(c == null) return;
        c.onMoveEnd = showCard3;

        int distance = LGVRoot.current.isPad() ? -20 : -10;
        // The negated distance sends the card back along the same line.
        c.move(-distance * Mathf.Sin(c.rotation() * Mathf.Deg2Rad), distance * Mathf.Cos(c.rotation() * Mathf.Deg2Rad), 0.5f, 0.5f);
    }

    void showCard3(MonoBehaviour oo)
    {
        LGVObject o = oo as LGVObject;
        LGVCard c = o as LGVCard;
        if(c == null) return;
        c.onMoveEnd = null;
        c.disclosed = true;
    }
}

}
