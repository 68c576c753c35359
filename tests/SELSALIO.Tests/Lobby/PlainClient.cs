// Test helper: a second user of the server stand-in, speaking the protocol itself (the guest logon over the proxy
// CGI, the socket's bind, commands and their replies, the pushes it gets). Blocking; one command at a time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

public sealed class PlainClient : IDisposable
{
	readonly ClientWebSocket m_socket = new ClientWebSocket();
	readonly string m_hsh;
	int m_id;
	public readonly int user;
	public readonly List<XElement> pushes = new List<XElement>();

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
		send(new XElement("cmd_ctp", new XAttribute("id", 0), new XAttribute("path", "/session/bind")));
		while (receive().Element("msg_ptc") == null) { }
	}

	// a command to the server: <cmd_cts id path>children</cmd_cts>; its reply (msg_stc), pushes on the way are kept
	public XElement command(string path, params XElement[] children)
	{
		string id = (++m_id).ToString(CultureInfo.InvariantCulture);
		send(new XElement("cmd_cts", new XAttribute("id", id), new XAttribute("path", path), children));
		for (;;)
			foreach (XElement e in receive().Elements())
			{
				if (e.Name == "msg_stc" && (string)e.Attribute("id") == id)
					return e;
				if (e.Name == "cmd_stc")
					pushes.Add(e);
			}
	}

	void send(XElement cmd)
	{
		string tail = " seq=\"00000000\" hsh=\"" + m_hsh + "\" sgn=\"0000000000000000\">" + cmd.ToString(SaveOptions.DisableFormatting) + "</pack>";
		int len = Encoding.UTF8.GetByteCount("<pack len=\"00000000\"" + tail);
		byte[] pack = Encoding.UTF8.GetBytes("<pack len=\"" + len.ToString("00000000", CultureInfo.InvariantCulture) + "\"" + tail + "\0");
		m_socket.SendAsync(pack, WebSocketMessageType.Binary, true, CancellationToken.None).Wait();
	}

	// one frame: a pack and its 0x00
	XElement receive()
	{
		byte[] buffer = new byte[65536];
		int count = 0;
		WebSocketReceiveResult r;
		do
		{
			r = m_socket.ReceiveAsync(new ArraySegment<byte>(buffer, count, buffer.Length - count), new CancellationTokenSource(TimeSpan.FromSeconds(10)).Token).Result;
			count += r.Count;
		} while (!r.EndOfMessage);
		return XElement.Parse(Encoding.UTF8.GetString(buffer, 0, count).TrimEnd('\0'));
	}

	// back to the lobby, out of every room and table it was in, then gone
	public void Dispose()
	{
		command("/lobby/lobby_return", new XElement("room", new XAttribute("currency", "all"), new XAttribute("type", "all")));
		m_socket.Dispose();
	}
}
