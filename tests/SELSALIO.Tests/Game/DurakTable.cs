// Test helper: a Durak table of two seats for the game tests. The other player is a plain protocol client that makes
// the table and sits at it as a client's adapter would; the application's user (a guest) comes to it through the scene
// that hosts a game (LGSGame), whose window joins the table and creates the game (LGAdapterStandard, LGADurak, LGVDurak).
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using SELSALIO.Game.Common.Gof;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Durak;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;

public sealed class DurakTable : IDisposable
{
	public const string Handle = "durak2_podkidnoy";

	readonly Harness m_h;
	public readonly int id;
	public readonly PlainClient other = new PlainClient();
	/// <summary>The table's path, before its verbs ("/durak2_podkidnoy/1/7").</summary>
	public readonly string path;
	public LGVDurak view;

	/// <summary>The user logged on; the other's table: two seats, a bet of 2500, a deck of 36 (1) or 24 cards (2).</summary>
	public DurakTable(Harness h, int deck = 1)
	{
		m_h = h;
		Assert.True(h.runUntil(() => LGApplication.app() != null && LGApplication.app().session().isConfig()));
		LGApplication.app().session().loginGuest();
		Assert.True(h.runUntil(() => top() is LGSLobby));
		id = (int)other.command("/lobby/table_create", new XElement("table", new XAttribute("room", 1), new XAttribute("handle", Handle))).Element("table").Attribute("id");
		path = "/" + Handle + "/1/" + id;
		other.command(path + "/apply_convention", new XElement("convention", new XAttribute("name", ""), new XAttribute("places", 2),
			new XAttribute("bet", 2500), new XAttribute("chip_price", 2500), new XAttribute("chip_count", 1), new XAttribute("fee", 0),
			new XAttribute("time_turn", 30), new XAttribute("time_game", 600), new XAttribute("key", ""), new XAttribute("private", 0),
			new XAttribute("watch", 1), new XAttribute("teamplay", 0), new XAttribute("addnearonly", 1), new XAttribute("priority", 1),
			new XAttribute("quick", 1), new XAttribute("gametype", 1), new XAttribute("rules", 1), new XAttribute("deck", deck)));
	}

	public static LGVSceneBase top()
	{
		return LGApplication.app().navigator().LastSceneInStack();
	}

	public LGMDurak model()
	{
		return (LGMDurak)view.m_model;
	}

	public LGADurak adapter()
	{
		return (LGADurak)view.m_adapterHelper;
	}

	/// <summary>The user goes to the table to play or to watch (as the room's table buttons do); the window's game
	/// comes, with the user in a seat or watching.</summary>
	public void join(bool watch)
	{
		LGMTable table = new LGMTable(Handle, 1, id);
		table.m_wantToWatch = watch;
		LGApplication.app().navigator().gotoScene("LGSGame", table);
		came(watch);
	}

	/// <summary>The game scene shows the game it joined, with the user watching or in a seat.</summary>
	public void came(bool watch)
	{
		Assert.True(m_h.runUntil(() => (view = top().GetComponentInChildren<LGVDurak>()) != null && view.m_model != null
			&& (watch ? adapter().m_joinType == LGMGofTable.Watcher : view.m_model.placeMy() != null)));
	}

	/// <summary>The other sits down, wanting a game or not yet.</summary>
	public void sit(bool ready = true)
	{
		other.command(path + "/client_ready");
		other.command(path + "/context");
		other.command(path + "/waiter_to_player", new XElement("place", new XAttribute("pid", -1)));
		if (ready)
			other.command(path + "/game_ready");
	}

	/// <summary>Both accept the game offered, the other at once and the user with the yes of the dialog; the game
	/// begins and the cards are dealt.</summary>
	public void begin()
	{
		LGVGameVoteBegin vote = null;
		Assert.True(m_h.runUntil(() => (vote = m_h.root.GetComponentInChildren<LGVGameVoteBegin>()) != null));
		other.command(path + "/game_accept");
		vote.onButtonOkTouch();
		Assert.True(m_h.runUntil(() => adapter().m_state == 2));
	}

	/// <summary>The verb of a push to the table, null for a push to another path.</summary>
	public string verb(XElement push)
	{
		string p = (string)push.Attribute("path");
		return p.StartsWith(path + "/") ? p.Substring(path.Length + 1) : null;
	}

	public void Dispose()
	{
		other.Dispose();
	}
}
