/*
 * Drives one game inside an LGSGame scene. onAwake builds the optional toolbars and navbars, and
 * OnSceneCreate wires them and the scene to the scene's MessageRouter in both directions.
 * OnSceneShowBegin resolves the table from scene content and obtains an adapter by handle. It then
 * reshows the game, starts it locally, or creates or joins a server table whose reply handler
 * starts it. OnSceneHideBegin tears the game down and leaves the table or lobby unless this scene
 * is still the navigator's last scene.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Modules.Prefab;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game;
using SELSALIO.Game.Common;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Modules.Session;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Modules.Navigator;

public class LGVGameWindow : LGVObject, ILGVGameWindow
{
    /// <summary>
    /// Set once the table or lobby has been left or a drop has arrived; while it is set,
    /// sendTableLeave and sendLobbyReturn do nothing. OnSceneCreate and OnSceneShowBegin clear it.
    /// </summary>
    private bool m_isLeave;
    /// <summary>
    /// Created on the first show from the table handle and kept for later shows. While it is null,
    /// hard back does nothing and prevwindow goes back through the navigator.
    /// </summary>
    private ILGAdapter m_adapter;
	/// <summary>
	/// Static, so every window instance shares it. OnSceneShowBegin sets it, the request builders
	/// and goToTableInfo read it, and onTableCreater writes the server-assigned id into it.
	/// </summary>
	public static LGMTable table;

	// panel objects
    [SerializeField] protected GameObject     m_backload;
    [SerializeField] protected Image          m_frontload;

    // convention stuffs
    [SerializeField] protected GameObject ConventionView;
	[SerializeField] protected GameObject GameView;
    [SerializeField] protected RectTransform ConventionPlace;
    [SerializeField] protected RectTransform GamePlace;
    [SerializeField] protected RectTransform toolbarPlaceConvention;
    [SerializeField] protected RectTransform toolbarPlaceBackLoad;
    /// <summary>
    /// Filled by onAwake only when both the place and the prefab type are assigned.
    /// </summary>
    [HideInInspector] public LGVToolBarBase  toolBarConvention;
    [HideInInspector] public LGVToolBarBase  toolBarBackLoad;
    [SerializeField] protected LGVObject         toolbarType;
    [SerializeField] protected RectTransform     navbarPlaceConvention;
    [SerializeField] protected RectTransform     navbarPlaceBackLoad;
    [HideInInspector] public LGVNavBarBase   navBarConvention;
    [HideInInspector] public LGVNavBarBase   navBarBackLoad;
    public LGVObject         navbarType;
    public RectTransform     navbarPlaceGame;
    [HideInInspector][SerializeField] protected LGVNavBarBase navBarGame;
    [SerializeField] protected LGVObject         navbarTypeGame;

    [SerializeField] protected LGVObject GameConventionPrefab;
    [SerializeField] protected LGVObject GameViewPrefab;

    protected ILGVGame m_gameView;
    protected GameObject m_gameViewGO;

    /// <summary>
    /// Assigned by LGSGame before OnSceneCreate; every navigation call here goes through it.
    /// </summary>
    [HideInInspector]
    public LGSGame scene;
    
    /// <summary>
    /// toolbarType and navbarType are each instantiated twice, giving separate bars for the
    /// backload and convention areas. SetParent with false keeps each prefab's local layout under
    /// its place.
    /// </summary>
    protected override void onAwake()
    {
        base.onAwake();
        
        if (toolbarPlaceBackLoad != null && toolbarType != null)
        {
            GameObject prefab = toolbarType.instantiate();
            prefab.transform.SetParent(toolbarPlaceBackLoad, false);
            toolBarBackLoad   = prefab.GetComponent<LGVToolBarBase>();
        }
        
        if (toolbarPlaceConvention != null && toolbarType != null)
        {
            GameObject prefab = toolbarType.instantiate();
            prefab.transform.SetParent(toolbarPlaceConvention, false);
            toolBarConvention = prefab.GetComponent<LGVToolBarBase>();
        }

        if (navbarPlaceGame != null && navbarTypeGame != null)
        {
            GameObject prefab = navbarTypeGame.instantiate();
            prefab.transform.SetParent(navbarPlaceGame, false);
            navBarGame = prefab.GetComponent<LGVNavBarBase>();
        }

        if (navbarPlaceBackLoad != null && navbarType != null)
        {
            GameObject prefab = navbarType.instantiate();
            prefab.transform.SetParent(navbarPlaceBackLoad, false);
            navBarBackLoad = prefab.GetComponent<LGVNavBarBase>();
        }

        if (navbarPlaceConvention != null && navbarType != null)
        {
            GameObject prefab = navbarType.instantiate();
            prefab.transform.SetParent(navbarPlaceConvention, false);
            navBarConvention = prefab.GetComponent<LGVNavBarBase>();
        }
    }

    /// <summary>
    /// Instantiates the game view under GamePlace and caches both the object and its ILGVGame
    /// component. openGameMenu depends on this having run, and destroyGameView undoes it.
    /// </summary>
    public ILGVGame LoadGameView()
    {
        m_gameViewGO = GameViewPrefab.instantiate();
        m_gameViewGO.transform.SetParent(GamePlace, false);
        m_gameView = m_gameViewGO.GetComponent<ILGVGame>();
        return m_gameView;
    }
    
    public void destroyGameView()
    {
        // Unity defers Destroy until after the current update loop, while the cached references
        // are cleared at once.
        Destroy(m_gameViewGO);
        m_gameView = null;
        m_gameViewGO = null;
    }

    public ILGVGameConvention LoadGameConvention()
    {
        // The convention view is activated even when loading fails; in that case the error is
        // logged and null is returned, so callers must check the result.
        SetActiveConvention(true);
        if ((ConventionPlace != null) && (GameConventionPrefab != null))
        {
            GameObject go = GameConventionPrefab.instantiate();
            go.transform.SetParent(ConventionPlace, false);

            return (go.GetComponent<ILGVGameConvention>());
        }
        Debug.LogError ("Convention not Loaded");
        
        return null;
    }

    public void goBack()
    {
        prevwindow();
    }

    public void goToBank()
    {
        scene.m_navigator.gotoScene ("LGSBank");
    }

    public void goToInfo()
    {
        scene.m_navigator.gotoScene ("LGSHelp");
    }

    public void goToProfile()
    {
        scene.m_navigator.gotoScene ("LGSProfile");
    }
    
	public void goToTableInfo()
	{
        Debug.LogWarning ("table " + table.ToString ());
		scene.m_navigator.gotoScene ("LGSTableInfo", table);
	}
	
    public void onHardBackButtonPress()
    {
        if (m_adapter != null)
        {
            m_adapter.hardButtonPress();
        }
    }

    /// <summary>
    /// The navbar back button ends up here through LGSGame. With an adapter it behaves like the
    /// hardware back; otherwise it leaves the scene.
    /// </summary>
    public void prevwindow()
    {
        if (m_adapter != null)
        {
            m_adapter.hardButtonPress();
        }
        else
        {
            scene.m_navigator.sceneBack();
        }
    }

    public void SetActiveBackload(bool active)
    {
       m_backload.SetActive (active);
    }

    public void SetActiveConvention(bool active)
    {
        ConventionView.SetActive (active);
    }

    public void SetActiveFrontImage(bool active)
    {
    }

    public void SetActiveGame(bool active)
    {
        GameView.SetActive (active);
    }

    public void SetActiveNavbarLobby(bool active)
    {
    }

    public void SetActiveToolbarLobby(bool active)
    {
    }

    public void SetFrontImage(Texture2D image)
    {
	}

	/// <summary>
	/// The caption is sent as a navigation message from the owning scene.
	/// </summary>
	public void setNavBarCaption(string caption)
	{
		scene.sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, caption));
	}

    public void openGameMenu()
    {
        m_gameView.openGameMenu();
    }

    /// <summary>
    /// Handles the server's table_drop event. Marking the window as left stops OnSceneHideBegin
    /// from sending table_leave or lobby_return. The adapter is destroyed here with false, whereas
    /// hiding passes true.
    /// </summary>
    private void onDrop(LGEvent e)
    {
        m_isLeave = true;
        
        if (m_adapter != null)
        {
            m_adapter.destroy (false);
        }
    }

    /// <summary>
    /// Used on hide when the table has no server id; it asks the lobby for every currency and room
    /// type without waiting for a reply.
    /// </summary>
    private void sendLobbyReturn()
    {
        if (m_isLeave)
        {
            return;
        }
        
        LGData data = new LGData("data");
        data.nodeAdd("room");
        data.attrAdd("room.currency", "all");
        data.attrAdd("room.type", "all");
        
        LGApplication.app().session().sendServer("/lobby/lobby_return", data, null, null);
        
        m_isLeave = true;
    }

    public void sendTableCreate()
    {
        LGData data = new LGData("data");
        data.nodeAdd("table");
        data.attrAddInt("table.room", table.m_room);
        data.attrAdd("table.handle", table.m_handle);
        
        // The game version is looked up by handle and sent with the request, and the reply goes to
        // onTableCreater.
        string version = ObriVio.versionForGameWithName (table.m_handle);
        data.attrAdd("table.version", version);

        LGApplication.app().session().sendServer("/lobby/table_create", data, this, onTableCreater);
    }

    public void onTableCreater(object o)
    {
        LGEvent e = (LGEvent)o;
        LGSessionRequest r = e.m_data as LGSessionRequest;

        // A transport error, an error message or a first node named error each end the handler
        // silently, leaving the game uncreated.
        if (r.isError() || r.msg().isError() || r.msg().node (0).isName("error"))
        {
            return;
        }
        
        LGData table_data = r.msg().node("table");
        // The server id is stored on the shared table, so a later hide sends table_leave with that
        // id instead of lobby_return.
        table.m_id = table_data.attrInt("id");

        m_adapter.createGame (table, this);
    }

    public void sendTableJoin()
    {
        LGData data = new LGData("data");
        data.nodeAdd("table");
        data.attrAddInt("table.id", table.m_id);
        data.attrAddInt("table.room", table.m_room);
        data.attrAdd("table.handle", table.m_handle);
        
        // Watching is sent as yes or no from m_wantToWatch, and the key is added only for a
        // non-empty password.
        if (!table.m_wantToWatch)
        {
            data.attrAdd("table.watch", "no");
        }
        else
        {
            data.attrAdd("table.watch", "yes");
        }
        
        if (table.m_password.Length > 0)
        {
            data.attrAdd("table.key", table.m_password);
        }
        
        string version = ObriVio.versionForGameWithName (table.m_handle);
        data.attrAdd("table.version", version);

        LGApplication.app().session().sendServer("/lobby/table_join", data, this, onTableJoin);
    }
    
    public void onTableJoin(object o)
    {
        LGEvent e = (LGEvent)o;
        LGSessionRequest r = e.m_data as LGSessionRequest;
        
        if (r.isError() || r.msg().isError() || r.msg().node (0).isName("error"))
        {
            Debug.LogWarning ("<color=#00ffff>onTableJoin 2</color>");
            // On failure the navigator pops back to LGSTablePassword or LGSRoom and pushes
            // LGSError. The already localized message becomes its content, which LGSError then
            // uses as both key and default.
            string[] nego = {"LGSTablePassword", "LGSRoom"};
            scene.m_navigator.scenePopToAndPush(nego, "LGSError", localizable ("errors.error20002", "Error"));
            return;
        }

        m_adapter.createGame (table, this);
    }

    public void sendTableLeave()
    {
        if (m_isLeave)
        {
            return;
        }
        
        LGData data = new LGData("data");
        data.nodeAdd("table");
        data.attrAddInt("table.id", table.m_id);
        data.attrAddInt("table.room", table.m_room);
        data.attrAdd("table.handle", table.m_handle);
        // table.return is set to 1 and no reply is awaited. The flag is set right after, so the
        // request goes out once per show.
        data.attrAdd("table.return", "1");
        
        LGApplication.app().session().sendServer("/lobby/table_leave", data, null, null);
        
        m_isLeave = true;
    }

    /// <summary>
    /// Each bar publishes into the router and listens to it, and the scene is wired the same way,
    /// so a message from one bar reaches the others and the scene. Each call adds another set of
    /// handlers.
    /// </summary>
    public void OnSceneCreate()
    {
        logMsg("<color=green>Create " + this.GetType().ToString() + "</color>");

        m_isLeave = false;

        if (toolBarConvention != null)
        {
            toolBarConvention.sendToNavigationMessage += scene.MessageRouter.onNavigationMessage;
            scene.MessageRouter.sendToNavigationMessage += toolBarConvention.onNavigationMessage;
        }
        if (toolBarBackLoad != null)
        {
            toolBarBackLoad.sendToNavigationMessage += scene.MessageRouter.onNavigationMessage;
            scene.MessageRouter.sendToNavigationMessage += toolBarBackLoad.onNavigationMessage;
        }
        
        if (navBarGame != null)
        {
            navBarGame.sendToNavigationMessage += scene.MessageRouter.onNavigationMessage;
            scene.MessageRouter.sendToNavigationMessage += navBarGame.onNavigationMessage;
        }
        if (navBarBackLoad != null)
        {
            navBarBackLoad.sendToNavigationMessage += scene.MessageRouter.onNavigationMessage;
            scene.MessageRouter.sendToNavigationMessage += navBarBackLoad.onNavigationMessage;
        }
        if (navBarConvention != null)
        {
            navBarConvention.sendToNavigationMessage += scene.MessageRouter.onNavigationMessage;
            scene.MessageRouter.sendToNavigationMessage += navBarConvention.onNavigationMessage;
        }

        scene.sendToNavigationMessage += scene.MessageRouter.onNavigationMessage;
        scene.MessageRouter.sendToNavigationMessage += scene.onNavigationMessage;
    }

    public void OnSceneShowBegin()
    {
        logMsg("<color=green>Enter " + this.GetType().ToString() + "</color>");

        object tableData = scene.content;

        bool doAutostart = false;

        // String content means autostart: a table is built from the string and the game is created
        // locally with no server request. Table content with m_id 0 creates a server table, and
        // any other id joins it.
        if (tableData.GetType() == typeof(string))
        {
            doAutostart = true;
            tableData = new LGMTable(tableData as string);
        }

        table  = tableData as LGMTable;

        if (m_adapter == null)
        {
            m_adapter = LGAdapterCreator.adapter (table.m_handle);
        }
        
        // Re-signed on every show, because OnSceneHideBegin removes all subscriptions.
        eventSign("/lobby/table_drop", onDrop);
        
        m_isLeave = false;

        // A created game is only reshown, and the return skips the navbar messages at the end.
        if (m_adapter.isCreated())
        {
            m_adapter.showGame();
            return;
        }
        else
        {
            if (doAutostart)
            {
                m_adapter.createGame (table, this);
            }
            else
            if (table.m_id == 0)
            {
                sendTableCreate();
            }
            else
            {
                sendTableJoin();
            }
        }

        scene.sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideOption1Button));
        scene.sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideProfileButton));
    }

    public void OnSceneHideBegin()
    {
        logMsg("<color=green>Leave " + this.GetType().ToString() + "</color>");

        eventUnsignAll();
        
        // While this scene is still the navigator's last scene, the game is only hidden. Otherwise
        // the adapter is destroyed and the server is asked to leave the table, or to return to the
        // lobby when the table has no id.
        if (scene.m_navigator.LastSceneInStack () != scene)
        {
            if (m_adapter != null)
            {
                m_adapter.destroy (true);
            }
            
           // Offline games return before any server message, which also skips closing the chat
           // modal below.
           if (ObriVio.isOfflineGame (table.m_handle))
			{
				return;
			}
            
            if (table.m_id > 0)
            {
                sendTableLeave();
            }
            else
            {
                sendLobbyReturn();
            }
        }
        else
        {
			if (m_adapter != null)
			{
				m_adapter.hideGame ();
			}
        }

        LGApplication.app ().modalmanager().modalHide (typeof(LGVGameChatModal), true);
    }

    public void OnSceneDestroy()
    {
        logMsg("<color=green>Destroy " + this.GetType().ToString() + "</color>");
        LGApplication.app().modalmanager().modalWaitHide (true);
    }

    public void onSleepTry()
    {
        logMsg("<color=green>Leave " + this.GetType().ToString() + "</color>");

        // When an LGVGame is found, its adapter helper's startReplace runs before the game sleeps.
        // m_adapter is used unchecked, so a show must have happened first.
        if (find<LGVGame>() != null)
        {
            find<LGVGame>().m_adapterHelper.startReplace ();
        }
        m_adapter.sleepGame();
    }

    public void onWakeTry()
    {
        // onWake below hides this wait modal only when waking fails.
        LGApplication.app().modalmanager().modalWaitShow ("wait.SessionOpen");
    }

    public void onWake()
    {
        logMsg("<color=green>Leave " + this.GetType().ToString() + "</color>");
        // If the game cannot wake, the scene goes back and the wait modal is hidden.
        if (!m_adapter.wakeGame())
        {
            LGApplication.app ().navigator ().sceneBack ();
            LGApplication.app ().modalmanager().modalWaitHide (true);
        }
    }
}
