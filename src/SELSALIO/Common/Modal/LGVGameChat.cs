/*
 * Chat modal whose close touch and hardware back button both hide it by its GameObject name.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Modules;
using SELSALIO.Modules.Modal;

namespace SELSALIO.Common.Modal
{
    public class LGVGameChat : LGVModal
    {
        public LGVGameChat()
        {
        }

        public override void onStart()
        {
            base.onStart();
        }

        /// <summary>
        /// The base handler is not called, so only onCloseTouch runs on a back press.
        /// </summary>
        public override void onHardBackButtonPress()
        {
			onCloseTouch();
        }



        public void onCloseTouch()
        {
            LGApplication.app().modalmanager().modalHide(this.gameObject.name);
        }

        public override void onUpdate()
        {
            base.onUpdate();
        }

    }


}
