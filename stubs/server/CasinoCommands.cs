// Plain stand-in for the game server: the casino tables (the slot machines). One player a table: its entry
// (client_ready, context, waiter_to_player, game_ready; the lobby's table echoes the convention), then rounds of
// turns: the server offers a turn (turn_offer), the client makes it (turn_make: a spin, the gamble, the dragon
// bonus), the server pushes what the turn gave (turn_make) and the balance it changed. The server only draws: where
// the reels stop, the gamble's card, a strike's damage and luck. What a spin wins is the client's own result: the
// client's slot classes (SlotModel, SlotSpinResult) on the machine data the client has; the gamble and the dragon
// draw as the client's local versions (SlotGamble, SlotBonusZmeiLocal) do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SELSALIO.Game.Slots;

namespace GameServer
{
    public static class CasinoCommands
    {
        /// <summary>The client's text errors.error9001005: the balance does not cover the bet.</summary>
        const int NoMoney = 9001005;
        const int Gamble = 2;
        const int Dragon = 16;

        static readonly Dictionary<string, Table> s_tables = new Dictionary<string, Table>();
        /// <summary>Numbers the next draws take (a test's own /casino/draws); then the server draws at random.</summary>
        static readonly Queue<int> s_draws = new Queue<int>();
        static readonly Random s_random = new Random();

        public static void register(Hub hub)
        {
            Dispatcher d = hub.m_dispatcher;
            // the machines whose data the client has
            foreach (string handle in new[] { "slots_bogatyrs", "slots_gnomes" }.Where(h => UnityEngine.Resources.Load("xml/games/" + h + "/" + h + "_model") != null))
            {
                string t = "/" + handle + "/*/*/";
                d.server(t + "client_ready", clientReady);
                d.server(t + "context", context);
                d.server(t + "waiter_to_player", waiterToPlayer);
                d.server(t + "game_ready", gameReady);
                d.server(t + "turn_make", turnMake);
            }
            d.server("/casino/draws", draws);
        }

        /// <summary>A casino table: its one player, the machine (the client's model of the game) and the game
        /// the player is in: none, the gamble (2) or the dragon (16).</summary>
        sealed class Table
        {
            public readonly string m_path;
            public readonly string[] m_parts;
            public readonly Machine m_machine;
            public int m_game;
            /// <summary>The last spin's win, in points: what the gamble stakes.</summary>
            public int m_win;
            public int m_bet;
            public int m_stake;
            public readonly List<string> m_cards = new List<string>();
            public int m_damage;
            public int m_points;
            public readonly bool[] m_heads = new bool[3];

            public Table(string path)
            {
                m_path = path;
                m_parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
                m_machine = new Machine(m_parts[0]);
            }
        }

        /// <summary>The client's slot model, with the coin and line group of the turn set without the client's
        /// saved preferences.</summary>
        sealed class Machine : SlotModel
        {
            public Machine(string handle) : base(handle)
            {
            }

            public void use(int group, int coin)
            {
                m_groupCurrent = group;
                m_coinCurrent = coin;
            }
        }

        static Table table(Command c)
        {
            string path = Wire.attr(c.m_cmd, "path");
            path = path.Substring(0, path.LastIndexOf('/'));
            if (!s_tables.TryGetValue(path, out Table t))
            {
                t = new Table(path);
                s_tables.Add(path, t);
            }
            return t;
        }

        static int draw(int count)
        {
            return s_draws.Count > 0 ? s_draws.Dequeue() % count : s_random.Next(count);
        }

        /// <summary>&lt;draws values="3,0,7"/&gt;: the next draws, in order.</summary>
        static IEnumerable<XElement> draws(Command c)
        {
            foreach (string v in (c.attr("draws.values") ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                s_draws.Enqueue(int.Parse(v));
            }
            return Enumerable.Empty<XElement>();
        }

        /// <summary>The sender plays (intention 1) and, no convention being sent, applies the machine's own.</summary>
        static IEnumerable<XElement> clientReady(Command c)
        {
            table(c);
            return new[] { Wire.el("user", "id", c.session().m_user.m_id, "game_id", 1, "game_version", "1.2", "intention", 1) };
        }

        /// <summary>The table of one seat, the sender's: the casino seats its player at once.</summary>
        static IEnumerable<XElement> context(Command c)
        {
            Table t = table(c);
            XElement data = Wire.el("table", "id", t.m_parts[2], "room", t.m_parts[1], "handle", t.m_parts[0], "game_id", 1,
                "bet", 0, "fee", 0, "turn_time", 0, "game_time", 0, "places", 1, "private", 0, "observe", 0);
            data.Add(users(c));
            return new[] { data };
        }

        static IEnumerable<XElement> waiterToPlayer(Command c)
        {
            return new[] { new XElement("table", users(c)) };
        }

        static XElement users(Command c)
        {
            return new XElement("users", Wire.el("user", "id", c.session().m_user.m_id, "places", 1));
        }

        /// <summary>The round begins: the player is offered a spin.</summary>
        static IEnumerable<XElement> gameReady(Command c)
        {
            Table t = table(c);
            offer(c, t, Wire.el("turn", "actions", "bet"));
            return Enumerable.Empty<XElement>();
        }

        /// <summary>&lt;turn action place [coins suit]/&gt;: "bet" spins; "2" starts the gamble, "deal" and "exit" play
        /// it; "16" starts the dragon, "1".."3" strike a head, "end" leaves it.</summary>
        static IEnumerable<XElement> turnMake(Command c)
        {
            Table t = table(c);
            string action = c.attr("turn.action") ?? string.Empty;
            if (t.m_game == Dragon)
            {
                strike(c, t, action);
            }
            else if (t.m_game == Gamble)
            {
                gamble(c, t, action);
            }
            else if (action == "bet")
            {
                spin(c, t);
            }
            else if (action == Gamble.ToString() && t.m_win > 0)
            {
                t.m_game = Gamble;
                t.m_stake = t.m_win;
                t.m_cards.Clear();
                offerGamble(c, t);
            }
            else if (action == Dragon.ToString() && t.m_machine.isActionBonus(Dragon))
            {
                t.m_machine.actionsReset();
                t.m_game = Dragon;
                t.m_damage = t.m_points = 0;
                Array.Fill(t.m_heads, true);
                offerDragon(c, t);
            }
            else
            {
                throw new Refused(Errors.Unknown);
            }
            return Enumerable.Empty<XElement>();
        }

        /// <summary>coins "coin,1:lines": the coin and the line group of that many lines. The reels stop where the
        /// server draws; the client's SlotSpinResult says what the window wins.</summary>
        static void spin(Command c, Table t)
        {
            Machine m = t.m_machine;
            string[] coins = (c.attr("turn.coins") ?? string.Empty).Split(':', ',');
            SlotGroup group = coins.Length == 3 ? m.groupList().FirstOrDefault(g => g.positions().Count.ToString() == coins[2]) : null;
            if (group == null || !int.TryParse(coins[0], out int coin) || coin < 1 || coin > m.coinCount())
            {
                throw new Refused(Errors.Unknown);
            }
            m.use(group.id(), coin);
            User u = c.session().m_user;
            t.m_bet = m.betCurrent();
            if (u.m_balance < t.m_bet * 100L)
            {
                throw new Refused(NoMoney);
            }

            SlotSpinResult r = new SlotSpinResult(m);
            for (int x = 1; x <= m.reelCount(); x++)
            {
                SlotReel reel = m.reel(x);
                int start = draw(reel.symbolCount());
                r.reelAdd(x, Enumerable.Range(start, reel.window()).Select(i => reel.symbol(i % reel.symbolCount())).ToList());
            }
            r.combinationCalculation();
            t.m_win = r.win();
            u.m_balance += (t.m_win - t.m_bet) * 100L;

            XElement combinations = new XElement("combinations");
            for (int i = 0; i < r.combinationCount(); i++)
            {
                SlotSpinResultComb rc = r.combination(i);
                combinations.Add(Wire.el("combination", "id", rc.id(), "position", rc.position(), "cells", string.Join(",", rc.cells()),
                    "bet", rc.bet(), "win", rc.win(), "freespin", rc.freespin(), "bonus", rc.isBonus() ? 1 : 0, "win_round", rc.winRound()));
            }
            string cells = string.Join(",", Enumerable.Range(1, m.windowCount()).Select(k => k + ":" + r.symbol(k)));
            made(c, t, new XElement("turn", Wire.el("window", "cells", cells),
                new XElement("rounds", new XElement("round", combinations))));

            // A bonus won is played before the next spin; a win may be gambled.
            m.actionsSet(r.bonus().Select(b => b.ToString()).ToArray());
            offer(c, t, Wire.el("turn", "actions", r.bonus().Count > 0 ? string.Join(",", r.bonus()) : t.m_win > 0 ? "bet," + Gamble : "bet"));
        }

        /// <summary>"deal" with suit 1 (black) or 3 (red) against a card drawn from 52 (suits of 13: 1, 2 black,
        /// 3, 4 red): the stake doubles or is lost; "exit" takes it.</summary>
        static void gamble(Command c, Table t, string action)
        {
            User u = c.session().m_user;
            XElement turn;
            if (action == "deal")
            {
                int card = 1 + draw(52);
                bool red = (card - 1) / 13 >= 2;
                bool redPicked = (int.TryParse(c.attr("turn.suit"), out int suit) ? suit : 0) >= 3;
                int stake = red == redPicked ? t.m_stake * 2 : 0;
                u.m_balance += (stake - t.m_stake) * 100L;
                t.m_stake = stake;
                t.m_cards.Add(card.ToString());
                turn = Wire.el("turn", "action", "deal", "card", card, "win", stake);
            }
            else if (action == "exit")
            {
                turn = Wire.el("turn", "action", "exit", "win", t.m_stake);
                t.m_stake = 0;
            }
            else
            {
                throw new Refused(Errors.Unknown);
            }
            t.m_win = t.m_stake;
            made(c, t, new XElement("turn", Wire.el("bonus", "id", Gamble).addNode(turn)));
            if (t.m_stake > 0)
            {
                offerGamble(c, t);
                return;
            }
            t.m_game = 0;
            offer(c, t, Wire.el("turn", "actions", "bet"));
        }

        /// <summary>A strike at head 1..3 as the local dragon plays it: damage grows by 7..46, half the strikes
        /// kill, a kill pays 1 or 2 bets; three kills add 20 bets, 100 damage loses all. "end" takes the points.</summary>
        static void strike(Command c, Table t, string action)
        {
            XElement turn;
            bool end;
            if (action == "end")
            {
                end = true;
                turn = Wire.el("turn", "action", "end", "win", t.m_points, "game", "end");
            }
            else
            {
                int head = int.TryParse(action, out int h) && h >= 1 && h <= 3 && t.m_heads[h - 1] ? h : throw new Refused(Errors.Unknown);
                t.m_damage += 7 + draw(40);
                bool kill = draw(2) == 1;
                if (kill)
                {
                    t.m_heads[head - 1] = false;
                    t.m_points += (1 + draw(2)) * t.m_bet;
                }
                bool won = t.m_heads.All(alive => !alive);
                end = won || t.m_damage >= 100;
                t.m_points = t.m_damage >= 100 ? 0 : won ? t.m_points + 20 * t.m_bet : t.m_points;
                turn = Wire.el("turn", "action", head, "result", kill ? 1 : 0, "damage", t.m_damage, "win", t.m_points, "game", end ? "end" : string.Empty);
            }
            if (end)
            {
                c.session().m_user.m_balance += t.m_points * 100L;
                t.m_game = 0;
                t.m_win = 0;
            }
            made(c, t, new XElement("turn", Wire.el("bonus", "id", Dragon).addNode(turn)));
            if (end)
            {
                offer(c, t, Wire.el("turn", "actions", "bet"));
            }
            else
            {
                offerDragon(c, t);
            }
        }

        static void offerGamble(Command c, Table t)
        {
            string actions = t.m_cards.Count == 0 ? "deal" : t.m_cards.Count < 8 ? "deal,exit" : "exit";
            offer(c, t, Wire.el("bonus", "id", Gamble).addNode(Wire.el("turn", "actions", actions, "history", string.Join(",", t.m_cards), "bet", t.m_stake)));
        }

        static void offerDragon(Command c, Table t)
        {
            string actions = string.Join(",", Enumerable.Range(1, 3).Where(h => t.m_heads[h - 1]));
            string history = string.Join(",", t.m_heads.Select(alive => alive ? "1" : "0"));
            offer(c, t, Wire.el("bonus", "id", Dragon).addNode(Wire.el("turn", "actions", actions, "win", t.m_points,
                "damage", t.m_damage, "all", 20 * t.m_bet, "history", history)));
        }

        /// <summary>turn_offer to the player: the place's game (the win at stake) and what is offered, a turn
        /// (actions) or a bonus game's turn.</summary>
        static void offer(Command c, Table t, XElement what)
        {
            c.session().push(t.m_path + "/turn_offer", new XElement("users", player(c, t, what)));
        }

        /// <summary>turn_make: what the player's turn gave, then the balance it changed.</summary>
        static void made(Command c, Table t, XElement turn)
        {
            Session s = c.session();
            s.push(t.m_path + "/turn_make", player(c, t, turn));
            s.push("/bankerfun/balance_update", Wire.el("user", "id", s.m_user.m_id, "balance", Wire.balanceEncode(s.m_user.m_balance, s.m_key)));
        }

        static XElement player(Command c, Table t, XElement what)
        {
            XElement game = Wire.el("game", "win", t.m_game == Gamble ? t.m_stake : t.m_win, "freeround", 0, "allround", 0, "winround", 0, "mult", 1);
            return Wire.el("user", "id", c.session().m_user.m_id).addNode(Wire.el("place", "id", 1).addNode(game).addNode(what));
        }

        static XElement addNode(this XElement e, XElement child)
        {
            e.Add(child);
            return e;
        }
    }
}
