// Plain stand-in for the game server: the process. It listens on loopback at SELSALIO_SERVER (or the first
// argument), host:port, and answers the direct HTTP scripts (locator, password reminder, social key, push
// token), the proxy CGI over HTTP (/proxy) and the socket over WebSocket (/sock).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SELSALIO_SERVER");
            int colon = address == null ? -1 : address.LastIndexOf(':');
            if (colon < 1 || !int.TryParse(address.Substring(colon + 1), out int port) || port < 0 || port > 65535)
            {
                Console.Error.WriteLine("usage: Server host:port (or set SELSALIO_SERVER), e.g. 127.0.0.1:8750; port 0 takes a free one");
                return 2;
            }
            string host = address.Substring(0, colon);
            IPAddress ip = host == "localhost" ? IPAddress.Loopback : IPAddress.TryParse(host.Trim('[', ']'), out IPAddress a) ? a : null;
            if (ip == null || !IPAddress.IsLoopback(ip))
            {
                Console.Error.WriteLine("the server stand-in listens on loopback only, not on " + host);
                return 2;
            }

            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k => k.Listen(ip, port));
            WebApplication app = builder.Build();
            app.UseWebSockets();

            Hub hub = new Hub();
            app.MapPost("/tools/locator.php", ctx => script(ctx, hub, data => locator(hub, ctx, data)));
            app.MapPost("/tools/passremind.php", ctx => script(ctx, hub, data => remind(hub, ctx, data)));
            app.MapPost("/auth/index.php", ctx => script(ctx, hub, data => socialKey(hub, data)));
            app.MapPost("/social/push.php", ctx => script(ctx, hub, data => pushToken(hub, data)));
            BankCommands.register(app, hub);
            app.MapPost("/proxy", ctx => script(ctx, hub, cmd => hub.m_dispatcher.runProxy(cmd, hub.m_sessions.find(ctx.Request.Headers["x-mepspackhsh"]))));
            app.Map("/sock", async ctx =>
            {
                if (!ctx.WebSockets.IsWebSocketRequest)
                {
                    ctx.Response.StatusCode = 400;
                    return;
                }
                Hub.log("socket open");
                await new Connection(hub, await ctx.WebSockets.AcceptWebSocketAsync()).run();
            });

            UserCommands.register(app, hub);
            await app.StartAsync();
            // With port 0 the system picks the port; the locator names the one taken.
            string bound = app.Services.GetService(typeof(IServer)) is IServer server ? server.Features.Get<IServerAddressesFeature>()?.Addresses.FirstOrDefault() : null;
            hub.m_address = host + ":" + (bound == null ? port : new Uri(bound).Port);
            Console.WriteLine("listening on " + hub.m_address);
            await app.WaitForShutdownAsync();
            return 0;
        }

        /// <summary>Reads an XML body, answers with the compact XML the handler gives (status 200 always; the
        /// client only reads the body). A body that is not XML gets an error.</summary>
        static async Task script(HttpContext ctx, Hub hub, Func<XElement, XElement> handler)
        {
            string body;
            using (StreamReader reader = new StreamReader(ctx.Request.Body, Encoding.UTF8))
            {
                body = await reader.ReadToEndAsync();
            }
            XElement data = Wire.parse(body);
            XElement reply;
            lock (hub.m_sync)
            {
                try
                {
                    reply = data == null ? Wire.error(Errors.Unknown) : handler(data);
                }
                catch (Refused r)
                {
                    reply = Wire.error(r.m_code);
                }
            }
            if (ctx.Request.Path != "/proxy")
            {
                Hub.log(ctx.Request.Path + " -> " + reply.Name.LocalName);
            }
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            await ctx.Response.WriteAsync(Wire.text(reply), Encoding.UTF8);
        }

        /// <summary>&lt;data&gt;&lt;client url code project version interface/&gt;&lt;/data&gt; → where the client is and the
        /// one proxy: its CGI and socket are this server.</summary>
        static XElement locator(Hub hub, HttpContext ctx, XElement data)
        {
            IPAddress ip = ctx.Connection.RemoteIpAddress;
            return new XElement("ok",
                Wire.el("client", "ip", ip == null ? string.Empty : ip.ToString(), "country", 0, "city", 0, "language", 0),
                new XElement("config",
                    Wire.el("show", "announce", "no", "announce_period", 0, "emergency", "no"),
                    new XElement("connect",
                        Wire.el("proxy", "sock", "ws://" + hub.m_address + "/sock", "cgi", "http://" + hub.m_address + "/proxy"))));
        }

        /// <summary>?RemindPasswd&amp;email=… with &lt;info email/&gt;: the account whose login is that e-mail; no mail
        /// leaves the stand-in, the reminder is written to the log.</summary>
        static XElement remind(Hub hub, HttpContext ctx, XElement data)
        {
            string email = Wire.urlDecode(Wire.attr(data, "email") ?? ctx.Request.Query["email"]);
            User u = string.IsNullOrEmpty(email) ? null : hub.m_users.findLogin(email);
            if (u == null)
            {
                throw new Refused(Errors.UserLogon);
            }
            Hub.log("password reminder for user " + u.m_id + " to " + email);
            return new XElement("ok");
        }

        /// <summary>&lt;data&gt;&lt;user social token socid project/&gt;&lt;/data&gt; → &lt;ok&gt;&lt;user external_key/&gt;&lt;/ok&gt;, the key
        /// the social logon then sends as user@secret (the same key for the same account).</summary>
        static XElement socialKey(Hub hub, XElement data)
        {
            string social = Wire.attr(data, "user.social");
            string socid = Wire.attr(data, "user.socid");
            if (string.IsNullOrEmpty(social) || string.IsNullOrEmpty(socid))
            {
                throw new Refused(Errors.Unknown);
            }
            return new XElement("ok", Wire.el("user", "external_key", hub.m_users.externalKey(social, socid)));
        }

        /// <summary>&lt;data&gt;&lt;session hsh sid key/&gt;&lt;user id … token/&gt;&lt;/data&gt;: accepted for a standing session;
        /// the stand-in sends no device notifications.</summary>
        static XElement pushToken(Hub hub, XElement data)
        {
            SessionCommands.claimed(new Command(hub, data, null));
            return new XElement("ok");
        }
    }
}
