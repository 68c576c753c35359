/*
 * Reuses the lobby navigation bar unchanged and adds only a constructor.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;

public class LGVNavBarGame : LGVNavBarLobby
{
	public LGVNavBarGame() : base()
	{
	}
}
