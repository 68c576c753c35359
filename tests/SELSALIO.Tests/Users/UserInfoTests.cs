using System.Linq;
using System.Xml.Linq;
using UnityEngine.UI;
using Xunit;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Modules.Chat;

public class UserInfoTests
{
	// another user's card (as a seat's avatar opens it) shows the user; "add friend", then "remove" and "add
	// enemy" change the relation the server keeps, and the other user's client hears each change; a text the other
	// user sends raises the nav bar's mail notification
	[Fact]
	public void AnotherUserIsShownMadeAFriendThenAnEnemyAndHearsOfIt()
	{
		using (Harness h = new Harness())
		using (Peer bob = new Peer("bob1", "pw", "Bob"))
		using (new Peer("alice1", "pw", "Alice"))
		{
			App.logon(h, "alice1", "pw");
			LGMUser user = LGMUser.lgUser(bob.id);
			LGApplication.app().navigator().gotoScene("LGSUserInfo", user);
			Assert.True(h.runUntil(() => App.top is LGSUserInfo && App.get<Text>(App.view<LGVUserInfo>(), "nickLabel").text == "Bob"));
			LGVUserInfo info = App.view<LGVUserInfo>();
			Assert.True(App.get<Button>(info, "FriendButton").interactable);

			info.onAddFriendTouch();
			Assert.True(h.runUntil(() => user.isFriend() && !App.get<Button>(info, "FriendButton").interactable));
			Assert.Contains(user, LGApplication.app().contact().m_usersContact);
			info.onRemoveTouch();
			Assert.True(h.runUntil(() => user.isNobody() && App.get<Button>(info, "EnemyButton").interactable));
			info.onAddEnemyTouch();
			Assert.True(h.runUntil(() => user.isEnemy() && bob.pushes("/chat/contact_message").Length == 3));
			Assert.Equal(new[] { "5:3", "7:0", "5:4" }, bob.pushes("/chat/contact_message").Select(p => p.Element("message"))
				.Select(m => m.Attribute("type").Value + ":" + m.Attribute("relation").Value));

			LGVNavBarLobby.m_MailNotify = false;
			bob.command(LGContact.pathSend, "<message type=\"4\" user=\"" + LGMUser.lgMe().m_id + "\" relation=\"0\" ignore=\"0\" text=\"hi\"/>");
			Assert.True(h.runUntil(() => LGVNavBarLobby.m_MailNotify));
		}
	}
}
