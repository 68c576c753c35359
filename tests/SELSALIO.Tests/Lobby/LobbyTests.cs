// the lobby, rooms and tables, through the start's bootstrap, the real session and the scenes' own handlers,
// against the server stand-in; other users are plain protocol clients. The server lives through all tests, so a test
// looks at its own tables and at counts relative to what the server said before.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using SELSALIO.Game.Common;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;

public class LobbyTests
{
	// a guest logged on, in the lobby the session went to
	static LGApplication logon(Harness h)
	{
		Assert.True(h.runUntil(() => LGApplication.app() != null && LGApplication.app().session().isConfig()));
		LGApplication app = LGApplication.app();
		app.session().loginGuest();
		Assert.True(h.runUntil(() => top() is LGSLobby || top() is LGSLobbyWeb));
		return app;
	}

	static LGVSceneBase top()
	{
		return LGApplication.app().navigator().LastSceneInStack();
	}

	static string text(Component c, string field)
	{
		return c.transform.Find(field).GetComponent<Text>().text;
	}

	static XElement roomNode(string handle)
	{
		return new XElement("room", new XAttribute("id", 1), new XAttribute("handle", handle));
	}

	// users in a room now, as the server counts them for another client
	static int users(PlainClient c, string point)
	{
		string info = (string)c.command("/lobby/point_info", new XElement("point", new XAttribute("path", point))).Element("point").Attribute("info");
		return int.Parse(info.Split(':')[1].Split(',')[0]);
	}

	// a table the client makes in room 1 of the handle, with a Durak convention; the id
	static int create(PlainClient c, string handle, int places, int bet, string key = "")
	{
		int id = (int)c.command("/lobby/table_create", new XElement("table", new XAttribute("room", 1), new XAttribute("handle", handle))).Element("table").Attribute("id");
		c.command("/" + handle + "/1/" + id + "/apply_convention", new XElement("convention", new XAttribute("places", places), new XAttribute("bet", bet),
			new XAttribute("time_turn", 30), new XAttribute("time_game", 300), new XAttribute("key", key), new XAttribute("private", key.Length > 0 ? 1 : 0),
			new XAttribute("watch", 1), new XAttribute("teamplay", 0), new XAttribute("deck", 1)));
		return id;
	}

	// the durak lobby's tile of a room (the tiles in the order LGSLobbyDurak makes them)
	static LGVCategoryCell tile(string point)
	{
		string[] tiles = { "bank", "durak2_dozavala.1", "durak2_perevodnoy.1", "durak2_podkidnoy.1", "durak2_teams.1", "durak2_teams_p.1" };
		return top().GetComponentsInChildren<LGVCategoryCollectionCategoryCell>()[Array.IndexOf(tiles, point)];
	}

	// the room, from the lobby's tile, once shown (its grid has the room's filters)
	static LGSRoomQuick enter(Harness h, string point)
	{
		tile(point).onButtonPress();
		LGSRoomQuick room = Assert.IsType<LGSRoomQuick>(top());
		Assert.True(h.runUntil(() => room.GetComponentInChildren<LGVQuickCollection>().m_filters.Count > 0));
		return room;
	}

	// the ids of the tables the room lists, page by page
	static List<int> listed(LGSRoomQuick room)
	{
		LGVQuickCollection c = room.GetComponentInChildren<LGVQuickCollection>();
		return c.m_tablesBefore.Concat(c.m_tables).Concat(c.m_tablesAfter).Select(t => t.m_id).ToList();
	}

	// a table cell made when the room heard of the table (4 seats, bet 500): its own seats and bet; its creator sits
	// down, the first seat shows taken, the creator gets up, the seat shows free
	static void seats(Harness h, PlainClient creator, int id, Component cell)
	{
		LGVQuickUserPlace[] places = cell.GetComponentsInChildren<LGVQuickUserPlace>();
		Assert.Equal(4, places.Length);
		Assert.Equal("500", text(cell, "m_betLabel"));
		GameObject relation = places[0].GetComponentsInChildren<LGVRelation>(true).Single().gameObject,
			rating = places[0].GetComponentsInChildren<LGVRating>(true).Single().gameObject;
		string path = "/durak2_dozavala/1/" + id;
		creator.command(path + "/waiter_to_player", new XElement("place", new XAttribute("pid", 1)));
		Assert.True(h.runUntil(() => relation.activeSelf && rating.activeSelf));
		creator.command(path + "/player_to_watcher");
		Assert.True(h.runUntil(() => !relation.activeSelf && !rating.activeSelf));
	}

	[Fact]
	public void lobbyCountersFollowTheRooms()
	{
		using (Harness h = new Harness())
		using (PlainClient other = new PlainClient())
		{
			logon(h);
			LGVCategoryCell podkidnoy = tile("durak2_podkidnoy.1");
			int before = users(other, "durak2_podkidnoy.1");
			other.command("/lobby/room_enter", roomNode("durak2_podkidnoy"));
			Assert.True(h.runUntil(() => text(podkidnoy, "count") == (before + 1).ToString()));
			other.command("/lobby/room_leave", roomNode("durak2_podkidnoy"));
			Assert.True(h.runUntil(() => text(podkidnoy, "count") == before.ToString()));
		}
	}

	[Fact]
	public void webLobbySumsACategoryAndOpensIt()
	{
		using (Harness h = new Harness("web"))
		using (PlainClient other = new PlainClient())
		{
			logon(h);
			string[] durak = { "durak2_podkidnoy.1", "durak2_perevodnoy.1", "durak2_dozavala.1", "durak2_teams.1", "durak2_teams_p.1" };
			int teams = users(other, "durak2_teams.1") + 1;
			int all = durak.Sum(p => users(other, p)) + 1;
			other.command("/lobby/room_enter", roomNode("durak2_teams"));
			LGVCategoryCollectionCategoryCell category = null;
			Assert.True(h.runUntil(() => (category = top().GetComponentsInChildren<LGVCategoryCollectionCategoryCell>().FirstOrDefault(c => c.m_category.m_name == "durak")) != null
				&& text(category, "count") == all.ToString()));
			category.onButtonPress();
			Assert.IsType<LGSCategory>(top());
			LGVCategoryCollectionRoomCell[] rooms = top().GetComponentsInChildren<LGVCategoryCollectionRoomCell>();
			Assert.Equal(durak, rooms.Select(r => r.m_room.path(".")));
			Assert.Equal(teams.ToString(), text(rooms[3], "count"));
		}
	}

	[Fact]
	public void roomShowsItsTablesAsOthersCreateAndLeaveThem()
	{
		using (Harness h = new Harness())
		using (PlainClient first = new PlainClient())
		using (PlainClient second = new PlainClient())
		{
			logon(h);
			int old = create(first, "durak2_dozavala", 2, 2500);
			LGSRoomQuick room = enter(h, "durak2_dozavala.1");
			LGVQuickCollection cells = room.GetComponentInChildren<LGVQuickCollection>();
			Assert.True(h.runUntil(() => listed(room).Contains(old)));
			// to the old table's page: its leaving frees the slot that the table made next is shown in
			while (cells.m_tablesAfter.Count > 0 && !cells.m_tables.Any(t => t.m_id == old))
				room.onRightScrollButtonTouch();
			first.command("/lobby/table_leave", new XElement("table", new XAttribute("id", old), new XAttribute("room", 1), new XAttribute("handle", "durak2_dozavala")));
			Assert.True(h.runUntil(() => !listed(room).Contains(old)));
			int made = create(second, "durak2_dozavala", 4, 50000);
			// its cell, the one shown once the page turned away has faded
			LGVQuickTableCell[] shown = null;
			Assert.True(h.runUntil(() => cells.m_tables.Any(t => t.m_id == made)
				&& (shown = cells.GetComponentsInChildren<LGVQuickTableCell>().Where(c => c.state == LGVQuickTableCell.QuickTableCellState.Places).ToArray()).Length == 1));
			seats(h, second, made, shown[0]);
		}
	}

	// the web project: the lobby's category, its room tile, the web room enters the room and lists its tables, live
	[Fact]
	public void webRoomEntersTheRoomAndListsItsTables()
	{
		using (Harness h = new Harness("web"))
		using (PlainClient other = new PlainClient())
		{
			logon(h);
			int old = create(other, "durak2_dozavala", 2, 2500);
			int before = users(other, "durak2_dozavala.1");
			LGVCategoryCollectionCategoryCell category = null;
			Assert.True(h.runUntil(() => (category = top().GetComponentsInChildren<LGVCategoryCollectionCategoryCell>().FirstOrDefault(c => c.m_category.m_name == "durak")) != null));
			category.onButtonPress();
			top().GetComponentsInChildren<LGVCategoryCollectionRoomCell>().First(r => r.m_room.path(".") == "durak2_dozavala.1").onButtonPress();
			LGVTableCollection tables = Assert.IsType<LGSRoomWeb>(top()).GetComponentInChildren<LGVTableCollection>();
			Assert.True(h.runUntil(() => tables.m_tables.Any(t => t.m_id == old)));
			Assert.Equal(before + 1, users(other, "durak2_dozavala.1"));
			int made = create(other, "durak2_dozavala", 4, 50000);
			LGMTable table = null;
			Assert.True(h.runUntil(() => (table = tables.m_tables.FirstOrDefault(t => t.m_id == made)) != null));
			seats(h, other, made, tables.transform.GetChild(tables.m_presentedTables[table]).GetComponentInChildren<LGVTableTableCell>());
		}
	}

	// the web room: the app goes to the background and comes back; the room asks for its tables again, and its
	// wait screen goes once they come
	[Fact]
	public void webRoomIsFreeAgainAfterTheBackground()
	{
		using (Harness h = new Harness("web"))
		using (PlainClient other = new PlainClient())
		{
			LGApplication app = logon(h);
			int id = create(other, "durak2_dozavala", 2, 2500);
			LGVCategoryCollectionCategoryCell category = null;
			Assert.True(h.runUntil(() => (category = top().GetComponentsInChildren<LGVCategoryCollectionCategoryCell>().FirstOrDefault(c => c.m_category.m_name == "durak")) != null));
			category.onButtonPress();
			top().GetComponentsInChildren<LGVCategoryCollectionRoomCell>().First(r => r.m_room.path(".") == "durak2_dozavala.1").onButtonPress();
			LGSRoomWeb room = Assert.IsType<LGSRoomWeb>(top());
			LGVTableCollection tables = room.GetComponentInChildren<LGVTableCollection>();
			Assert.True(h.runUntil(() => tables.m_tables.Any(t => t.m_id == id) && !app.modalmanager().isModalWaitShow()));
			PlayerLoop.SendApplicationPause(true);
			h.wait(0.6);
			PlayerLoop.SendApplicationPause(false);
			Assert.True(h.runUntil(() => !app.session().isPause() && app.session().isOpen() && !app.modalmanager().isModalWaitShow()));
			Assert.Same(room, top());
		}
	}

	[Fact]
	public void roomPagesAndFiltersItsTables()
	{
		using (Harness h = new Harness())
		using (PlainClient other = new PlainClient())
		{
			logon(h);
			int two = create(other, "durak2_perevodnoy", 2, 2500);
			int four = create(other, "durak2_perevodnoy", 4, 10000);
			LGSRoomQuick room = enter(h, "durak2_perevodnoy.1");
			LGVQuickCollection cells = room.GetComponentInChildren<LGVQuickCollection>();
			Assert.True(h.runUntil(() => listed(room).Contains(two) && listed(room).Contains(four)));
			// one table a page here: the next page shows the table after the one shown
			int next = cells.m_tablesAfter[0].m_id;
			room.onRightScrollButtonTouch();
			Assert.Equal(next, Assert.Single(cells.m_tables).m_id);
			room.onLeftScrollButtonTouch();
			Assert.Empty(cells.m_tablesBefore);
			// the seats filter's first choice: tables of two seats
			room.onAnyPlacesTouch();
			Assert.Contains(two, listed(room));
			Assert.DoesNotContain(four, listed(room));
		}
	}

	[Fact]
	public void tableInfoShowsRulesAndWatchersLive()
	{
		using (Harness h = new Harness())
		using (PlainClient owner = new PlainClient())
		using (PlainClient watcher = new PlainClient())
		{
			logon(h);
			int id = create(owner, "durak2_teams_p", 4, 10000);
			LGSRoomQuick room = enter(h, "durak2_teams_p.1");
			LGVQuickCollection cells = room.GetComponentInChildren<LGVQuickCollection>();
			Assert.True(h.runUntil(() => listed(room).Contains(id)));
			cells.onCellTouch(cells.m_tables.First(t => t.m_id == id));
			room.onTableInfoTouch();
			LGSTableInfo info = Assert.IsType<LGSTableInfo>(top());
			Assert.True(h.runUntil(() => info.m_isInTableInfo));
			Dictionary<string, string> rows = info.GetComponentsInChildren<LGVTableInfoCell>().ToDictionary(c => text(c, "Caption"), c => text(c, "Value"));
			Assert.Equal("4", rows["durak.durak_full_info_places"]);
			Assert.Equal("36", rows["durak.durak_full_info_deck"]);
			Transform watchers = info.transform.Find("tableInfoPlace");
			Assert.Empty(watchers.GetComponentsInChildren<LGVUser>());
			watcher.command("/lobby/table_join", new XElement("table", new XAttribute("id", id), new XAttribute("room", 1), new XAttribute("handle", "durak2_teams_p"), new XAttribute("watch", "yes")));
			Assert.True(h.runUntil(() => watchers.GetComponentsInChildren<LGVUser>().Length == 1));
			// the owner changes the rules while the info is open: the info shows the new rules
			owner.command("/durak2_teams_p/1/" + id + "/apply_convention", new XElement("convention", new XAttribute("places", 2)));
			Assert.True(h.runUntil(() => info.GetComponentsInChildren<LGVTableInfoCell>().Any(c => text(c, "Caption") == "durak.durak_full_info_places" && text(c, "Value") == "2")));
		}
	}

	[Fact]
	public void privateTableWantsItsPassword()
	{
		using (Harness h = new Harness())
		using (PlainClient owner = new PlainClient())
		{
			LGApplication app = logon(h);
			int id = create(owner, "durak2_teams", 2, 2500, key: "secret");
			LGSRoomQuick room = enter(h, "durak2_teams.1");
			LGVQuickCollection cells = room.GetComponentInChildren<LGVQuickCollection>();
			Assert.True(h.runUntil(() => listed(room).Contains(id)));
			cells.onCellPlayPassTouch(cells.m_tables.First(t => t.m_id == id));
			LGSTablePassword password = Assert.IsType<LGSTablePassword>(top());
			InputField input = password.transform.Find("PasswordInputField").GetComponent<InputField>();
			input.text = "wrong";
			password.onEnterTouch();
			Assert.IsType<LGSGame>(top());
			Assert.True(h.runUntil(() => top() is LGSError));
			// back to the password: the right one lets the user in
			app.navigator().sceneBack();
			Assert.Same(password, top());
			input.text = "secret";
			password.onEnterTouch();
			Assert.True(h.runUntil(() => owner.pushed("/durak2_teams/1/" + id + "/table_update", e => e.Name == "waiter_add")));
			Assert.IsType<LGSGame>(top());
		}
	}

	[Fact]
	public void createTableOrWithLowBalanceTheBalanceScene()
	{
		using (Harness h = new Harness())
		using (PlainClient other = new PlainClient())
		{
			LGApplication app = logon(h);
			LGSRoomQuick room = enter(h, "durak2_dozavala.1");
			List<int> known = other.command("/lobby/room_enter", roomNode("durak2_dozavala")).Descendants("table").Select(t => (int)t.Attribute("id")).ToList();
			string update = "/durak2_dozavala/1/room_update";
			room.onCreateTouch();
			Assert.IsType<LGSGame>(top());
			// the convention view's create button: the room hears of the table with its rules
			LGVDurakConvention convention = null;
			Assert.True(h.runUntil(() => (convention = top().GetComponentInChildren<LGVDurakConvention>()) != null));
			// the turn time's picker: Normal, 100 s a turn and 300 a game
			convention.onTimeTurnTouch();
			app.modalmanager().getModal("LGVPickerString").GetComponent<LGVSinglePicker>().onPickerItemChanged(0);
			convention.onCreateTouch();
			Assert.True(h.runUntil(() => other.pushed(update, e => e.Name == "table_set" && !known.Contains((int)e.Element("table").Attribute("id"))
				&& ((string)e.Element("table").Attribute("desc2")).Contains(":turn_time=100:game_time=300:"))));
			// leaving the new table before any other came removes it
			app.navigator().sceneBack();
			Assert.True(h.runUntil(() => other.pushed(update, e => e.Name == "table_del" && !known.Contains((int)e.Element("table").Attribute("id")))));
			Assert.Same(room, top());
			string user = "<user id=\"" + app.session().id() + "\" balance=\"2499\"/>";
			using (HttpClient http = new HttpClient())
				http.PostAsync("http://" + Environment.GetEnvironmentVariable("SELSALIO_SERVER") + "/stand-in/balance", new StringContent(user, Encoding.UTF8, "text/xml")).Wait();
			Assert.True(h.runUntil(() => app.session().balance() == 2499));
			room.onCreateTouch();
			Assert.IsType<LGSBalance>(top());
		}
	}
}
