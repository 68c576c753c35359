using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;

public class AwardGiftTests
{
	// awards given while the user plays raise the nav bar's award notification; the award button lists them (the
	// notification goes) and each award's info names what it is
	[Fact]
	public void AwardsAreNotifiedAndListed()
	{
		using (Harness h = new Harness())
		using (Peer server = new Peer("judge1", "pw", "Judge"))
		using (new Peer("winner1", "pw", "Winner"))
		{
			App.logon(h, "winner1", "pw");
			LGVNavBarLobby.m_AwardNotify = false;
			server.give("award", LGMUser.lgMe().m_id, 5);
			server.give("award", LGMUser.lgMe().m_id, 7);
			Assert.True(h.runUntil(() => LGVNavBarLobby.m_AwardNotify));

			App.press(LGVNavigationMessage.NavigationMessageType.awardButtonPress);
			Assert.True(h.runUntil(() => App.top is LGSUserAward && items<LGMUserAward>(App.view<LGVUserAwardList>(), "AwardsPlace").Length == 2));
			Assert.False(LGVNavBarLobby.m_AwardNotify);
			LGMUserAward[] awards = items<LGMUserAward>(App.view<LGVUserAwardList>(), "AwardsPlace");
			foreach (LGMUserAward a in awards)
				a.queryInfo();
			Assert.True(h.runUntil(() => awards.All(a => a.m_award != null)));
			Assert.Equal(new[] { 5, 7 }, awards.Select(a => a.m_award.m_id).OrderBy(i => i));
		}
	}

	// a gift raises the gift notification; the gift button lists the user's gifts, each with its sender by name
	// and the catalogue gift
	[Fact]
	public void GiftsAreNotifiedAndListedWithTheirSender()
	{
		using (Harness h = new Harness())
		using (Peer friend = new Peer("giver1", "pw", "Giver"))
		using (new Peer("taker1", "pw", "Taker"))
		{
			App.logon(h, "taker1", "pw");
			LGVNavBarLobby.m_GiftNotify = false;
			friend.give("gift", LGMUser.lgMe().m_id, 2);
			Assert.True(h.runUntil(() => LGVNavBarLobby.m_GiftNotify));

			App.press(LGVNavigationMessage.NavigationMessageType.giftButtonPress);
			Assert.True(h.runUntil(() => App.top is LGSUserGift && items<LGMUserGift>(App.view<LGVUserGiftList>(), "GiftsPlace").Length == 1));
			LGMUserGift gift = items<LGMUserGift>(App.view<LGVUserGiftList>(), "GiftsPlace")[0];
			gift.queryInfo();
			Assert.True(h.runUntil(() => gift.m_gift != null));
			Assert.Equal(2, gift.m_gift.m_id);
			Assert.Equal(friend.id, gift.m_userFrom.m_id);
			Assert.True(h.runUntil(() => App.view<LGVUserGiftList>().GetComponentsInChildren<LGVUser>().Any(u => App.get<Text>(u, "m_nickLabel").text == "Giver")));
		}
	}

	// the items of the list's cell holders
	static T[] items<T>(Component list, string place)
	{
		return App.get<RectTransform>(list, place).GetComponentsInChildren<LGVScrollCellHolder>().Select(c => c.getItem()).OfType<T>().ToArray();
	}
}
