/*
 * Loads a slot machine's configuration from an LGData resource named after the game handle. It
 * exposes that configuration as lookup tables of lines, positions, groups, reels, symbols, coins
 * and combinations, plus the player's saved group and coin choices. The constructor builds every
 * table, sorts combinations by descending pay, tags combinations with bonus game ids, counts bonus
 * and scatter symbols, and last builds the window map that windowToPair reads. spinResultCalc
 * draws a random start on each reel, stores the visible symbols in a new SlotSpinResult and then
 * has it evaluate combinations. Free-round counters, wins and the current and previous action
 * lists are set by callers and read by the is-Action predicates.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Game.Slots;

namespace SELSALIO.Game.Slots
{
public class SlotModel
{
    protected LGData m_data;
    protected SlotLines m_lines;

    protected List<SlotPosition> m_positions;
    protected List<SlotCoin> m_coins;
    protected SlotPosition m_positionScatter;
    protected List<SlotGroup> m_groups;

    /// <summary>
    /// Reels, symbols and combinations are keyed by their one-based id minus one, so reel,
    /// symbolObject and comb take one-based ids; a repeated id in the data makes Dictionary.Add
    /// throw during construction.
    /// </summary>
    protected Dictionary<int, SlotReel> m_reels;
    protected Dictionary<int, SlotSymbol> m_symbols;
    protected Dictionary<int, SlotCombination> m_combinations;
    /// <summary>
    /// Holds the same combinations as m_combinations, ordered by descending pay through
    /// compareComb.
    /// </summary>
    protected List<SlotCombination> m_combinationSort;

    protected int m_coinCurrent;
    protected int m_groupCurrent;

    /// <summary>
    /// Maps a zero-based window cell index to the reel and row shown there; filled by
    /// createWindowTransform.
    /// </summary>
    protected Dictionary<int, SlotSymbolCoord> m_window;

    /// <summary>
    /// Free-round state: rounds left, total rounds in the series, accumulated free-round win, and a
    /// multiplier kept at 1 or more.
    /// </summary>
    protected int m_freeround;
    protected int m_allround;
    protected int m_winround;
    protected int m_multiplicator;

    protected int m_winBonus;
    protected SlotSpinResult m_result;
    protected int m_bonusSymbolCount;
    protected int m_scatterSymbolCount;

    protected int m_win;

	/// <summary>
	/// Action strings of the current step and of the step before the last actionsReset; the
	/// is-Action predicates search these lists.
	/// </summary>
	protected List<string> m_actions;
	protected List<string> m_actionsPrev;

    protected List<int> m_bonuses;
    protected string m_handle;

    public SlotModel(string handle)
    {
        m_handle = handle;

        m_freeround = 0;
        m_allround = 0;
        m_winround = 0;
        m_multiplicator = 1;
        m_winBonus = 0;

		m_actions = new List<string>();
		m_actionsPrev = new List<string>();

		// The resource path is xml, games, the handle, then handle_model, joined with the platform
		// directory separator.
		m_data = LGData.lgDataFromResource("xml"+Path.DirectorySeparatorChar+"games"+Path.DirectorySeparatorChar+m_handle+Path.DirectorySeparatorChar+m_handle+"_model");
		if (m_data != null)
        {
        	Debug.Log("SlotModel m_data.nodeCount="+m_data.nodeCount());
		}
		else
		{
        	Debug.Log("SlotModel m_data = null!!!");
		}

        // lines
        LGData dataLines = m_data.node("lines");
        m_lines = new SlotLines(dataLines);

        // automat
        LGData dataAutomat = m_data.node("automat");

        // positions
        LGData dataPositions = dataAutomat.node("positions");
        m_positions = new List<SlotPosition>();
        for (int i = 0; i < dataPositions.nodeCount(); i++)
        {
            SlotPosition Position = new SlotPosition(dataPositions.node(i));
            m_positions.Add(Position);
        }

        // groups
        m_groups = new List<SlotGroup>();
        LGData dataGroups = dataAutomat.node("groups");
        for (int i = 0; i < dataGroups.nodeCount(); i++)
        {
            SlotGroup group = new SlotGroup(dataGroups.node(i));
            m_groups.Add(group);
        }
        // The saved group id is stored per handle; without a saved value the default is the group
        // count, which group() then looks up as an id, e.g. 3 groups give id 3.
        m_groupCurrent = PlayerPrefs.GetInt(prefGroupCurrent(), m_groups.Count);

        // drums
        LGData dataDrums = dataAutomat.node("drums");
        m_reels = new Dictionary<int, SlotReel>();
        for (int i = 0; i < dataDrums.nodeCount(); i++)
        {
            SlotReel reel = new SlotReel(dataDrums.node(i));
            m_reels.Add(reel.id()-1, reel);
        }

        // Runs after the reels are loaded because windowCount reads them; the scatter position is
        // the one whose coordinate count equals all visible cells, the last match wins, and it
        // stays null if none matches.
        for (int i = 0; i < m_positions.Count; i++)
        {
           SlotPosition position = m_positions[i];
           if (position.coordCount() == this.windowCount())
           {
               m_positionScatter = position;
           }
        }

        // symbols
        LGData dataSymbols = dataAutomat.node("symbols");
        m_symbols = new Dictionary<int, SlotSymbol>();
        for (int i = 0; i < dataSymbols.nodeCount(); i++)
        {
            SlotSymbol symbol = new SlotSymbol(dataSymbols.node(i));
            m_symbols.Add(symbol.id()-1, symbol);
        }

        // coins 
        LGData dataCoins = dataAutomat.node("coins");
        m_coins = new List<SlotCoin>();
        for (int i = 0; i < dataCoins.nodeCount(); i++)
        {
            SlotCoin coin = new SlotCoin(dataCoins.node(i));
            m_coins.Add(coin);
        }
        // Defaults to coin id 1, which coin() maps to the first list entry.
        m_coinCurrent = PlayerPrefs.GetInt(prefCoinCurrent(), 1);

        // combinations
        m_combinations = new Dictionary<int,SlotCombination>();
        m_combinationSort = new List<SlotCombination>();
        LGData dataCombinations = dataAutomat.node("combinations");
        for (int i = 0; i < dataCombinations.nodeCount(); i++)
        {
            // Each combination receives this model while construction is still running, before
            // bonus tags, symbol counts and the window map are set.
            SlotCombination comb = new SlotCombination(dataCombinations.node(i), this);
            m_combinations.Add(comb.id()-1, comb);
            m_combinationSort.Add(comb);
        }
        // compareComb compares c2 to c1, so pays 5, 50 and 20 end up ordered 50, 20, 5.
        m_combinationSort.Sort(compareComb);

        // bonuses
        m_bonuses = new List<int>();
        LGData dataGames = dataAutomat.node("games");
        for (int i = 0; i < dataGames.nodeCount(); i++)
        {
            LGData game = dataGames.node(i);
            int id = game.attrInt("id");
            // Game id 3 and any id above 4 count as bonus games; ids 1, 2 and 4 are left out, the
            // same split isActionBonus and isActionGamble use.
            if (id == 3 || id > 4)
            {
                m_bonuses.Add(id);
            }
            string strCombs = game.attrStr("combinations");
            // An attribute containing the word except is skipped entirely; otherwise it is a
            // comma-separated list of one-based combination ids, each tagged with this game id,
            // and int.Parse throws on a non-numeric entry.
            if (strCombs.LastIndexOf("except") < 0)
            {
                string[] strCombArray = strCombs.Split(',');
                for (int j = 0; j < strCombArray.Length; j++)
                {
                    SlotCombination comb = this.comb(int.Parse(strCombArray[j]));
                    comb.bonusSet(game.attrInt("id"));
                }
            }
        }

        // count bonus symbols
        m_bonusSymbolCount = 0;
        m_scatterSymbolCount = 0;
        // Symbol ids are assumed to run contiguously from 1 to symbolCount, since symbolObject is
        // called with i+1.
        for (int i = 0; i < this.symbolCount(); i++)
        {
            if (this.symbolObject(i+1).isBonus())
            {
                m_bonusSymbolCount++;
            }
            if (this.symbolObject(i+1).isScatter())
            {
                m_scatterSymbolCount++;
            }
        }

        // create window transform
        createWindowTransform();
    }

    /// <summary>
    /// PlayerPrefs keys are prefixed by the handle so each game keeps its own group and coin
    /// choice.
    /// </summary>
    private string prefGroupCurrent()
    {
        return m_handle+"::group_current";
    }

    private string prefCoinCurrent()
    {
        return m_handle+"::coin_current";
    }

    private int compareComb(SlotCombination c1, SlotCombination c2)
    {
        return c2.pay().CompareTo(c1.pay());
    }
    
    // GROUP
    public List<SlotGroup> groupList()
    {
        return m_groups;
    }

    /// <summary>
    /// Linear search by id that returns null when absent; groupCurrentList and betCurrent call
    /// methods on this result directly.
    /// </summary>
    public SlotGroup group(int id)
    {
        for (int i = 0; i < m_groups.Count; i++)
        {
            SlotGroup group = m_groups[i];
            if (group.id() == id)
            {
                return group;
            }
        }
        return null;
    }

    public List<SlotGroup> groups()
    {
        return m_groups;
    }

    // POSITION
    public SlotPosition position(int id)
    {
        for (int i = 0; i < m_positions.Count; i++)
        {
            SlotPosition position = m_positions[i];
            if (position.id() == id)
            {
                return position;
            }
        }
        return null;
    }

    public List<SlotPosition> positions()
    {
        return m_positions;
    }

    public SlotLines lines()
    {
        return m_lines;
    }

    public bool isLinesAll()
    {
        return m_positions.Count >= 243;
    }

    public SlotPosition positionScatter()
    {
        return m_positionScatter;
    }

    // SYMBOLS & REEL 
    public SlotSymbol symbolObject(int id)
    {
        return m_symbols[id-1];
    }

    public int symbolCount()
    {
        return m_symbols.Count;
    }

    public int reelCount()
    {
        return m_reels.Count;
    }

    public SlotReel reel(int id)
    {
        return m_reels[id-1];
    }

    // GROUP CURRENT & LINE
    public List<int> groupCurrentList()
    {
        return group(m_groupCurrent).positions();
    }

    public int groupCurrent()
    {
        return m_groupCurrent;
    }

    /// <summary>
    /// Skips the write when the id is unchanged; otherwise stores it and calls PlayerPrefs.Save at
    /// once.
    /// </summary>
    public void groupCurrentSet(int id)
    {
        if (id == m_groupCurrent)
        {
            return;
        }
        this.m_groupCurrent = id;
        PlayerPrefs.SetInt(prefGroupCurrent(), m_groupCurrent);
        PlayerPrefs.Save();
    }

    public int groupCount()
    {
        return m_groups.Count;
    }

    public int linesCurrent()
    {
        return groupCurrentList().Count;
    }

    /// <summary>
    /// LastIndexOf serves only as a membership test on the current group's line ids.
    /// </summary>
    public bool isLine(int id)
    {
        return groupCurrentList().LastIndexOf(id) >= 0;
    }

    // COIN
    public SlotCoin coin(int id)
    {
        return m_coins[id-1];
    }

    public int coinCount()
    {
        return m_coins.Count;
    }

    public List<SlotCoin> coinList()
    {
        return m_coins;
    }

    public int coinCurrent()
    {
        return m_coinCurrent;
    }

    /// <summary>
    /// Unlike groupCurrentSet, this writes on every call and does not call PlayerPrefs.Save.
    /// </summary>
    public void coinCurrentSet(int id)
    {
        this.m_coinCurrent = id; 
        PlayerPrefs.SetInt(prefCoinCurrent(), m_coinCurrent);
    }

    public int betLineCurrent()
    {
        return coin(m_coinCurrent).price();
    }

    /// <summary>
    /// With a fixed-bet group the stake is group bet times coin price, e.g. bet 25 at price 2 gives
    /// 50; otherwise it is coin price times active lines, e.g. price 2 on 20 lines gives 40.
    /// </summary>
    public int betCurrent()
    {
        if (group(m_groupCurrent).isBet())
        {
            return group(m_groupCurrent).bet()*betLineCurrent();
        }
        return betLineCurrent()*linesCurrent();
    }

    // COMBS

    public SlotCombination comb(int id)
    {
        return m_combinations[id-1];
    }

    public int combCount()
    {
        return m_combinations.Count;
    }

    public SlotCombination combSort(int i)
    {
        return m_combinationSort[i];
    }

    // WINDOW
    public int windowCount()
    {
        int cnt = 0;
        for (int i = 0; i < this.reelCount(); i++)
        {
            cnt += reel(i+1).window();
        }
        return cnt;
    }

    /// <summary>
    /// Takes a one-based cell number and reads the entry stored under that number minus one.
    /// </summary>
    public SlotSymbolCoord windowToPair(int pos)
    {
        return m_window[pos-1];
    }

    /// <summary>
    /// Numbers cells row by row across reels: k = x + y·reelCount, with x the one-based reel and y
    /// counting from 0, while z counts down from the reel's window height; with 5 reels of 3 rows,
    /// reel 2 gives k = 2, 7, 12 with z = 3, 2, 1.
    /// </summary>
    protected void createWindowTransform()
    {
        this.m_window = new Dictionary<int, SlotSymbolCoord>();
        for(int x = 1; x <= this.reelCount(); x++)
        {
            SlotReel reelObject = reel(x);
            int y = 0;
            for(int z = reelObject.window(); z > 0; z--)
            {
                int k = x+(y*this.reelCount());
                y++;
                m_window[k-1] = new SlotSymbolCoord(x, z, k);
            }
        }
    }
    
    // FREEROUND
    public void freeroundSet(int count, int countAll, int winAll, int mult)
    {
        m_freeround = count;
        m_allround = countAll;
        m_winround = winAll;
        // A multiplier of 1 or less, including 0 and negatives, is stored as 1.
        m_multiplicator = mult > 1 ? mult : 1;
    }

    /// <summary>
    /// Extends both the remaining and total counts and leaves the accumulated win unchanged.
    /// </summary>
    public void freeroundAdd(int count)
    {
        m_freeround = m_freeround+count;
        m_allround = m_allround+count;
    }

    public int freeround()
    {
        return m_freeround;
    }

    public int freeroundAll()
    {
        return m_allround;
    }

    public int multiplicator()
    {
        return m_multiplicator;
    }
    
    public int freeroundWin()
    {
        return m_winround;
    }

    /// <summary>
    /// True when a free-round win has been accumulated and the current actions include bet.
    /// </summary>
    public bool isLastFreeRound()
    {
        return freeroundWin() > 0 && isActionBet();
    }

    // RESULT
    public void spinResultSet(SlotSpinResult res)
    {
        m_result = res;
    }

    public SlotSpinResult result()
    {
        return m_result;
    }

    public int resultWin()
    {
        if (m_result != null)
        {
            return m_result.win();
        }
        return 0;
    }

    public int win()
    {
        return m_win;
    }

    public void winSet(int w)
    {
        m_win = w;
    }

    /// <summary>
    /// Uses up one free round before drawing; when it takes the last one, the series total is
    /// cleared as well.
    /// </summary>
    public void spinResultCalc()
    {
        if (freeround() > 0)
        {
            m_freeround--;
            if (m_freeround == 0)
            {
                m_allround = 0;
            }
        }

        m_result = new SlotSpinResult(this);
        for (int i = 0; i < reelCount(); i++)
        {
            SlotReel drum = reel(i+1);

            // Unity's integer Random.Range excludes its upper bound, so start falls in
            // 0..symbolCount-1.
            int start = UnityEngine.Random.Range(0, drum.symbolCount());
            List<int> drumRow = new List<int>();
            for (int j = 0; j < drum.window(); j++)
            {
                // drum.symbol receives indices start to start+window-1, e.g. start 18 on a
                // 20-symbol strip with window 3 requests 18, 19 and 20.
                drumRow.Add(drum.symbol(start+j));
            }

            result().reelAdd(i+1, drumRow);
        }

        // Evaluation runs only after every reel's row has been added.
        m_result.combinationCalculation();
    }

    // BONUS
    public List<int> bonuses()
    {
        return m_bonuses;
    }

    public void bonusWinSet(int win)
    {
        m_winBonus = win;
    }

    public int bonusWin()
    {
        return m_winBonus;
    }

    public int bonusSymbolCount()
    {
        return m_bonusSymbolCount;
    }

    public int scatterSymbolCount()
    {
        return m_scatterSymbolCount;
    }

    /// <summary>
    /// For num of 1 or more, returns the id of the num-th bonus symbol in id order, e.g. num 2 with
    /// bonus symbols 9 and 11 gives 11, or 0 when fewer exist.
    /// </summary>
    public int symbolBonus(int num = 1)
    {
        int cnt = 0;
        for (int i = 0; i < this.symbolCount(); i++)
        {
            SlotSymbol symbol = this.symbolObject(i+1);
            if (symbol.isBonus()) cnt++;
            if (cnt == num) return symbol.id();
        }
        return 0;
    }

    // ACTIONS
    public void actionsSet(string[] actions)
    {
        m_actions = new List<string>(actions);
    }

    /// <summary>
    /// Copies the current actions into the previous list, so isActionPrevRound can still see the
    /// last step's round flag.
    /// </summary>
    public void actionsReset()
    {
        m_actionsPrev = new List<string>(m_actions);
        m_actions = new List<string>();
    }

    public bool isActionBet()
    {
        return m_actions.IndexOf("bet") >= 0;
    }

    public bool isActionRound()
    {
        return m_actions.IndexOf("round") >= 0;
    }

    public bool isActionPrevRound()
    {
        return m_actionsPrev.IndexOf("round") >= 0;
    }

    /// <summary>
    /// A positive id checks for that exact number as a string; otherwise the result is true if any
    /// numeric action is 3 or above 4.
    /// </summary>
    public bool isActionBonus(int id=0)
    {
        if (id > 0)
        {
            return m_actions.IndexOf(id.ToString()) >= 0;
        }
        for (int i = 0; i < m_actions.Count; i++)
        {
            int num = 0;
            if (int.TryParse(m_actions[i], out num))
            {
                if (num == 3 || num > 4)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Actions 1, 2 or 4 allow a gamble only when no free-round win is accumulated and the last win
    /// set through winSet is positive.
    /// </summary>
    public bool isActionGamble()
    {
        bool isBonus = m_actions.IndexOf("1") >= 0
            || m_actions.IndexOf("2") >= 0
            || m_actions.IndexOf("4") >= 0;
        return isBonus && freeroundWin() == 0 && win() > 0;
    }
}
}
