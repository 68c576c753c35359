using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using Xunit;
using SELSALIO.Models;
using SELSALIO.Modules;

public class FindTests
{
	// the lobby's find tile opens the search; a part of the nick, then gender, country, then online only narrow
	// the users found, shown by their nicks
	[Fact]
	public void UsersAreFoundByNickGenderCountryAndOnline()
	{
		using (Harness h = new Harness())
		using (Peer one = new Peer("zed1", "pw", "Zed One"))
		using (Peer two = new Peer("zed2", "pw", "Zed Two"))
		using (Peer three = new Peer("zed3", "pw", "Zed Three"))
		using (new Peer("finder1", "pw", "Finder"))
		{
			one.proxy("/session/user/profile/common/save", "<user gender=\"2\" country=\"7\"/>");
			two.proxy("/session/user/profile/common/save", "<user gender=\"1\" country=\"7\"/>");
			three.proxy("/session/user/profile/common/save", "<user gender=\"2\" country=\"5\"/>");
			two.logout();
			App.logon(h, "finder1", "pw");
			LGApplication.app().navigator().gotoScene("LGSUserFind");
			Assert.True(h.runUntil(() => App.top is LGSUserFind && App.view<LGVUserFind>() != null && App.get<bool>(App.view<LGVUserFind>(), "m_started")));
			LGVUserFind find = App.view<LGVUserFind>();

			App.get<InputField>(find, "Nick").text = "zed";
			Assert.True(found(h, find, one, two, three));
			find.onGenderChange("", "2");
			Assert.True(found(h, find, one, three));
			find.onCountryChange("", "7");
			Assert.True(found(h, find, one));
			find.onGenderChange("", "0");
			find.onCountryChange("", "0");
			find.onOnlineChange(true);
			Assert.True(found(h, find, one, three));
			// each row shows the user found by its nick
			Assert.True(h.runUntil(() => find.GetComponentsInChildren<LGVUser>().Select(u => App.get<Text>(u, "m_nickLabel").text).SequenceEqual(new[] { "Zed One", "Zed Three" })));
		}
	}

	// the search's result rows are those users
	static bool found(Harness h, LGVUserFind find, params Peer[] peers)
	{
		find.onFindTouch();
		return h.runUntil(() => App.get<List<LGMUser>>(find, "m_users").Select(u => u.m_id).SequenceEqual(peers.Select(p => p.id))
			&& App.get<List<LGVScrollCellHolder>>(find, "m_userViews").Count == peers.Length);
	}
}
