// Test helper: the other player of a two-seat game at the program's table, a plain protocol client (PlainClient): it
// joins the table, sits down, wants a game and accepts it, says yes to every vote it is asked, and tells when the game
// has ended. Its moves are the test's (command).
using System.Linq;
using System.Xml.Linq;
using Xunit;
using SELSALIO.Models;

public sealed class OtherPlayer : System.IDisposable
{
	public readonly PlainClient client = new PlainClient();
	public readonly string table;
	public readonly int seat;
	bool m_ended;

	public OtherPlayer(Harness h, LGMTable t, string handle)
	{
		table = t.m_path;
		client.command("/lobby/table_join", new XElement("table", new XAttribute("id", t.m_id), new XAttribute("handle", handle)));
		client.command(table + "/client_ready");
		client.command(table + "/context");
		seat = (int)client.command(table + "/waiter_to_player", new XElement("place", new XAttribute("pid", -1))).Element("user").Attribute("places");
		client.command(table + "/game_ready");
		Assert.True(h.runUntil(() => client.take().Any(p => (string)p.Attribute("path") == table + "/game_offer")));
		client.command(table + "/game_accept");
	}

	/// <summary>A command at the table ("game", "voting_request"...) with its data.</summary>
	public XElement command(string verb, params XElement[] data)
	{
		return client.command(table + "/" + verb, data);
	}

	/// <summary>Answers the votes asked since the last call; whether the game has ended.</summary>
	public bool ended()
	{
		foreach (XElement push in client.take())
		{
			string verb = ((string)push.Attribute("path")).Substring(table.Length + 1);
			m_ended |= verb == "game_end";
			if (verb == "voting_request")
				command("voting_accept");
		}
		return m_ended;
	}

	public void Dispose()
	{
		client.Dispose();
	}
}
