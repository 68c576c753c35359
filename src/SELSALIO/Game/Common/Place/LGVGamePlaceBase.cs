/*
 * Holds the seat's user view, join button and avatar frame, which the place view reads and
 * toggles.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Place
{
    public class LGVGamePlaceBase : MonoBehaviour
    {
        public LGVGameUser  m_user;
        public Button       m_joinButton;
        public GameObject   m_avatarFrame;
    }
}
