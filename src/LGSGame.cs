/*
 * Hosts a game window inside a navigator scene. On creation it turns the scene content into an
 * LGMTable, looks up the table handle in LGVGameStorage, and instantiates that game's window as a
 * child. The window then receives the lifecycle and button callbacks this scene gets, and each
 * forward is skipped while no window exists.
 */
using UnityEngine;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules;
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Game.Common;

public class LGSGame : LGVSceneBase
{
    public LGVGameMessageRouter MessageRouter;
    protected ILGVGameWindow gameWindow;

    protected override void OnLGSceneAwake()
    {
        base.onAwake();
    }

    protected override void onNavbarBackButtonPress()
    {
        if (gameWindow != null)
        {
            gameWindow.prevwindow();
        }
    }

    protected override void onNavbarInfoButtonPress()
    {
        if (gameWindow != null)
        {
            gameWindow.openGameMenu();
        }
    }

    public override void onHardBackButtonPress()
    {
        if (gameWindow != null)
        {
            gameWindow.onHardBackButtonPress();
        }
    }

	protected override void OnLGSceneCreate()
	{
        base.OnLGSceneCreate();

        object tableData = content;

        // String content is converted with the LGMTable string constructor. LGVGameWindow makes
        // the same conversion when shown and treats it as an autostart.
        if (tableData.GetType() == typeof(string))
        {
            tableData = new LGMTable(tableData as string);
        }

        LGMTable table = tableData as LGMTable;

        if (SELSALIO.Modules.Prefab.LGVGameStorage.current.m_games.ContainsKey(table.m_handle))
        {
            GameObject window = SELSALIO.Modules.Prefab.LGVGameStorage.current.m_games[table.m_handle].GameWindow.instantiate();
            window.transform.SetParent(this.transform, false);
            // scene must be set before OnSceneCreate, because that call wires the window's bars to
            // this scene's MessageRouter.
            gameWindow = window.GetComponent<ILGVGameWindow>();
            (gameWindow as LGVGameWindow).scene   = this;
            gameWindow.OnSceneCreate();
        }
        else
        {
			// For an unregistered handle, the server is asked to return to the lobby for any
			// currency and room type, with no reply handler, and the navigator pops back to
			// LGSLobby.
			LGData data = new LGData("data");
			data.nodeAdd("room");
			data.attrAdd("room.currency", "all");
			data.attrAdd("room.type", "all");
			
			LGApplication.app().session().sendServer("/lobby/lobby_return", data, null, null);

            string[] next = {"LGSLobby"};
            m_navigator.scenePopTo(next);
        }
	}
	
	protected override void OnLGSceneShowBegin()
	{
        if (gameWindow != null)
        {
            gameWindow.OnSceneShowBegin();
        }
	}

	protected override void OnLGSceneHideBegin()
	{
        if (gameWindow != null)
        {
            gameWindow.OnSceneHideBegin();
        }
    }
	
	protected override void OnLGSceneDestroy()
	{
        if (gameWindow != null)
        {
            gameWindow.OnSceneDestroy();
        }
    }

	protected override void onSleepTry()
	{
        if (gameWindow != null)
        {
            gameWindow.onSleepTry();
        }
	}
	
	protected override void onWakeTry()
	{
        if (gameWindow != null)
        {
            gameWindow.onWakeTry();
        }
	}
	
	protected override void onWake()
	{
        if (gameWindow != null)
        {
            gameWindow.onWake();
        }
	}
}
