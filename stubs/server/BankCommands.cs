// Plain stand-in for the game server: the bank's HTTP scripts. payment.cgi: the offer list (cm=get_list), the free
// bonus (cm=add_free_points), the check of a store receipt (cm=check_receipt); pay_in.php: an order for an external
// payment page. A credit is pushed to the user's session as /bankerfun/balance_update. The user is found by the
// session key the client sends (key=…).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public static class BankCommands
    {
        /// <summary>A free item taken again before its period is over.</summary>
        const int NotYet = 2;
        /// <summary>A free item asked with a balance at or above its min_balance.</summary>
        const int HighBalance = 3;
        /// <summary>A receipt that is not a paid purchase of a store offer, or was credited already.</summary>
        const int BadReceipt = 5;

        /// <summary>One offer: type 1 free points (min_balance: offered below it; period 0: once), 12 store points,
        /// 22 points paid on an external page; price in hundredths of the currency, amount in hundredths.</summary>
        sealed class Offer
        {
            public int m_id, m_type, m_price, m_amount, m_minBalance;
            public string m_productId, m_title, m_currency = string.Empty, m_url = string.Empty;
            public TimeSpan m_period;
        }

        const string Stores = "google_u itunes_u windows";
        const string Web = "yandex_html5";

        static readonly Offer[] s_offers =
        {
            new Offer { m_id = 1, m_type = 1, m_productId = string.Empty, m_title = "Free points", m_amount = 5000, m_minBalance = 5000, m_period = TimeSpan.FromHours(3) },
            new Offer { m_id = 10003, m_type = 1, m_productId = "10003", m_title = "Rate the game", m_amount = 10000, m_url = "https://store.portal.example/review" },
            new Offer { m_id = 12001, m_type = 12, m_productId = "points.1000", m_title = "1 000 points", m_price = 99, m_currency = "USD", m_amount = 100000 },
            new Offer { m_id = 12002, m_type = 12, m_productId = "points.5000", m_title = "5 000 points", m_price = 399, m_currency = "USD", m_amount = 500000 },
            new Offer { m_id = 12003, m_type = 12, m_productId = "points.20000", m_title = "20 000 points", m_price = 999, m_currency = "USD", m_amount = 2000000 },
            new Offer { m_id = 22001, m_type = 22, m_productId = "web.1000", m_title = "1 000 points", m_price = 7490, m_currency = "RUB", m_amount = 100000 },
            new Offer { m_id = 22002, m_type = 22, m_productId = "web.5000", m_title = "5 000 points", m_price = 29990, m_currency = "RUB", m_amount = 500000 },
        };

        /// <summary>When each user last took each free offer ("user:offer").</summary>
        static readonly Dictionary<string, DateTime> s_taken = new Dictionary<string, DateTime>();
        /// <summary>Store transactions already credited.</summary>
        static readonly HashSet<string> s_transactions = new HashSet<string>();

        public static void register(WebApplication app, Hub hub)
        {
            app.Map("/cgi-bin/payment.cgi", ctx => script(ctx, hub, "text/xml", (query, body) => Wire.text(payment(hub, query, body))));
            app.MapPost("/tools/pay_in.php", ctx => script(ctx, hub, "text/plain", (query, body) => payIn(hub, query)));
            app.MapPost("/stand-in/balance", ctx => script(ctx, hub, "text/xml", (query, body) => Wire.text(setBalance(hub, body))));
        }

        static async Task script(HttpContext ctx, Hub hub, string type, Func<IQueryCollection, string, string> handler)
        {
            string body;
            using (StreamReader reader = new StreamReader(ctx.Request.Body, Encoding.UTF8))
            {
                body = await reader.ReadToEndAsync();
            }
            string reply;
            lock (hub.m_sync)
            {
                reply = handler(ctx.Request.Query, body);
            }
            Hub.log(ctx.Request.Path + ctx.Request.QueryString.Value?.Split("&key=")[0] + " -> " + (reply.Length > 60 ? reply.Substring(0, 60) + "…" : reply));
            ctx.Response.ContentType = type + "; charset=utf-8";
            await ctx.Response.WriteAsync(reply, Encoding.UTF8);
        }

        static XElement payment(Hub hub, IQueryCollection query, string body)
        {
            XElement data = Wire.parse(body);
            Session s = ofKey(hub, query["key"].FirstOrDefault() ?? Wire.attr(data ?? new XElement("data"), "info.key"));
            if (s == null)
            {
                return Wire.error(Errors.Unknown);
            }
            switch (query["cm"].FirstOrDefault())
            {
                case "get_list": return list(s.m_user, query["p_system"].FirstOrDefault() ?? string.Empty);
                case "add_free_points": return addFree(s, query["free_product_id"].FirstOrDefault());
                case "check_receipt": return checkReceipt(s, data);
                default: return Wire.error(Errors.Unknown);
            }
        }

        /// <summary>The session whose key the client sends in the bank's URLs.</summary>
        static Session ofKey(Hub hub, string key)
        {
            User u = string.IsNullOrEmpty(key) ? null : hub.m_users.find(x => hub.m_sessions.ofUser(x.m_id)?.m_key == key);
            return u == null ? null : hub.m_sessions.ofUser(u.m_id);
        }

        /// <summary>The offers of the payment system: the free ones for all, store points for the stores, external
        /// payments for the web. A free offer once-only and taken is left out.</summary>
        static XElement list(User u, string system)
        {
            XElement ok = new XElement("ok");
            foreach (Offer o in s_offers)
            {
                bool shown = o.m_type == 1 ? o.m_period > TimeSpan.Zero || !s_taken.ContainsKey(u.m_id + ":" + o.m_id)
                    : o.m_type == 12 ? Stores.Split(' ').Contains(system) : system == Web;
                if (!shown)
                {
                    continue;
                }
                long wait = o.m_type == 1 ? (long)Math.Ceiling(nextTake(u, o).TotalSeconds) : 0;
                XElement item = Wire.el("item", "id", o.m_id, "icon", string.Empty, "product_id", o.m_productId, "title", Wire.urlEncode(o.m_title),
                    "price", o.m_price, "currency", o.m_currency, "amount", o.m_amount, "available", wait > 0 ? 0 : 1, "type", o.m_type,
                    "date_begin", 0, "date_end", 0);
                item.Add(Wire.el("info", "next_buy", wait, "min_balance", o.m_minBalance, "url", Wire.urlEncode(o.m_url)));
                ok.Add(item);
            }
            return ok;
        }

        /// <summary>How long until the user may take the free offer again (zero: now).</summary>
        static TimeSpan nextTake(User u, Offer o)
        {
            if (!s_taken.TryGetValue(u.m_id + ":" + o.m_id, out DateTime last))
            {
                return TimeSpan.Zero;
            }
            TimeSpan left = last + o.m_period - DateTime.UtcNow;
            return left > TimeSpan.Zero ? left : TimeSpan.Zero;
        }

        /// <summary>free_product_id = the id of a free offer: credited once per its period, below its min_balance.</summary>
        static XElement addFree(Session s, string id)
        {
            User u = s.m_user;
            Offer o = s_offers.FirstOrDefault(x => x.m_type == 1 && x.m_id.ToString(CultureInfo.InvariantCulture) == id);
            if (o == null)
            {
                return Wire.error(Errors.Unknown);
            }
            string key = u.m_id + ":" + o.m_id;
            if (o.m_period == TimeSpan.Zero ? s_taken.ContainsKey(key) : nextTake(u, o) > TimeSpan.Zero)
            {
                return Wire.error(NotYet);
            }
            if (o.m_minBalance > 0 && u.m_balance >= o.m_minBalance)
            {
                return Wire.error(HighBalance);
            }
            s_taken[key] = DateTime.UtcNow;
            credit(s, o.m_amount);
            return new XElement("ok");
        }

        /// <summary>&lt;data&gt;&lt;info key project cm p_system/&gt;&lt;item …/&gt;&lt;/data&gt; with the store's receipt: Google
        /// Play's purchase (item jsonData, purchaseToken, signature) or the unified receipt (item receipt: Store,
        /// TransactionID, Payload = the purchase in base64). A paid purchase of a store offer, not credited before,
        /// is credited.</summary>
        static XElement checkReceipt(Session s, XElement data)
        {
            XElement item = data?.Element("item");
            JsonElement purchase;
            try
            {
                if (Wire.attr(item, "jsonData") != null)
                {
                    purchase = JsonDocument.Parse(Wire.urlDecode(Wire.attr(item, "jsonData"))).RootElement;
                    if (text(purchase, "purchaseToken") != Wire.urlDecode(Wire.attr(item, "purchaseToken")))
                    {
                        return Wire.error(BadReceipt);
                    }
                }
                else
                {
                    JsonElement receipt = JsonDocument.Parse(Wire.urlDecode(Wire.attr(item, "receipt") ?? string.Empty)).RootElement;
                    purchase = JsonDocument.Parse(Convert.FromBase64String(text(receipt, "Payload") ?? string.Empty)).RootElement;
                }
            }
            catch (Exception e) when (e is JsonException || e is FormatException)
            {
                return Wire.error(BadReceipt);
            }
            string transaction = text(purchase, "orderId");
            Offer o = s_offers.FirstOrDefault(x => x.m_type == 12 && x.m_productId == text(purchase, "productId"));
            bool paid = purchase.ValueKind == JsonValueKind.Object && purchase.TryGetProperty("purchaseState", out JsonElement state) && state.ValueKind == JsonValueKind.Number && state.TryGetInt32(out int n) && n == 0;
            if (o == null || !paid || string.IsNullOrEmpty(transaction) || !s_transactions.Add(transaction))
            {
                return Wire.error(BadReceipt);
            }
            credit(s, o.m_amount);
            return Wire.el("ok", "transaction_id", transaction);
        }

        static string text(JsonElement e, string name)
        {
            return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        }

        /// <summary>pay_in.php?System=yandex&amp;key&amp;session_key&amp;uid&amp;service&amp;Amount&amp;Currency…: an external offer
        /// of the web at its price → "ok", two characters, and the order's id (PayGUID of the payment page).</summary>
        static string payIn(Hub hub, IQueryCollection query)
        {
            Session s = ofKey(hub, query["key"].FirstOrDefault());
            Offer o = s_offers.FirstOrDefault(x => x.m_type == 22 && x.m_productId == query["service"].FirstOrDefault());
            bool priced = double.TryParse((query["Amount"].FirstOrDefault() ?? string.Empty).Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double amount)
                && o != null && Math.Abs(amount * 100 - o.m_price) < 0.5 && query["Currency"] == o.m_currency;
            if (s == null || s.m_sid != query["session_key"] || query["uid"] != s.m_user.m_id.ToString(CultureInfo.InvariantCulture) || !priced)
            {
                return "error";
            }
            return "ok\r\n" + Guid.NewGuid().ToString("D");
        }

        /// <summary>The stand-in's own control, called only by a test (as the billing stand-in's paidByTest):
        /// &lt;user id balance/&gt; sets a user's money and pushes it.</summary>
        static XElement setBalance(Hub hub, string body)
        {
            XElement u = Wire.parse(body);
            Session s = u == null ? null : hub.m_sessions.ofUser(Wire.toInt(u, "id"));
            if (s == null || !long.TryParse(Wire.attr(u, "balance"), NumberStyles.Integer, CultureInfo.InvariantCulture, out long balance))
            {
                return Wire.error(Errors.Unknown);
            }
            credit(s, balance - s.m_user.m_balance);
            return new XElement("ok");
        }

        /// <summary>Adds to the user's money and pushes the new balance to the session.</summary>
        static void credit(Session s, long cents)
        {
            s.m_user.m_balance += cents;
            Hub.log("balance " + s.m_user.m_id + " = " + s.m_user.m_balance);
            s.push("/bankerfun/balance_update", Wire.el("user", "id", s.m_user.m_id, "balance", Wire.balanceEncode(s.m_user.m_balance, s.m_key)));
        }
    }
}
