// the bank scene and the low-balance screens, through the start's bootstrap, the real session and bank,
// against the server stand-in.
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Prefab;

public class BankTests
{
	// a guest logged on, in the lobby the session went to; the store initialises anew, as in a new process
	static LGApplication logon(Harness h)
	{
		LGStoreObserver.m_StoreController = null;
		Assert.True(h.runUntil(() => LGApplication.app() != null && LGApplication.app().session().isConfig()));
		LGApplication app = LGApplication.app();
		Assert.True(h.runUntil(() => app.navigator().LastSceneInStack() is LGSEnter));
		app.session().loginGuest();
		Assert.True(h.runUntil(() => app.navigator().LastSceneInStack().GetType().Name.StartsWith("LGSLobby")));
		return app;
	}

	// the user's money on the server stand-in, set by the stand-in's own control and pushed to the session
	static void setBalance(Harness h, long cents)
	{
		string user = "<user id=\"" + LGMUser.lgMe().m_id + "\" balance=\"" + cents + "\"/>";
		using (HttpClient http = new HttpClient())
			Assert.Equal(System.Net.HttpStatusCode.OK, http.PostAsync("http://" + Environment.GetEnvironmentVariable("SELSALIO_SERVER") + "/stand-in/balance", new StringContent(user, Encoding.UTF8, "text/xml")).Result.StatusCode);
		Assert.True(h.runUntil(() => LGApplication.app().session().balance() == cents));
	}

	// the scene's bar button (the tool bar's bank button, a low-balance screen's top-up): the bank once its offers are shown
	static LGSBank openBank(Harness h, Action press)
	{
		press();
		LGSBank bank = LGApplication.app().navigator().LastSceneInStack() as LGSBank;
		Assert.NotNull(bank);
		Assert.True(h.runUntil(() => bank.GetComponentsInChildren<LGVBankCell>().Length > 0));
		return bank;
	}

	static LGSBank openBank(Harness h)
	{
		LGVSceneBase lobby = LGApplication.app().navigator().LastSceneInStack();
		return openBank(h, () => lobby.onNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.bankToolbarButtonPress)));
	}

	static T cell<T>(LGSBank bank, Func<LGMBuy, bool> match = null) where T : LGVBankCell
	{
		return bank.GetComponentsInChildren<T>().First(c => match == null || match(c.model()));
	}

	static string text(Component cell, string field)
	{
		return cell.transform.Find(field).GetComponent<Text>().text;
	}

	[Fact]
	public void offersShownWithPrices()
	{
		// the web: its payment system lists the external offers with the server's prices
		Application.platform = RuntimePlatform.WebGLPlayer;
		try
		{
			using (Harness h = new Harness("web"))
			{
				logon(h);
				LGSBank bank = openBank(h);
				LGVBankExternalCell offer = cell<LGVBankExternalCell>(bank, m => m.m_amount == 100000);
				Assert.Equal("74.90", text(offer, "m_price"));
				Assert.Equal("RUB", text(offer, "m_currency"));
				Assert.Equal("Free points", text(cell<LGVBankFreeCell>(bank), "m_name"));
			}
		}
		finally
		{
			Application.platform = RuntimePlatform.Android;
		}
	}

	[Fact]
	public void freeBonusGrowsBalanceOncePerPeriod()
	{
		using (Harness h = new Harness())
		{
			logon(h);
			setBalance(h, 1000);
			LGSBank bank = openBank(h);
			LGVBankFreeCell free = cell<LGVBankFreeCell>(bank);
			Assert.True(free.model().m_available);
			free.onPress();
			Assert.True(h.runUntil(() => LGApplication.app().session().balance() == 6000));
			// the bank reloads: the bonus waits for its next period
			Assert.True(h.runUntil(() => bank.GetComponentsInChildren<LGVBankFreeCell>().Any(c => c != free && !c.model().m_available)));
		}
	}

	[Fact]
	public void purchaseRefusedByBillingLeavesBalance()
	{
		using (Harness h = new Harness())
		{
			LGApplication app = logon(h);
			LGSBank bank = openBank(h);
			bool finished = false;
			LGEventManager.manager().eventSign(this, "LGBankPurchaseFinished", e => finished = true);
			cell<LGVBankBuyCell>(bank, m => m.m_productId == "points.1000").onPress();
			Assert.True(h.runUntil(() => finished));
			app.session().balance(true);
			Assert.False(h.runUntil(() => app.session().balance() != 100000, 2));
		}
	}

	[Fact]
	public void purchasePaidReachesReceiptCheckAndBalance()
	{
		StandInStore.paidByTest = true;
		try
		{
			using (Harness h = new Harness())
			{
				LGApplication app = logon(h);
				LGSBank bank = openBank(h);
				cell<LGVBankBuyCell>(bank, m => m.m_productId == "points.1000").onPress();
				Assert.True(h.runUntil(() => app.session().balance() == 200000));
			}
		}
		finally
		{
			StandInStore.paidByTest = false;
		}
	}

	// the room the lobby's tile opens, and the scene the room goes to
	static T enterRoom<T>(Harness h, LGApplication app) where T : LGVSceneBase
	{
		app.navigator().gotoScene("LGSRoom", new LGMRoom("durak2_podkidnoy.1"));
		Assert.True(h.runUntil(() => app.navigator().LastSceneInStack() is T));
		return (T)app.navigator().LastSceneInStack();
	}

	[Fact]
	public void lowBalanceScreensOnEnteringRoom()
	{
		using (Harness h = new Harness())
		{
			LGApplication app = logon(h);
			string login = LGMUser.lgMe().m_login, password = LGMUser.lgMe().m_password;
			setBalance(h, 1000);
			// the user's first launch: the welcome screen, whose top-up opens the bank
			openBank(h, enterRoom<LGSHello>(h, app).onTopUpButtonPress);
			// a later launch of the same user: the balance screen
			app.session().logout();
			Assert.True(h.runUntil(() => app.navigator().LastSceneInStack() is LGSEnter));
			app.session().loginGalvira(login, password);
			Assert.True(h.runUntil(() => app.navigator().LastSceneInStack().GetType().Name.StartsWith("LGSLobby")));
			openBank(h, enterRoom<LGSBalance>(h, app).onTopUpButtonPress);
		}
	}
}
