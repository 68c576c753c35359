// Plain stand-in for the game server: a game at a table of the card and board rooms. Entering
// (client_ready, context), the seats (waiter_to_player, waiter_to_watcher, watcher_to_player, player_to_watcher), a
// game's start (game_ready, then game_offer, game_accept, game_begin) and its end (game_end); these games are
// distributed (their clients run the rules), so the server relays their packets to every client of the table, the
// sender too (game), draws numbers and shuffles (random, shuffle), keeps the state a late client loads (save, load)
// and runs the players' votes (voting_request, voting_accept, voting_decline, voting_drop, voting_close). It knows
// no game's rules: a game ends by the players' vote and settles with the results the vote carried.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace GameServer
{
    public static class GameCommands
    {
        /// <summary>The client's LGMError codes for a vote refused: one is running, none is, the sender has no say.</summary>
        const int VotingAlreadyActivated = 21004;
        const int VotingNotActivated = 21006;
        const int VotingNotInvolved = 21007;

        /// <summary>What the server keeps of a table's game beside the table itself.</summary>
        sealed class Play
        {
            /// <summary>Seated players who asked for a game (game_ready); they stay ready from game to game.</summary>
            public readonly HashSet<int> m_ready = new HashSet<int>();
            /// <summary>Players who accepted the game offered; null while none is offered.</summary>
            public HashSet<int> m_accepted;
            public bool m_running;
            /// <summary>The last state a player saved (&lt;data&gt;…&lt;/data&gt;) and its number.</summary>
            public XElement m_saved;
            public int m_saveId;
            public Vote m_vote;
        }

        /// <summary>A vote: who asked, on what (&lt;data subject&gt;results&lt;/data&gt;), who has yet to answer.</summary>
        sealed class Vote
        {
            public int m_requester;
            public XElement m_data;
            public HashSet<int> m_waiting;
        }

        static readonly Dictionary<Table, Play> s_plays = new Dictionary<Table, Play>();

        /// <summary>The verbs of every table of the rooms but the slot machines' (casino tables, CasinoCommands);
        /// apply_convention is the lobby's (LobbyCommands).</summary>
        public static void register(Hub hub)
        {
            Dispatcher d = hub.m_dispatcher;
            foreach (string handle in hub.m_tables.rooms().Select(r => r.m_handle).Where(h => !h.StartsWith("slots_")).Distinct())
            {
                string t = "/" + handle + "/*/*/";
                d.server(t + "client_ready", clientReady);
                d.server(t + "context", context);
                d.server(t + "waiter_to_player", waiterToPlayer);
                d.server(t + "waiter_to_watcher", waiterToWatcher);
                d.server(t + "watcher_to_player", watcherToPlayer);
                d.server(t + "player_to_watcher", playerToWatcher);
                d.server(t + "game_ready", gameReady);
                d.server(t + "game_accept", gameAccept);
                d.server(t + "game", game);
                d.server(t + "random", random);
                d.server(t + "shuffle", shuffle);
                d.server(t + "save", save);
                d.server(t + "load", load);
                d.server(t + "voting_request", votingRequest);
                d.server(t + "voting_accept", votingAccept);
                d.server(t + "voting_decline", votingDecline);
                d.server(t + "voting_drop", votingDrop);
            }
        }

        /// <summary>The table a command's path names ("/handle/room/id/verb"), with the sender at it.</summary>
        static Table table(Command c, out int user)
        {
            string path = c.attr("path");
            Table t = c.m_hub.m_tables.table(path.Substring(0, path.LastIndexOf('/')));
            user = c.session().m_user.m_id;
            if (t == null || !t.users().Contains(user))
            {
                throw new Refused(Errors.Unknown);
            }
            return t;
        }

        /// <summary>The table, with the sender in one of its seats.</summary>
        static Table seated(Command c, out int user)
        {
            Table t = table(c, out user);
            return t.m_seats.Contains(user) ? t : throw new Refused(Errors.Unknown);
        }

        static Play play(Table t)
        {
            if (!s_plays.TryGetValue(t, out Play p))
            {
                p = new Play();
                s_plays.Add(t, p);
            }
            return p;
        }

        static IEnumerable<int> players(Table t)
        {
            return t.m_seats.Where(u => u > 0);
        }

        /// <summary>&lt;table&gt;/verb with copies of the nodes, to each user given.</summary>
        static void push(Hub hub, Table t, string verb, IEnumerable<int> to, params XElement[] nodes)
        {
            foreach (int user in to.ToList())
            {
                hub.m_sessions.ofUser(user)?.push(t.path() + "/" + verb, nodes.Select(n => new XElement(n)).ToArray());
            }
        }

        /// <summary>The table as the game reads it (context, seat changes): the lobby's table with the convention as
        /// its creator applied it.</summary>
        static XElement xml(Table t)
        {
            XElement x = t.xml();
            x.Element("convention")?.Remove();
            if (t.m_convention != null)
            {
                x.AddFirst(new XElement(t.m_convention));
            }
            return x;
        }

        /// <summary>→ &lt;user id game_id game_version intention/&gt; (1 sits down, 2 watches) [+ the convention].</summary>
        static IEnumerable<XElement> clientReady(Command c)
        {
            Table t = table(c, out int user);
            XElement u = Wire.el("user", "id", user, "game_id", t.m_gameId, "game_version", "1.2", "intention", t.m_watchers.Contains(user) ? 2 : 1);
            return t.m_convention == null ? new[] { u } : new[] { u, new XElement(t.m_convention) };
        }

        static IEnumerable<XElement> context(Command c)
        {
            return new[] { xml(table(c, out _)) };
        }

        /// <summary>&lt;place pid/&gt;: the index of seat pid (1..), of the first free one for -1; refused when it is not free.</summary>
        static int seat(Table t, Command c)
        {
            int pid = Wire.toInt(c.m_cmd, "place.pid");
            int i = pid > 0 ? pid - 1 : Array.IndexOf(t.m_seats, 0);
            return i >= 0 && i < t.m_seats.Length && t.m_seats[i] == 0 ? i : throw new Refused(Errors.Unknown);
        }

        /// <summary>A waiter sits down → &lt;user id places/&gt;. Everyone at the table is told first (table_update
        /// waiter_del, player_add), the sender before the reply: its client looks its seat up in the table.</summary>
        static IEnumerable<XElement> waiterToPlayer(Command c)
        {
            Table t = table(c, out int user);
            if (!t.m_waiters.Contains(user))
            {
                throw new Refused(Errors.Unknown);
            }
            int i = seat(t, c);
            t.m_waiters.Remove(user);
            t.m_seats[i] = user;
            XElement who = Wire.el("user", "id", user, "places", i + 1);
            XElement[] update = { new XElement("waiter_del", Wire.el("user", "id", user)), new XElement("player_add", who) };
            push(c.m_hub, t, "table_update", t.users().Where(u => u != user), update);
            c.session().pushAhead(t.path() + "/table_update", update);
            LobbyCommands.changed(c.m_hub, t, c.m_session);
            return new[] { new XElement(who) };
        }

        /// <summary>A waiter watches → the table; one who joined to watch watches already.</summary>
        static IEnumerable<XElement> waiterToWatcher(Command c)
        {
            Table t = table(c, out int user);
            if (t.m_waiters.Contains(user) && t.m_observe)
            {
                t.m_waiters.Remove(user);
                t.m_watchers.Add(user);
                moved(c, t, user, new XElement("waiter_del", Wire.el("user", "id", user)), new XElement("watcher_add", Wire.el("user", "id", user)));
            }
            return t.m_watchers.Contains(user) ? new[] { xml(t) } : throw new Refused(Errors.Unknown);
        }

        /// <summary>&lt;place pid/&gt;: a watcher sits down → the table.</summary>
        static IEnumerable<XElement> watcherToPlayer(Command c)
        {
            Table t = table(c, out int user);
            if (!t.m_watchers.Contains(user))
            {
                throw new Refused(Errors.Unknown);
            }
            int i = seat(t, c);
            t.m_watchers.Remove(user);
            t.m_seats[i] = user;
            moved(c, t, user, new XElement("watcher_del", Wire.el("user", "id", user)), new XElement("player_add", Wire.el("user", "id", user, "places", i + 1)));
            return new[] { xml(t) };
        }

        /// <summary>A player gets up to watch → the table; a game it was in ends as left, and it reads the end first.</summary>
        static IEnumerable<XElement> playerToWatcher(Command c)
        {
            Table t = seated(c, out int user);
            int i = Array.IndexOf(t.m_seats, user);
            leaving(c.m_hub, t, user, c.m_session);
            t.m_seats[i] = 0;
            t.m_watchers.Add(user);
            moved(c, t, user, new XElement("player_del", Wire.el("user", "id", user, "places", i + 1)), new XElement("watcher_add", Wire.el("user", "id", user)));
            return new[] { xml(t) };
        }

        /// <summary>The others at the table are told of the sender's move (the sender reads the table in its reply).</summary>
        static void moved(Command c, Table t, int user, params XElement[] update)
        {
            push(c.m_hub, t, "table_update", t.users().Where(u => u != user), update);
            LobbyCommands.changed(c.m_hub, t, c.m_session);
        }

        /// <summary>A player wants a game; one is offered once every seat holds a player who wants one.</summary>
        static IEnumerable<XElement> gameReady(Command c)
        {
            Table t = seated(c, out int user);
            play(t).m_ready.Add(user);
            offer(c.m_hub, t);
            return Enumerable.Empty<XElement>();
        }

        static void offer(Hub hub, Table t)
        {
            Play p = play(t);
            if (p.m_running || p.m_accepted != null || t.m_seats.Any(u => u == 0 || !p.m_ready.Contains(u)))
            {
                return;
            }
            p.m_accepted = new HashSet<int>();
            t.m_state = "game_wait";
            push(hub, t, "game_offer", players(t));
        }

        /// <summary>A player accepts the game offered; everyone at the table sees it (game_accept &lt;user id/&gt;),
        /// and the game begins (game_begin) once all players accepted.</summary>
        static IEnumerable<XElement> gameAccept(Command c)
        {
            Table t = seated(c, out int user);
            Play p = play(t);
            if (p.m_accepted == null)
            {
                throw new Refused(Errors.Unknown);
            }
            p.m_accepted.Add(user);
            push(c.m_hub, t, "game_accept", t.users(), Wire.el("user", "id", user));
            if (players(t).All(p.m_accepted.Contains))
            {
                p.m_accepted = null;
                p.m_running = true;
                p.m_saved = null;
                t.m_state = "round_run";
                push(c.m_hub, t, "game_begin", t.users());
            }
            return Enumerable.Empty<XElement>();
        }

        /// <summary>&lt;data&gt;packet&lt;/data&gt; goes to every client of the table, the sender too: the clients apply a
        /// move when it comes back, so all apply the moves in one order.</summary>
        static IEnumerable<XElement> game(Command c)
        {
            Table t = table(c, out _);
            XElement data = c.node("data") ?? throw new Refused(Errors.Unknown);
            push(c.m_hub, t, "game", t.users(), data);
            return Enumerable.Empty<XElement>();
        }

        /// <summary>&lt;data size max/&gt; → &lt;data array="n,n,…"/&gt;: size numbers, each below max.</summary>
        static IEnumerable<XElement> random(Command c)
        {
            seated(c, out _);
            int size = Wire.toInt(c.m_cmd, "data.size");
            int max = Wire.toInt(c.m_cmd, "data.max");
            if (size < 1 || size > 1000 || max < 1)
            {
                throw new Refused(Errors.Unknown);
            }
            return new[] { Wire.el("data", "array", string.Join(",", Enumerable.Range(0, size).Select(_ => RandomNumberGenerator.GetInt32(max)))) };
        }

        /// <summary>&lt;data size/&gt; → &lt;data array/&gt;: 0..size-1 in an order the server draws.</summary>
        static IEnumerable<XElement> shuffle(Command c)
        {
            seated(c, out _);
            int size = Wire.toInt(c.m_cmd, "data.size");
            if (size < 1 || size > 1000)
            {
                throw new Refused(Errors.Unknown);
            }
            int[] order = Enumerable.Range(0, size).ToArray();
            RandomNumberGenerator.Shuffle(order.AsSpan());
            return new[] { Wire.el("data", "array", string.Join(",", order)) };
        }

        /// <summary>&lt;data&gt;state&lt;/data&gt;: kept as the table's state; everyone at the table learns its number
        /// (save &lt;data id/&gt;), and a client behind loads it.</summary>
        static IEnumerable<XElement> save(Command c)
        {
            Table t = seated(c, out _);
            Play p = play(t);
            p.m_saved = new XElement(c.node("data") ?? throw new Refused(Errors.Unknown));
            p.m_saveId++;
            push(c.m_hub, t, "save", t.users(), Wire.el("data", "id", p.m_saveId));
            return Enumerable.Empty<XElement>();
        }

        /// <summary>→ the state last saved (&lt;data/&gt; when none is).</summary>
        static IEnumerable<XElement> load(Command c)
        {
            Play p = play(table(c, out _));
            return new[] { p.m_saved == null ? new XElement("data") : new XElement(p.m_saved) };
        }

        /// <summary>&lt;data subject&gt;results&lt;/data&gt; from a player of the running game: the other players are asked
        /// (voting_request &lt;user id=asker&gt;data&lt;/user&gt;); a player a drop vote is about has no say.</summary>
        static IEnumerable<XElement> votingRequest(Command c)
        {
            Table t = seated(c, out int user);
            Play p = play(t);
            XElement data = c.node("data");
            if (!p.m_running || data == null)
            {
                throw new Refused(Errors.Unknown);
            }
            if (p.m_vote != null)
            {
                throw new Refused(VotingAlreadyActivated);
            }
            string subject = (Wire.attr(data, "subject") ?? string.Empty).ToLowerInvariant();
            int dropped = subject == "player_drop" ? Wire.toInt(data, "user.id")
                : subject == "place_drop" ? t.m_seats.ElementAtOrDefault(Wire.toInt(data, "place.id") - 1) : 0;
            p.m_vote = new Vote { m_requester = user, m_data = new XElement(data), m_waiting = new HashSet<int>(players(t).Where(u => u != user && u != dropped)) };
            push(c.m_hub, t, "voting_request", p.m_vote.m_waiting, Wire.el("user", "id", user).add(data));
            if (p.m_vote.m_waiting.Count == 0)
            {
                close(c.m_hub, t, 1);
            }
            return Enumerable.Empty<XElement>();
        }

        /// <summary>The vote the sender has yet to answer.</summary>
        static Vote asked(Command c, out Table t, out int user)
        {
            t = seated(c, out user);
            Vote v = play(t).m_vote ?? throw new Refused(VotingNotActivated);
            return v.m_waiting.Remove(user) ? v : throw new Refused(VotingNotInvolved);
        }

        /// <summary>The other players see the answer; the vote passes when all said yes.</summary>
        static IEnumerable<XElement> votingAccept(Command c)
        {
            Vote v = asked(c, out Table t, out int user);
            push(c.m_hub, t, "voting_accept", players(t).Where(u => u != user), Wire.el("user", "id", user));
            if (v.m_waiting.Count == 0)
            {
                close(c.m_hub, t, 1);
            }
            return Enumerable.Empty<XElement>();
        }

        /// <summary>One no fails the vote.</summary>
        static IEnumerable<XElement> votingDecline(Command c)
        {
            asked(c, out Table t, out int user);
            push(c.m_hub, t, "voting_decline", players(t).Where(u => u != user), Wire.el("user", "id", user));
            close(c.m_hub, t, 0);
            return Enumerable.Empty<XElement>();
        }

        /// <summary>The asker takes the vote back; it ends with no result.</summary>
        static IEnumerable<XElement> votingDrop(Command c)
        {
            Table t = seated(c, out int user);
            Play p = play(t);
            if (p.m_vote == null || p.m_vote.m_requester != user)
            {
                throw new Refused(p.m_vote == null ? VotingNotActivated : VotingNotInvolved);
            }
            p.m_vote = null;
            push(c.m_hub, t, "voting_drop", players(t).Where(u => u != user));
            return Enumerable.Empty<XElement>();
        }

        /// <summary>voting_close &lt;data result/&gt; to the players; a passed vote on a draw, a surrender or the end of
        /// the game ends it.</summary>
        static void close(Hub hub, Table t, int result)
        {
            Play p = play(t);
            Vote v = p.m_vote;
            p.m_vote = null;
            push(hub, t, "voting_close", players(t), Wire.el("data", "result", result));
            string subject = Wire.attr(v.m_data, "subject").ToLowerInvariant();
            // no client answers the vote that begins the next round: the server asks it and closes it itself
            if (result == 1 && subject == "round_end")
            {
                push(hub, t, "voting_request", players(t), new XElement("server", Wire.el("data", "subject", "round_begin")));
                push(hub, t, "voting_close", players(t), Wire.el("data", "result", 1));
            }
            if (result != 1 || (subject != "finish" && subject != "draw" && subject != "surrender"))
            {
                return;
            }
            int[] all = players(t).ToArray();
            int bet = t.m_bet;
            if (subject == "finish")
            {
                // what each player wins as the vote's results say (the pot share), less the bet
                Dictionary<int, int> wins = v.m_data.Descendants("user").GroupBy(u => Wire.toInt(u, "id")).ToDictionary(g => g.Key, g => Wire.toInt(g.First(), "win"));
                end(hub, t, all.ToDictionary(u => u, u => (wins.TryGetValue(u, out int w) ? w : 0) - bet), 0, null);
            }
            else if (subject == "draw")
            {
                end(hub, t, all.ToDictionary(u => u, u => 0), 0, null);
            }
            else
            {
                int loser = t.m_seats.ElementAtOrDefault(Wire.toInt(v.m_data, "result.surrender") - 1);
                end(hub, t, forfeit(all, loser, bet), loser, "surrender");
            }
        }

        /// <summary>The loser's bet goes to the others in equal parts.</summary>
        static Dictionary<int, int> forfeit(int[] all, int loser, int bet)
        {
            int others = all.Count(u => u != loser);
            return all.ToDictionary(u => u, u => u == loser ? -bet : others > 0 ? bet / others : 0);
        }

        /// <summary>The game ends: each player's result (cash in hundredths, the fee taken from a gain; win, lose, draw,
        /// or leave), the rating and money it moves (balance_update), game_end &lt;users&gt;&lt;user id&gt;&lt;result cash
        /// rate_before rate_after result reason/&gt;&lt;/user&gt;&lt;/users&gt; to everyone at the table; then a new game is offered.
        /// A loser by surrender is lose with that reason; one who left is leave. The session ahead (the one who got up)
        /// reads the end before its command's reply.</summary>
        static void end(Hub hub, Table t, Dictionary<int, int> cash, int loser, string reason, Session ahead = null)
        {
            Play p = play(t);
            p.m_running = false;
            p.m_vote = null;
            t.m_state = "user_wait";
            XElement users = new XElement("users");
            foreach (KeyValuePair<int, int> r in cash)
            {
                int money = r.Value > 0 ? r.Value - r.Value * t.m_fee / 100 : r.Value;
                string result = r.Key == loser && reason == null ? "leave" : money > 0 ? "win" : money < 0 ? "lose" : "draw";
                User u = hub.m_users.find(r.Key);
                int before = u.m_rating;
                u.m_rating += Math.Sign(money);
                u.m_balance += money;
                if (!u.m_stats.TryGetValue(t.m_gameId, out int[] stat))
                {
                    u.m_stats.Add(t.m_gameId, stat = new int[3]);
                }
                stat[money > 0 ? 0 : money == 0 ? 1 : 2]++;
                users.Add(Wire.el("user", "id", r.Key).add(Wire.el("result", "cash", money, "rate_before", before, "rate_after", u.m_rating,
                    "result", result, "reason", r.Key == loser ? reason ?? string.Empty : string.Empty)));
                Session s = hub.m_sessions.ofUser(r.Key);
                s?.push("/bankerfun/balance_update", Wire.el("user", "id", r.Key, "balance", Wire.balanceEncode(u.m_balance, s.m_key)));
            }
            push(hub, t, "game_end", t.users().Where(u => u != ahead?.m_user.m_id), users);
            ahead?.pushAhead(t.path() + "/game_end", users);
            offer(hub, t);
        }

        /// <summary>The user leaves its seat (to watch, or the table): it wants no more games, an offer open fails, and
        /// a game running ends with the user as the one who left (its bet to the others).</summary>
        public static void leaving(Hub hub, Table t, int user, Session ahead = null)
        {
            if (!s_plays.TryGetValue(t, out Play p) || !t.m_seats.Contains(user))
            {
                return;
            }
            p.m_ready.Remove(user);
            p.m_accepted = null;
            if (p.m_running)
            {
                end(hub, t, forfeit(players(t).ToArray(), user, t.m_bet), user, null, ahead);
            }
        }

        static XElement add(this XElement e, XElement child)
        {
            e.Add(new XElement(child));
            return e;
        }
    }
}
