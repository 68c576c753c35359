/*
 * Slot-machine game view. On start it registers itself as the game's slot adapter, instantiates
 * slotPrefab, and switches rendering from the root camera to the first camera inside the new slot.
 * onDestroy undoes this by re-enabling the saved main camera, disabling the slot camera and
 * destroying the slot object. Leaving as a waiter or as a player triggers onDestroy, while leaving
 * as creator does nothing.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Slots
{
    public class LGVSlots : LGVGame
    {
        public GameObject m_slot;

        [SerializeField]
        public GameObject slotPrefab;

        public Camera m_cameraSlot;
        public Camera m_cameraMain;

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

        protected sealed override void onEnterAsPlayer()
        {
        }

        protected sealed override void onLeaveAsPlayer()
        {
            onDestroy();
        }

        protected sealed override void onDestroy()
        {
            if (m_cameraMain != null)
            {
                m_cameraMain.enabled = true;
            }
            if (m_cameraSlot != null)
            {
                m_cameraSlot.enabled = false;
            }
            Destroy(m_slot);
        }

        public sealed override void onStart()
        {
            base.onStart();
            loadFromResources();
        }

        private void cameraChange()
        {
            Camera cameraMain = LGVRoot.current.m_camera;
            // GetComponentInChildren searches the slot object and its children and returns the
            // first Camera it finds, or null. Both references are saved so onDestroy can restore
            // them.
            Camera cameraRender = m_slot.GetComponentInChildren<Camera>();
            m_cameraMain = cameraMain;
            m_cameraSlot = cameraRender;
            if (cameraMain != null)
            {
                cameraMain.enabled = false;
            }
            if (cameraRender != null)
            {
                cameraRender.enabled = true;
            }
        }

        private void loadFromResources()
        {
            // Registration comes before instantiation, and cameraChange must follow Instantiate
            // because it reads m_slot.
            game.adapterSlotSet(this);
            //Load slot
            m_slot = Instantiate(slotPrefab);
            cameraChange();
            if (m_adapterHelper != null)
            {
                if (m_adapterHelper.window != null)
                {
                }
            }
        }

        protected sealed override void onTurnOffer(LGMGamePlace place)
        {
        }

        protected sealed override void onTurnMake(bool make, LGMGamePlace place)
        {
        }

    }
}
