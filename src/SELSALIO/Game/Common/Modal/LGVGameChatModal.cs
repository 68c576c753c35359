using UnityEngine;
using SELSALIO.Modules;
using SELSALIO.Modules.Modal;
using SELSALIO.Modules.Network.Transport;
using SELSALIO.Common.Async;
using SELSALIO.Game.Common.Account;
using SELSALIO.Common;
using SELSALIO.Common.DataModels.Account;
using SELSALIO.Modules.Storage.File;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Prefab;
using NetSizeT = System.UInt32;


namespace SELSALIO.Game.Common.Modal {
	/// <summary>
	/// Chat dialog; closing it hides it through the modal manager by type.
	/// </summary>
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
