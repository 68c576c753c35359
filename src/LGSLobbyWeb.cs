/*
 * Builds the main-menu category scene from a navigator XML resource instead of fixed cells.
 * OnLGSceneCreate sizes the grid, configures the navigation bar, subscribes to the contact and
 * lobby-update events, and starts the asynchronous load. onNavigator turns the loaded nodes into
 * the static s_lobby category tree, then calls updateCells and gameList. gameList asks the server
 * for info on every room path, and onGameList passes the returned records to updateInfo. onWake
 * repeats that request when the scene wakes.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Models;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LGSLobbyWeb : LGSCategory
{
    public static LGMCategory s_lobby;

    private LGData m_navigatorData;

    protected override void OnLGSceneCreate()
    {
        // The grid is divided evenly by grid. For example, a 900×600 rect with grid (3, 2) gives
        // 300×300 cells.
        GridLayOutGroup.cellSize = new Vector2(gameObject.GetComponent<RectTransform>().rect.width / grid.x, gameObject.GetComponent<RectTransform>().rect.height / grid.y);

        m_category = new LGMCategory();

        sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideBackButton));
        sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideOption1Button));
        sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable("lobby.titleLobby", "Main menu")));

        m_menuElems = new Dictionary<string, LGVCategoryCell>();

        eventSign(LGApplication.app().contact().eventName(), onContactEvent);
        eventSign("/lobby/lobby_update", onGameListUpdate);

        m_navigatorData = new LGData();
        // Loading is asynchronous, and onNavigator runs once the XML has arrived.
        m_navigatorData.fromWebResource("xml/navigator.xml", onNavigator);
    }

    private void onNavigator(LGEvent e)
    {
        LGData data = e.m_data as LGData;
        // Nodes are handled in document order. The "house" node must come before any other node,
        // because the later branches attach to s_lobby, and a parent subcategory must come before
        // its children.
        for (int i = 0; i < data.nodeCount(); i++)
        {
            LGData item = data.node(i);

            // A two-segment virt, such as "a.b", attaches to s_lobby directly. A longer one, such
            // as "a.b.c", attaches under s_lobby.m_subcategories["b"] with m_path "c".
            string[] virt = item.attrStr("virt").Split('.');
            string absl = item.attrStr("absl");
            string type = item.attrStr("type");
            string icon = item.attrStr("icon");

            if (type == "house")
            {
                s_lobby = new LGMCategory(absl);
                m_category = s_lobby;
            }
            else if (type == "point")
            {
                LGMCategory cat = new LGMCategory(absl);
                cat.m_icon = icon;
                cat.m_path = virt[virt.Length - 1];

                if (virt.Length == 2)
                {
                    s_lobby.subcategoryAdd(cat);
                }
                else
                {
                    s_lobby.m_subcategories[virt[1]].subcategoryAdd(cat);
                }
            }
            else if (type == "room")
            {
                LGMRoom room = new LGMRoom(absl);
                room.m_icon = icon;

                if (virt.Length == 2)
                {
                    s_lobby.roomAdd(room);
                }
                else
                {
                    s_lobby.m_subcategories[virt[1]].roomAdd(room);
                }
            }
            else if (type == "table" || type == "quick")
            {
                continue;
            }
            else
            {
                LGMCategory cat = new LGMCategory(absl);
                cat.m_icon = icon;
                cat.m_path = virt[virt.Length - 1];

                if (virt.Length == 2)
                {
                    s_lobby.subcategoryAdd(cat);
                }
                else
                {
                    s_lobby.m_subcategories[virt[1]].subcategoryAdd(cat);
                }
            }
        }

        updateCells();
        gameList();
    }
    protected virtual void gameList()
    {
        string point = string.Empty;
        foreach (LGMRoom room in m_category.allRooms())
        {
            point += room.path(".") + ";";
        }

        // Strips the trailing separator. For example, rooms "x.y" and "x.z" give "x.y;x.z;", which
        // becomes "x.y;x.z". With no rooms, an empty path is sent.
        if (point.Length > 0)
            point = point.Substring(0, point.Length - 1);

        LGData msg = LGData.lgData("data");
        msg.nodeAdd("point");
        msg.attrAdd("point.path", point);

        LGApplication.app().session().sendServer("/lobby/point_info", msg, this, onGameList);
    }

    public void onGameList(object o)
    {
        LGEvent evt = (LGEvent)o;
        LGSessionRequest request = (LGSessionRequest)evt.m_data;

        // An error response returns here, before modalWaitHide(false) below runs.
        if (request.isError())
            return;

        string info = request.msg().attrStr("point.info");
        string[] records = info.Split(';');

        LGApplication.app().modalmanager().modalWaitHide(false);

        Debug.Log(info);

        updateInfo(records);
    }

    protected override void onWake()
    {
        // onGameList calls modalWaitHide(false) once the refreshed list arrives without error.
        LGApplication.app().modalmanager().modalWaitHide(true);
        gameList();
    }
}
