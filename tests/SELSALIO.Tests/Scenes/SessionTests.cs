using System.Reflection;
using System.Text;
using SELSALIO.Common;
using SELSALIO.Modules;
using SELSALIO.Modules.Session;
using UnityEngine;
using Xunit;

// The session under the scenes: background and back, its loss, and the socket's pack framing.
public class SessionTests
{
	static LGApplication app() { return LGApplication.app(); }

	static LGSLobby quickLogon(Harness h)
	{
		h.until<LGSEnter>().onQuickButtonPress();
		LGSLogonQuick quick = h.until<LGSLogonQuick>();
		quick.onAgreeChange(true);
		quick.onLogonButtonPress();
		return h.until<LGSLobby>();
	}

	static LGSocketPack sessionSocket()
	{
		return (LGSocketPack)typeof(LGSession).GetField("m_socket", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(app().session());
	}

	// frames as the socket hands them to the session's pack reader
	static void receive(params byte[][] frames)
	{
		LGSocketPack socket = sessionSocket();
		MethodInfo onReceive = typeof(LGSocketPack).GetMethod("onReceive", BindingFlags.NonPublic | BindingFlags.Instance);
		foreach (byte[] frame in frames)
			onReceive.Invoke(socket, new object[] { frame });
	}

	// a pack as the server frames it: its byte length in len, one 0 byte after it
	static byte[] pack(string body)
	{
		string text = "<pack len=\"00000000\" seq=\"00000000\" hsh=\"00000000\" sgn=\"0000000000000000\">" + body + "</pack>";
		text = text.Replace("len=\"00000000\"", "len=\"" + Encoding.UTF8.GetByteCount(text).ToString("D8") + "\"");
		return Encoding.UTF8.GetBytes(text + "\0");
	}

	// the app goes to the background in the lobby and comes back: the session sleeps, wakes with the server and
	// binds a new socket, the lobby stays; a pack split over two frames is read whole (a balance push); a
	// reply to an id the session never sent ends the session, and the lost session shows the fatal screen, whose
	// close returns to the entry
	[Fact]
	public void SleepWakeFramingAndTheLostSession()
	{
		using (Harness h = new Harness())
		{
			LGSLobby lobby = quickLogon(h);
			PlayerLoop.SendApplicationPause(true);
			h.wait(0.6);
			Assert.True(app().session().isPause());
			PlayerLoop.SendApplicationPause(false);
			Assert.True(h.runUntil(() => !app().session().isPause() && !app().modalmanager().isModalWaitShow() && app().session().isOpen()));
			h.wait(1);
			Assert.Same(lobby, Screens.top());
			Assert.True(app().session().isLogon());

			string balance = LGCommon.xorEncode2("4321", app().session().key());
			byte[] push = pack("<cmd_stc id=\"0\" path=\"/bankerfun/balance_update\"><user balance=\"" + balance + "\"/></cmd_stc>");
			receive(push[..30], push[30..]);
			Assert.True(h.runUntil(() => app().session().balance() == 4321));

			receive(pack("<msg_stc id=\"77\" path=\"/bankerfun/balance_get\"><user balance=\"" + balance + "\"/></msg_stc>"));
			h.until<LGSFatal>().onCloseTouch();
			h.until<LGSEnter>();
			Assert.False(app().session().isLogon());
		}
	}

	// the application ends in the lobby: its session closes the socket to the server
	[Fact]
	public void TheEndClosesTheSocket()
	{
		using (Harness h = new Harness())
		{
			quickLogon(h);
			LGSocketPack socket = sessionSocket();
			Assert.True(socket.isConnect());
			app().destroy();
			Assert.False(socket.isConnect());
		}
	}
}
