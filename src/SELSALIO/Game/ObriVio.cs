/*
 * Answers static questions about games from the registry LGVGameStorage.current.m_games, keyed by
 * game name. Each query checks the name first, so an unknown name yields false, null or "1.0"
 * instead of a missing-key exception.
 */
using SELSALIO.Common;
using SELSALIO.Modules.Prefab;
using UnityEngine;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Game.Common.Data;

namespace SELSALIO.Game
{
    public class ObriVio:LGObject
    {
        public    ObriVio()
        {
        }
        public static bool                                         isSupportedGame(string name)
        {
            return LGVGameStorage.current.m_games.ContainsKey(name);
        }
        public static bool                                   isCasinoGame(string name)
        {
            if(isSupportedGame(name))
                return LGVGameStorage.current.m_games[name].isCasinoGame;
            return false;
        }
        public static bool                                   isOfflineGame(string name)
        {
            if(isSupportedGame(name))
                return LGVGameStorage.current.m_games[name].isOffline;
            return false;
        }
        /// <summary>
        /// Each call returns a fresh adapter from the registry entry, or null for an unknown name.
        /// </summary>
        public static LGGameBase                                   createGame(string name)
        {
            if(! isSupportedGame(name))
                return null;
            return LGVGameStorage.current.m_games[name].getNewGameAdapter();
        }
        public static LGObject                                     createAI(string name)
        {
            if(! isSupportedGame(name))
                return null;
            return null;
        }
        public static string                 serverVersionForGameWithName(string name)
        {
            if(! isSupportedGame(name))
                return "1.0";
            return LGVGameStorage.current.m_games[name].serverVersion;
        }
        public static string                 clientVersionForGameWithName(string name)
        {
            if(! isSupportedGame(name))
                return "1.0";
            return LGVGameStorage.current.m_games[name].clientVersion;
        }
        /// <summary>
        /// Joins server and client versions around a fixed middle part: server "2.1" and client
        /// "1.3" give "2.1,0.0,1.3", and an unknown name gives "1.0,0.0,1.0".
        /// </summary>
        public static string                         versionForGameWithName(string name)
        {
            return serverVersionForGameWithName(name)+",0.0,"+clientVersionForGameWithName(name);
        }
    }
}
