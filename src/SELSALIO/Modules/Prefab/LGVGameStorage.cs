/*
 * Indexes the inspector-assigned game descriptions by lower-cased name when awake is called;
 * m_games stays null before that.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SELSALIO.Modules.Prefab
{
    public class LGVGameStorage : MonoBehaviour
    {
        public Dictionary <string, LGGameDescription>    m_games;

        [SerializeField]
        public LGGameDescription[] games;

        public static LGVGameStorage current;

        public void awake()
        {
            m_games = new Dictionary<string, LGGameDescription>();
            // Add throws if two names match ignoring case.
            foreach (LGGameDescription game in games)
                m_games.Add(game.gameName.ToLower(), game);
        }
    }
}
