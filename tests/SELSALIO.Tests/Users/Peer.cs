// Test helper: another user's client, speaking the protocol to the server stand-in by hand (the application is one per
// process): it registers over the proxy CGI, binds a socket and keeps what the server pushes to it, and makes the
// stand-in's own test calls (awards, gifts) and the album upload.
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

public sealed class Peer : IDisposable
{
	static readonly HttpClient s_http = new HttpClient();

	public readonly int id;
	public readonly string key;
	readonly string m_hsh;
	readonly string m_sid;
	readonly ClientWebSocket m_socket = new ClientWebSocket();
	readonly ConcurrentQueue<XElement> m_pushes = new ConcurrentQueue<XElement>();
	int m_seq;

	static string server => Environment.GetEnvironmentVariable("SELSALIO_SERVER");

	// a new account (login, password, nick) logged on, its socket bound
	public Peer(string login, string password, string nick)
	{
		XElement reply = post("/proxy", "<cmd_ctr id=\"1\" path=\"/session/user/register\"><session/><user login=\"" + login + "\" password=\"" + password
			+ "\" nick=\"" + Uri.EscapeDataString(nick) + "\"/><code check=\"0\" value=\"0\" hash=\"0\"/></cmd_ctr>", "00000000");
		id = (int)reply.Element("user").Attribute("id");
		key = (string)reply.Element("session").Attribute("key");
		m_hsh = (string)reply.Element("session").Attribute("hsh");
		m_sid = (string)reply.Element("session").Attribute("sid");
		m_socket.ConnectAsync(new Uri("ws://" + server + "/sock"), CancellationToken.None).Wait();
		send("<cmd_ctp id=\"0\" path=\"/session/bind\"/>");
		Task.Run(receive);
	}

	// a proxy command of this session: its answer
	public XElement proxy(string path, string children)
	{
		return post("/proxy", "<cmd_ctp id=\"1\" path=\"" + path + "\">" + children + "</cmd_ctp>", m_hsh);
	}

	public void logout()
	{
		post("/proxy", "<cmd_ctr id=\"2\" path=\"/session/user/logout\"><session hsh=\"" + m_hsh + "\" sid=\"" + m_sid + "\" key=\"" + key
			+ "\"/><user id=\"" + id + "\"/></cmd_ctr>", m_hsh);
	}

	// a server command over the socket (its answer is not kept)
	public void command(string path, string children)
	{
		send("<cmd_cts id=\"" + m_seq + "\" path=\"" + path + "\">" + children + "</cmd_cts>");
	}

	// the pushes of that path received so far
	public XElement[] pushes(string path)
	{
		return Array.FindAll(m_pushes.ToArray(), p => (string)p.Attribute("path") == path);
	}

	// the stand-in's own call: gives the user an award (award_id) or a gift (gift_id) from this peer
	public void give(string what, int user, int id)
	{
		post("/stand-in/" + what, "<" + what + " user=\"" + user + "\" from=\"" + this.id + "\" " + what + "_id=\"" + id + "\"/>", m_hsh);
	}

	// a photo into the album of this peer's session user (the album script): its id
	public static int addPhoto(string key, byte[] png)
	{
		HttpResponseMessage r = s_http.PostAsync("http://" + server + "/tools/adduserpic.php?AddUserpic&key=" + key + "&type=0", new ByteArrayContent(png)).Result.EnsureSuccessStatusCode();
		return (int)XElement.Parse(r.Content.ReadAsStringAsync().Result).Element("photo").Attribute("id");
	}

	public static byte[] get(string path)
	{
		return s_http.GetByteArrayAsync("http://" + server + path).Result;
	}

	static XElement post(string path, string body, string hsh)
	{
		HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "http://" + server + path) { Content = new StringContent(body, Encoding.UTF8, "text/xml") };
		request.Headers.Add("x-mepspackhsh", hsh);
		return XElement.Parse(s_http.SendAsync(request).Result.Content.ReadAsStringAsync().Result);
	}

	void send(string command)
	{
		string tail = " seq=\"" + (m_seq++).ToString("00000000") + "\" hsh=\"" + m_hsh + "\" sgn=\"0000000000000000\">" + command + "</pack>";
		string pack = "<pack len=\"" + Encoding.UTF8.GetByteCount("<pack len=\"00000000\"" + tail).ToString("00000000") + "\"" + tail + "\0";
		m_socket.SendAsync(Encoding.UTF8.GetBytes(pack), WebSocketMessageType.Binary, true, CancellationToken.None).Wait();
	}

	async Task receive()
	{
		byte[] buffer = new byte[65536];
		try
		{
			while (m_socket.State == WebSocketState.Open)
			{
				WebSocketReceiveResult r = await m_socket.ReceiveAsync(buffer, CancellationToken.None);
				foreach (string pack in Encoding.UTF8.GetString(buffer, 0, r.Count).Split('\0', StringSplitOptions.RemoveEmptyEntries))
					foreach (XElement cmd in XElement.Parse(pack).Elements("cmd_stc"))
						m_pushes.Enqueue(cmd);
			}
		}
		catch (WebSocketException) { }
	}

	public void Dispose()
	{
		m_socket.Abort();
	}
}
