/*
 * Chat modal whose close handler asks the application's modal manager to hide the modal registered
 * under this type; Start and Update do nothing.
 */
using UnityEngine;
using SELSALIO.Modules;
using SELSALIO.Modules.Modal;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Prefab;
using NetSizeT = System.UInt32;


namespace SELSALIO.Game.Common.Modal {
	public class LGVGameChatModal : LGVModal {
	
		public void onCloseTouch() {
			LGApplication.app().modalmanager().modalHide(typeof(LGVGameChatModal), true);
		}

		private void Start() {
		}

		private void Update() {
		}
	}
}
