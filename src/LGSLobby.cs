/*
 * Runs the main menu: it maps point paths to category cells, asks the server for info on all of
 * them, and writes the returned counts onto the cells. Subclasses fill MenuElems in
 * OnLGSceneCreateInternal. Counts arrive both as a direct reply to point_info and as pushed
 * lobby_update events, and updateInfo parses both. A wake repeats the request.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Session;
using SELSALIO.Common;
using SELSALIO.Modules.Prefab;

public class LGSLobby : LGVSceneBase
{
	/// <summary>
	/// Keys are the point paths sent to the server and matched against its replies.
	/// </summary>
	protected Dictionary<string, LGVCategoryCell> MenuElems;

    /// <summary>
    /// Each entry is "path:values". The text before the first colon is the key, and the first
    /// comma-separated value becomes the counter, so "slots.1:12,40" sets cell "slots.1" to "12".
    /// Entries whose key has no cell are skipped.
    /// </summary>
    protected virtual void updateInfo(string[] rooms)
	{
        foreach (string room in rooms)
        {
            string key = room.Substring(0, room.IndexOf (':'));
            if (MenuElems.ContainsKey (key))
            {
                MenuElems[key].setCounter(room.Substring(room.IndexOf (':') + 1).Split (',')[0]);
            }
        }
	}

	public void onGameList(object o)
	{
		LGEvent e = (LGEvent)o;
		LGSessionRequest r = e.m_data as LGSessionRequest;
		
		if (r.isError())
		{
			return;
		}

		// Direct replies carry the list in msg() as point.info, whereas pushed updates read
		// handle_set.point.info from cmd().
		string i_rooms = r.msg().attrStr ("point.info");
		string[] rooms = i_rooms.Split (';');

        LGApplication.app().modalmanager().modalWaitHide (false);
		
        updateInfo (rooms);
	}

	/// <summary>
	/// Keys are joined with ';' and the trailing separator is cut off, so keys a and b give "a;b".
	/// </summary>
	protected virtual void gameList()
	{
		string rooms = string.Empty;
		foreach (string path in MenuElems.Keys)
		{
			rooms += path + ";";
		}
		rooms = rooms.Substring (0, rooms.Length - 1);

		LGData data = LGData.lgData("data");
		data.nodeAdd("point");
		data.attrAdd("point.path", rooms);
		
		LGApplication.app().session().sendServer("/lobby/point_info", data, this, onGameList);
	}

	public void onGameListUpdate(LGEvent e)
	{
		LGSessionRequest r = e.m_data as LGSessionRequest;
		
		if (r.isError())
		{
			return;
		}

		string i_rooms = r.cmd().attrStr ("handle_set.point.info");

		// A pushed update without the attribute leaves both the counters and the wait modal
		// unchanged.
		if (i_rooms != null)
		{
			string[] rooms = i_rooms.Split (';');
            LGApplication.app().modalmanager().modalWaitHide (false);

			updateInfo (rooms);
		}
	}

    public void onContactEvent(LGEvent e)
	{
		if (MenuElems.ContainsKey ("contact.1"))
		{
			// The counter comes from the size of the contact list, not from the event data.
			MenuElems ["contact.1"].setCounter(LGApplication.app ().contact().m_usersContact.Count.ToString());
		}
	}

	/// <summary>
	/// Runs after MenuElems is created and before the event subscriptions and the first request.
	/// </summary>
	protected virtual void OnLGSceneCreateInternal()
	{

	}

    /// <summary>
    /// Hardware back opens the LGVModalExit modal instead of leaving the lobby.
    /// </summary>
    public override void onHardBackButtonPress()
    {
        LGApplication.app().modalmanager().modalShow ("LGVModalExit", true);
    }

	protected override void OnLGSceneCreate()
	{
        base.OnLGSceneCreate();
        sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideBackButton));
        sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideOption1Button));
        sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable ("lobby.titleLobby", "Main menu")));

        MenuElems = new Dictionary<string, LGVCategoryCell>();

        OnLGSceneCreateInternal ();
		
        eventSign(LGApplication.app ().contact().eventName(), onContactEvent);

        eventSign("/lobby/lobby_update", onGameListUpdate);
        gameList();
	}
	
	protected override void onWakeTry()
	{
		LGApplication.app().modalmanager().modalWaitShow ("wait.SessionOpen");
	}
	
	protected override void onWake()
	{
		LGApplication.app().modalmanager().modalWaitHide (true);
        gameList();
    }
}
