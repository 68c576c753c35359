// Test helper: a second user of the server stand-in, speaking the protocol itself (the guest logon over the proxy
// CGI, the socket's bind, commands and their replies, the pushes it gets). Its socket is read in the background.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

public sealed class PlainClient : IDisposable
{
	readonly ClientWebSocket m_socket = new ClientWebSocket();
	readonly BlockingCollection<XElement> m_replies = new BlockingCollection<XElement>();
	readonly ConcurrentQueue<XElement> m_pushes = new ConcurrentQueue<XElement>();
	readonly string m_hsh;
	int m_id;
	public readonly int user;

	public PlainClient()
	{
		string server = Environment.GetEnvironmentVariable("SELSALIO_SERVER");
		using (HttpClient http = new HttpClient())
		{
			string body = "<cmd_ctr id=\"1\" path=\"/session/user/logon\"><user guest=\"\"/></cmd_ctr>";
			XElement ok = XElement.Parse(http.PostAsync("http://" + server + "/proxy", new StringContent(body, Encoding.UTF8, "text/xml")).Result.Content.ReadAsStringAsync().Result);
			m_hsh = ok.Element("session").Attribute("hsh").Value;
			user = (int)ok.Element("user").Attribute("id");
		}
		m_socket.ConnectAsync(new Uri("ws://" + server + "/sock"), CancellationToken.None).Wait();
		Task.Run(read);
		send(new XElement("cmd_ctp", new XAttribute("id", 0), new XAttribute("path", "/session/bind")));
		Assert(m_replies.TryTake(out XElement bound, TimeSpan.FromSeconds(10)) && bound.Name == "msg_ptc");
	}

	// a command to the server: <cmd_cts id path>children</cmd_cts>; its reply (msg_stc)
	public XElement command(string path, params XElement[] children)
	{
		string id = (++m_id).ToString(CultureInfo.InvariantCulture);
		send(new XElement("cmd_cts", new XAttribute("id", id), new XAttribute("path", path), children));
		Assert(m_replies.TryTake(out XElement reply, TimeSpan.FromSeconds(10)) && (string)reply.Attribute("id") == id);
		return reply;
	}

	// whether a push (cmd_stc) to that path came with a first child that matches
	public bool pushed(string path, Func<XElement, bool> match)
	{
		return m_pushes.Any(p => (string)p.Attribute("path") == path && match(p.Elements().First()));
	}

	void send(XElement cmd)
	{
		string tail = " seq=\"00000000\" hsh=\"" + m_hsh + "\" sgn=\"0000000000000000\">" + cmd.ToString(SaveOptions.DisableFormatting) + "</pack>";
		int len = Encoding.UTF8.GetByteCount("<pack len=\"00000000\"" + tail);
		byte[] pack = Encoding.UTF8.GetBytes("<pack len=\"" + len.ToString("00000000", CultureInfo.InvariantCulture) + "\"" + tail + "\0");
		m_socket.SendAsync(pack, WebSocketMessageType.Binary, true, CancellationToken.None).Wait();
	}

	// every frame is a pack and its 0x00: replies to the waiting command, pushes kept
	async Task read()
	{
		byte[] buffer = new byte[1 << 20];
		try
		{
			for (;;)
			{
				int count = 0;
				WebSocketReceiveResult r;
				do
				{
					r = await m_socket.ReceiveAsync(new ArraySegment<byte>(buffer, count, buffer.Length - count), CancellationToken.None);
					count += r.Count;
				} while (!r.EndOfMessage);
				if (r.MessageType == WebSocketMessageType.Close)
					return;
				foreach (XElement e in XElement.Parse(Encoding.UTF8.GetString(buffer, 0, count).TrimEnd('\0')).Elements())
					if (e.Name == "cmd_stc")
						m_pushes.Enqueue(e);
					else
						m_replies.Add(e);
			}
		}
		catch (WebSocketException)
		{
		}
		catch (ObjectDisposedException)
		{
		}
	}

	static void Assert(bool ok)
	{
		if (!ok)
			throw new InvalidOperationException("the server stand-in did not answer");
	}

	// back to the lobby, out of every room and table it was in, then gone
	public void Dispose()
	{
		command("/lobby/lobby_return", new XElement("room", new XAttribute("currency", "all"), new XAttribute("type", "all")));
		m_socket.Dispose();
	}
}
