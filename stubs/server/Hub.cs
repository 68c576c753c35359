// Plain stand-in for the game server: the state of the process (users, sessions, commands) under one lock.
using System;
using System.Globalization;

namespace GameServer
{
    public sealed class Hub
    {
        /// <summary>Every command runs under this lock; sockets only queue their bytes while it is held.</summary>
        public readonly object m_sync = new object();
        public readonly UserStore m_users = new UserStore();
        public readonly SessionStore m_sessions = new SessionStore();
        public readonly TableStore m_tables = new TableStore();
        public readonly Dispatcher m_dispatcher;
        /// <summary>host:port the server listens on; the locator names it for the proxy CGI and the socket.</summary>
        public string m_address;

        public Hub()
        {
            m_dispatcher = new Dispatcher(this);
            SessionCommands.register(this);
            LobbyCommands.register(this);
            CasinoCommands.register(this);
            UserCommands.register(this);
            GameCommands.register(this);
            ChatCommands.register(this);
        }

        public static void log(string msg)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + msg);
        }
    }
}
