// Plain stand-in for the game server: the user commands. Over the proxy: the users' data (/user/info/short|list|
// common|stat|personal), their awards, gifts and photos (lists, info, drop), the gift catalogue, the user search.
// Over the socket: the contact list and what one user sends another (/chat/contact_list, /chat/contact_send, pushed
// to the other as /chat/contact_message). Plain HTTP: the avatar upload and the photo album scripts, and the
// pictures: an uploaded avatar or photo as it came, any other picture (avatar catalogue, award and gift icons) a
// blank placeholder PNG. Awards and gifts are given by a test's own call (/stand-in/award, /stand-in/gift).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public static class UserCommands
    {
        /// <summary>LGContactMessage types the client sends and is sent.</summary>
        const int TypeSend = 4, TypeContactAdd = 5, TypeContactChange = 6, TypeContactDel = 7, TypeIgnoreAdd = 8, TypeIgnoreDel = 9;
        const int TypeUserMessage = 12, TypeUserAward = 13, TypeUserGift = 14;
        /// <summary>LGMUser relations a contact may have: neutral, friend, enemy.</summary>
        const int RelationNeutral = 2, RelationEnemy = 4;

        /// <summary>A 1x1 white PNG.</summary>
        static readonly byte[] Blank = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGP4DwQACfsD/fteaysAAAAASUVORK5CYII=");

        sealed class Contact
        {
            public int m_relation;
            public bool m_ignore;
        }

        /// <summary>An award or a gift one user has: what (award_id, gift_id), from whom, from when till when.</summary>
        sealed class Given
        {
            public int m_id, m_to, m_from, m_what, m_price;
            public DateTime m_ownFrom, m_ownTill;
        }

        /// <summary>A gift of the catalogue: price a day in hundredths, days given by default, at least, at most.</summary>
        sealed class Gift
        {
            public int m_id, m_price, m_daysDef, m_daysMin, m_daysMax;
        }

        sealed class Photo
        {
            public int m_id, m_user;
            public byte[] m_png;

            public string file()
            {
                return "p" + m_user + "_" + m_id + ".png";
            }
        }

        static readonly Gift[] s_catalogue =
        {
            new Gift { m_id = 1, m_price = 1000, m_daysDef = 7, m_daysMin = 1, m_daysMax = 30 },
            new Gift { m_id = 2, m_price = 5000, m_daysDef = 7, m_daysMin = 1, m_daysMax = 30 },
            new Gift { m_id = 3, m_price = 20000, m_daysDef = 30, m_daysMin = 7, m_daysMax = 90 },
        };

        /// <summary>Each user's contacts by the other user's id.</summary>
        static readonly Dictionary<int, Dictionary<int, Contact>> s_contacts = new Dictionary<int, Dictionary<int, Contact>>();
        static readonly List<Given> s_awards = new List<Given>();
        static readonly List<Given> s_gifts = new List<Given>();
        static readonly List<Photo> s_photos = new List<Photo>();
        /// <summary>Uploaded avatars (PNG) by user id.</summary>
        static readonly Dictionary<int, byte[]> s_avatars = new Dictionary<int, byte[]>();
        static int s_next = 1;

        public static void register(Hub hub)
        {
            Dispatcher d = hub.m_dispatcher;
            d.proxy("/user/info/short", c => infos(c, "user", (u, n) => n.Add(
                attrs("nick", Wire.urlEncode(u.m_nick), "award_count", of(s_awards, u).Count(), "gift_count", of(s_gifts, u).Count(),
                    "photo_count", s_photos.Count(p => p.m_user == u.m_id), "game_count", u.m_stats.Values.Sum(s => s.Sum()), "stat_count", u.m_stats.Count))));
            d.proxy("/user/info/list", c => infos(c, "user", (u, n) => n.Add(
                attrs("nick", Wire.urlEncode(u.m_nick), "avatar", u.m_avatar, "country", u.m_country, "place_country", u.m_placeCountry,
                    "auth_project", 0, "birthday", u.m_birthday, "gender", u.m_gender, "status", u.m_status,
                    "online", online(c, u), "rating", u.m_rating, "language", u.m_language, "place_language", u.m_placeLanguage, "color", u.m_color))));
            d.proxy("/user/info/common", c => infos(c, "user", (u, n) => n.Add(
                attrs("nick", Wire.urlEncode(u.m_nick), "avatar", u.m_avatar, "birthday", u.m_birthday, "gender", u.m_gender, "status", u.m_status,
                    "online", online(c, u), "rate_fun", u.m_rating, "country", u.m_country, "place_country", u.m_placeCountry,
                    "language", u.m_language, "place_language", u.m_placeLanguage, "color", u.m_color, "reg_project", 0, "auth_project", 0,
                    "register", date(u.m_register), "last_enter", date(u.m_enter), "place_city", u.m_placeCity, "place_city_ru", string.Empty, "place_city_en", string.Empty))));
            d.proxy("/user/info/stat", c => infos(c, "user", (u, n) => n.Add(new XElement("games", u.m_stats.Select(s =>
                Wire.el("game", "id", s.Key, "rate", u.m_rating, "win", s.Value[0], "draw", s.Value[1], "loss", s.Value[2]))))));
            d.proxy("/user/info/personal", c => infos(c, "user", (u, n) => n.Add(
                attrs("name", string.Empty, "address", string.Empty, "hobby", string.Empty, "credo", string.Empty, "meet", string.Empty))));
            d.proxy("/user/award/list", c => infos(c, "users", (u, n) => n.Add(new XElement("awards", of(s_awards, u).Select(a => Wire.el("award", "id", a.m_id))))));
            d.proxy("/user/gift/list", c => infos(c, "users", (u, n) => n.Add(new XElement("gifts", of(s_gifts, u).Select(g => Wire.el("gift", "id", g.m_id))))));
            d.proxy("/user/photo/list", c => infos(c, "users", (u, n) => n.Add(new XElement("photos", s_photos.Where(p => p.m_user == u.m_id).Select(p => Wire.el("photo", "id", p.m_id))))));
            d.proxy("/user/photo/info", photoInfo);
            d.proxy("/user/award/info", c => givenInfo(c, "awards", "award", s_awards));
            d.proxy("/user/gift/info", c => givenInfo(c, "gifts", "gift", s_gifts));
            d.proxy("/user/award/drop", c => drop(c, "award", s_awards));
            d.proxy("/user/gift/drop", c => drop(c, "gift", s_gifts));
            d.proxy("/gift/info", giftInfo);
            d.proxy("/gift/list", c => new[] { new XElement("gifts", s_catalogue.Select(g => Wire.el("gift", "id", g.m_id))) });
            d.proxy("/user/find", find);
            d.server("/chat/contact_list", contactList);
            d.server("/chat/contact_send", contactSend);
        }

        public static void register(WebApplication app, Hub hub)
        {
            app.MapPost("/tools/photo.php", ctx => http(ctx, hub, avatarUpload));
            app.Map("/tools/adduserpic.php", ctx => http(ctx, hub, album));
            app.MapGet("/photos/{dir}/{file}", ctx => http(ctx, hub, avatar));
            app.MapGet("/userpic/{dir}/{file}", ctx => http(ctx, hub, photo));
            app.MapGet("/apple/{**picture}", ctx => http(ctx, hub, (h, c, body) => Blank));
            app.MapPost("/stand-in/award", ctx => http(ctx, hub, (h, c, body) => give(h, c, body, "award", s_awards)));
            app.MapPost("/stand-in/gift", ctx => http(ctx, hub, (h, c, body) => give(h, c, body, "gift", s_gifts)));
        }

        /// <summary>&lt;NODE id=me about="5,9,14"/&gt; (NODE user or users; award, gift, photo lists name the sender
        /// "user") → &lt;users&gt; with one &lt;user id …/&gt; each for the users that exist.</summary>
        static IEnumerable<XElement> infos(Command c, string node, Action<User, XElement> fill)
        {
            c.session();
            XElement users = new XElement("users");
            foreach (string id in (c.attr(node + ".about") ?? string.Empty).Split(','))
            {
                User u = c.m_hub.m_users.find(int.TryParse(id, out int v) ? v : 0);
                if (u != null)
                {
                    XElement n = Wire.el("user", "id", u.m_id);
                    fill(u, n);
                    users.Add(n);
                }
            }
            return new[] { users };
        }

        static XAttribute[] attrs(params object[] pairs)
        {
            return Wire.el("a", pairs).Attributes().ToArray();
        }

        static IEnumerable<Given> of(List<Given> list, User u)
        {
            return list.Where(g => g.m_to == u.m_id);
        }

        static int online(Command c, User u)
        {
            return c.m_hub.m_sessions.ofUser(u.m_id) != null ? 1 : 0;
        }

        static string date(DateTime t)
        {
            return t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>&lt;photos user about=photo id/&gt; → &lt;photos&gt;&lt;photo id title file user/&gt;&lt;/photos&gt;.</summary>
        static IEnumerable<XElement> photoInfo(Command c)
        {
            c.session();
            int id = Wire.toInt(c.m_cmd, "photos.about");
            Photo p = s_photos.Find(x => x.m_id == id) ?? throw new Refused(Errors.Unknown);
            return new[] { new XElement("photos", Wire.el("photo", "id", p.m_id, "title", Wire.urlEncode("Photo " + p.m_id), "file", p.file(), "user", p.m_user)) };
        }

        /// <summary>&lt;awards|gifts user about="ids"/&gt; → one &lt;award|gift id user_id_to user_id_from …/&gt; each.</summary>
        static IEnumerable<XElement> givenInfo(Command c, string nodes, string node, List<Given> list)
        {
            c.session();
            XElement answer = new XElement(nodes);
            foreach (string id in (c.attr(nodes + ".about") ?? string.Empty).Split(','))
            {
                Given g = list.Find(x => x.m_id.ToString(CultureInfo.InvariantCulture) == id);
                if (g != null)
                {
                    answer.Add(Wire.el(node, "id", g.m_id, "user_id_to", g.m_to, "user_id_from", g.m_from, "action_id", 0,
                        "own_from", date(g.m_ownFrom), "own_till", date(g.m_ownTill), "price", g.m_price, "info", string.Empty, node + "_id", g.m_what));
                }
            }
            return new[] { answer };
        }

        /// <summary>&lt;award|gift id user/&gt;: the owner drops it.</summary>
        static IEnumerable<XElement> drop(Command c, string node, List<Given> list)
        {
            User me = c.session().m_user;
            int id = Wire.toInt(c.m_cmd, node + ".id");
            if (Wire.toInt(c.m_cmd, node + ".user") != me.m_id || list.RemoveAll(g => g.m_id == id && g.m_to == me.m_id) == 0)
            {
                throw new Refused(Errors.Unknown);
            }
            return Enumerable.Empty<XElement>();
        }

        /// <summary>&lt;gifts user about="ids"/&gt; → the catalogue gifts asked for.</summary>
        static IEnumerable<XElement> giftInfo(Command c)
        {
            c.session();
            string[] ids = (c.attr("gifts.about") ?? string.Empty).Split(',');
            return new[] { new XElement("gifts", s_catalogue.Where(g => ids.Contains(g.m_id.ToString(CultureInfo.InvariantCulture))).Select(g =>
                Wire.el("gift", "id", g.m_id, "avl_from", 0, "avl_user", 0, "avl_till", 0, "exs_from", 0, "exs_till", 0,
                    "unit", 1, "unit_def", g.m_daysDef, "unit_max", g.m_daysMax, "unit_min", g.m_daysMin, "unit_price", g.m_price))) };
        }

        /// <summary>&lt;user fq nick gender presense country place_country/&gt;, empty filters unset, the nick a part
        /// of the user's (any case) → &lt;users&gt;&lt;user id/&gt;…&lt;/users&gt;, at most 100.</summary>
        static IEnumerable<XElement> find(Command c)
        {
            c.session();
            string nick = Wire.urlDecode(c.attr("user.nick")) ?? string.Empty;
            string gender = c.attr("user.gender"), country = c.attr("user.country"), place = c.attr("user.place_country");
            bool presence = c.attr("user.presense") == "1";
            List<User> found = new List<User>();
            // the store hands out users one by one to a match; this one keeps the matches and asks for more
            c.m_hub.m_users.find(u =>
            {
                if ((u.m_nick ?? string.Empty).Contains(nick, StringComparison.OrdinalIgnoreCase)
                    && (string.IsNullOrEmpty(gender) || gender == u.m_gender.ToString(CultureInfo.InvariantCulture))
                    && (string.IsNullOrEmpty(country) || country == u.m_country.ToString(CultureInfo.InvariantCulture))
                    && (string.IsNullOrEmpty(place) || place == u.m_placeCountry.ToString(CultureInfo.InvariantCulture))
                    && (!presence || online(c, u) == 1))
                {
                    found.Add(u);
                }
                return found.Count >= 100;
            });
            return new[] { new XElement("users", found.Select(u => Wire.el("user", "id", u.m_id))) };
        }

        static Dictionary<int, Contact> contacts(int user)
        {
            if (!s_contacts.TryGetValue(user, out Dictionary<int, Contact> list))
            {
                list = new Dictionary<int, Contact>();
                s_contacts.Add(user, list);
            }
            return list;
        }

        /// <summary>&lt;user id/&gt; of the sender → &lt;contacts&gt;&lt;user id relation ignore/&gt;…&lt;/contacts&gt;.</summary>
        static IEnumerable<XElement> contactList(Command c)
        {
            User me = c.session().m_user;
            return new[] { new XElement("contacts", contacts(me.m_id).Select(p => Wire.el("user", "id", p.Key, "relation", p.Value.m_relation, "ignore", p.Value.m_ignore ? 1 : 0))) };
        }

        /// <summary>&lt;message type user relation ignore text/&gt;: a relation change of the sender towards the user, or a
        /// text to the user (type send). The user hears of it (/chat/contact_message, a text as a user message) unless
        /// the user ignores the sender.</summary>
        static IEnumerable<XElement> contactSend(Command c)
        {
            User me = c.session().m_user;
            XElement m = c.node("message") ?? throw new Refused(Errors.Unknown);
            int type = Wire.toInt(m, "type"), relation = Wire.toInt(m, "relation");
            User to = c.m_hub.m_users.find(Wire.toInt(m, "user"));
            if (to == null || to == me)
            {
                throw new Refused(Errors.Unknown);
            }
            Dictionary<int, Contact> mine = contacts(me.m_id);
            if (!mine.TryGetValue(to.m_id, out Contact contact))
            {
                contact = new Contact();
            }
            if (type == TypeContactAdd || type == TypeContactChange)
            {
                if (relation < RelationNeutral || relation > RelationEnemy)
                {
                    throw new Refused(Errors.Unknown);
                }
                contact.m_relation = relation;
            }
            else if (type == TypeContactDel || type == TypeIgnoreAdd || type == TypeIgnoreDel)
            {
                contact.m_relation = type == TypeContactDel ? 0 : contact.m_relation;
                contact.m_ignore = type == TypeIgnoreAdd || (type != TypeIgnoreDel && contact.m_ignore);
            }
            else if (type != TypeSend || string.IsNullOrEmpty(Wire.attr(m, "text")))
            {
                throw new Refused(Errors.Unknown);
            }
            if (contact.m_relation == 0 && !contact.m_ignore)
            {
                mine.Remove(to.m_id);
            }
            else
            {
                mine[to.m_id] = contact;
            }
            if (!(contacts(to.m_id).TryGetValue(me.m_id, out Contact back) && back.m_ignore))
            {
                notify(c.m_hub, to.m_id, Wire.el("message", "type", type == TypeSend ? TypeUserMessage : type, "sender", me.m_id,
                    "relation", contact.m_relation, "ignore", contact.m_ignore ? 1 : 0, "text", Wire.attr(m, "text") ?? string.Empty));
            }
            return Enumerable.Empty<XElement>();
        }

        /// <summary>Pushes a contact message to the user's session, if the user is logged on.</summary>
        static void notify(Hub hub, int user, XElement message)
        {
            hub.m_sessions.ofUser(user)?.push("/chat/contact_message", message);
        }

        // ---- plain HTTP

        /// <summary>Reads the body and runs the handler under the hub's lock; its answer is text (XML, or not XML for
        /// a refusal), a picture (PNG bytes), or null: nothing there.</summary>
        static async Task http(HttpContext ctx, Hub hub, Func<Hub, HttpContext, byte[], object> handler)
        {
            MemoryStream body = new MemoryStream();
            await ctx.Request.Body.CopyToAsync(body);
            object reply;
            lock (hub.m_sync)
            {
                reply = handler(hub, ctx, body.ToArray());
            }
            Hub.log(ctx.Request.Path + " -> " + (reply is byte[] ? "picture" : reply ?? "404"));
            if (reply is byte[] png)
            {
                ctx.Response.ContentType = "image/png";
                await ctx.Response.Body.WriteAsync(png, 0, png.Length);
            }
            else if (reply is string text)
            {
                ctx.Response.ContentType = "text/xml; charset=utf-8";
                await ctx.Response.WriteAsync(text);
            }
            else
            {
                ctx.Response.StatusCode = 404;
            }
        }

        /// <summary>The user of the session whose key the client puts in the script's URL (key=…).</summary>
        static User ofKey(Hub hub, HttpContext ctx)
        {
            string key = ctx.Request.Query["key"].FirstOrDefault();
            return string.IsNullOrEmpty(key) ? null : hub.m_users.find(u => hub.m_sessions.ofUser(u.m_id)?.m_key == key);
        }

        /// <summary>?SetPhoto&amp;key=…&amp;type=0 with the picture: the user's avatar from now on (avatar 0).</summary>
        static object avatarUpload(Hub hub, HttpContext ctx, byte[] body)
        {
            User u = ofKey(hub, ctx);
            if (u == null || body.Length == 0)
            {
                return Wire.text(Wire.error(Errors.Unknown));
            }
            s_avatars[u.m_id] = body;
            return Wire.text(new XElement("ok"));
        }

        /// <summary>/photos/NN/NNNNNN.jpg, the own avatar (avatar 0) of user NNNNNN: the uploaded one, else blank.</summary>
        static object avatar(Hub hub, HttpContext ctx, byte[] body)
        {
            int user = int.TryParse(Path.GetFileNameWithoutExtension((string)ctx.Request.RouteValues["file"]), out int v) ? v : 0;
            return s_avatars.TryGetValue(user, out byte[] bytes) ? bytes : Blank;
        }

        /// <summary>?AddUserpic&amp;key=…&amp;type=0 with the picture: a new photo in the user's album;
        /// ?DelUserpic&amp;images=ids&amp;key=…: the user's photos of those ids go. A refusal is not XML, which is
        /// how the client's XML request tells a failure.</summary>
        static object album(Hub hub, HttpContext ctx, byte[] body)
        {
            User u = ofKey(hub, ctx);
            if (u != null && ctx.Request.Query.ContainsKey("AddUserpic") && body.Length > 0)
            {
                Photo p = new Photo { m_id = s_next++, m_user = u.m_id, m_png = body };
                s_photos.Add(p);
                return Wire.text(new XElement("ok", Wire.el("photo", "id", p.m_id, "file", p.file())));
            }
            string[] ids = (ctx.Request.Query["images"].FirstOrDefault() ?? string.Empty).Split(',');
            if (u != null && ctx.Request.Query.ContainsKey("DelUserpic")
                && s_photos.RemoveAll(p => p.m_user == u.m_id && ids.Contains(p.m_id.ToString(CultureInfo.InvariantCulture))) > 0)
            {
                return Wire.text(new XElement("ok"));
            }
            return "refused";
        }

        /// <summary>/userpic/NN/pUSER_ID.png: a photo of the album.</summary>
        static object photo(Hub hub, HttpContext ctx, byte[] body)
        {
            string file = (string)ctx.Request.RouteValues["file"];
            Photo p = s_photos.Find(x => x.file() == file);
            return p?.m_png;
        }

        /// <summary>A test's own call: &lt;award|gift user from award_id|gift_id/&gt; gives it the user for a year
        /// (a gift: its catalogue days), and the user hears of it as a user award or user gift.</summary>
        static object give(Hub hub, HttpContext ctx, byte[] body, string node, List<Given> list)
        {
            XElement data = Wire.parse(System.Text.Encoding.UTF8.GetString(body));
            User to = data == null ? null : hub.m_users.find(Wire.toInt(data, "user"));
            int what = data == null ? 0 : Wire.toInt(data, node + "_id");
            Gift gift = s_catalogue.FirstOrDefault(g => g.m_id == what);
            if (to == null || what < 1 || (node == "gift" && gift == null))
            {
                return Wire.text(Wire.error(Errors.Unknown));
            }
            Given given = new Given { m_id = s_next++, m_to = to.m_id, m_from = Wire.toInt(data, "from"), m_what = what, m_ownFrom = DateTime.UtcNow };
            given.m_ownTill = given.m_ownFrom.AddDays(gift == null ? 365 : gift.m_daysDef);
            given.m_price = gift == null ? 0 : gift.m_price * gift.m_daysDef;
            list.Add(given);
            notify(hub, to.m_id, Wire.el("message", "type", node == "gift" ? TypeUserGift : TypeUserAward, "sender", given.m_from,
                "relation", 0, "ignore", 0, "text", string.Empty, node, what, "period", (int)(given.m_ownTill - given.m_ownFrom).TotalDays));
            return Wire.text(new XElement("ok", Wire.el(node, "id", given.m_id)));
        }
    }
}
