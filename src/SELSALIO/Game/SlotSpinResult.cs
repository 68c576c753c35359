/*
 * Turns one spin's reel symbols into paying combinations and a total win. It either matches them
 * itself against the model's lines and combination table (combinationCalculation) or reads an
 * already computed result from a data node (parseData). Each instance holds per-reel symbol lists
 * keyed from 1, the derived window, the combinations found and the win totals; reelAdd or
 * parseData must fill the reels before symbol, windowCreate or the stop-sound checks read them.
 * Both result paths end in statisticsUpdate, which pushes this spin's loss, big-win and normal-win
 * flags, win and bet onto the front of static history lists. onGambleExit and onBonusEnd later
 * rewrite the newest history entry, and onSpinStart reads the history to pick the next reel-spin
 * sound.
 */
using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Game
{
    namespace Slots
    {
        public class SlotSpinResult
        {
            /// <summary>
            /// Spin history flags, newest at index 0: statisticsUpdate inserts one entry per spin
            /// at the front, so index 1 is the spin before, and so on. The ten seeded entries keep
            /// indexes 0 to 4, which onSpinStart reads, valid before any spin has been recorded.
            /// </summary>
            private static List<bool> m_isLossList = new List<bool>{false, true, false, true, false, true, false, true, false, true};
            private static List<bool> m_isBigWinList = new List<bool>{false, false, true, false, true, false, true, false, true, false};
            private static List<bool> m_isNormalWinList = new List<bool>{false, false, false, false, false, false, false, false, false, false};
            private static List<bool> m_isUniqueWinList = new List<bool>{false, false, false, false, false, false, false, false, false, false};
            /// <summary>
            /// Win and bet per spin, newest first like the flag lists. Each starts with one entry
            /// so onBonusEnd can write and compare index 0 before any spin is recorded; onSpinStart
            /// only sums them once 20 entries exist.
            /// </summary>
            private static List<int> m_wins = new List<int>{00};
            private static List<int> m_bets = new List<int>{1};

            /// <summary>
            /// Rewrites the newest history entry after a gamble. A win marks the latest spin as a
            /// big win. A loss clears the big-win and unique-win flags of the last four spins and
            /// the latest normal-win flag, and marks the latest spin as a loss, so the next
            /// onSpinStart sees no recent win there.
            /// </summary>
            public static void onGambleExit(bool win)
            {
                if (win == true)
                {
                    m_isBigWinList[0] = true;
                }
                else
                {
                    m_isBigWinList[0] = false;
                    m_isBigWinList[1] = false;
                    m_isBigWinList[2] = false;
                    m_isBigWinList[3] = false;
                    m_isUniqueWinList[0] = false;
                    m_isUniqueWinList[1] = false;
                    m_isUniqueWinList[2] = false;
                    m_isUniqueWinList[3] = false;
                    m_isNormalWinList[0] = false;
                    m_isLossList[0] = true;
                }

                
            }

            /// <summary>
            /// Replaces the newest recorded win with the current model result's win plus the bonus
            /// payout, or the bonus alone when there is no result, then reclassifies that spin
            /// against the newest bet. Example: bet 10, round win 20 and bonus 45 give 65, at least
            /// 6 × 10, so the spin counts as unique and big; 35 would be big only (at least 3 ×
            /// 10); 12 would be normal; below 10 leaves every flag as it was.
            /// </summary>
            public static void onBonusEnd(int bonusWin)
            {
                m_wins[0] = (game.model().result() != null ? game.model().result().win() + bonusWin : bonusWin);

                UnityEngine.Debug.Log("onBonusEnd m_wins[0]=" + m_wins[0]);


                if (m_wins[0] >= m_bets[0]*6)
                {
                    m_isUniqueWinList[0] = true;
                    m_isBigWinList[0] = true;
                    m_isNormalWinList[0] = false;
                    m_isLossList[0] = false;
                }
                else if (m_wins[0] >= m_bets[0]*3)
                {
                    m_isUniqueWinList[0] = false;
                    m_isBigWinList[0] = true;
                    m_isNormalWinList[0] = false;
                    m_isLossList[0] = false;
                }
                else if (m_wins[0] >= m_bets[0])
                {
                    m_isBigWinList[0] = false;
                    m_isNormalWinList[0] = true;
                    m_isLossList[0] = false;
                }
                
            }

            /// <summary>
            /// Chooses the reel-spin sound for the next spin from the history. It tests in this
            /// order: free rounds, recent unique wins (sound 4), recent big wins (sound 3), losing
            /// runs (sound 1), recent normal wins (sound 2), and otherwise the win-to-bet ratio of
            /// the last 20 spins. The first matching branch decides, so reordering branches changes
            /// which sound a mixed history gets.
            /// </summary>
            public static void onSpinStart()
            {
                // Free rounds take the free-spin sound whatever the history holds.
                if(game.model().freeround() > 0)
                {
                    game.sounds().playFreespin();
                }
                else if (game.model().linesCurrent() >= 15 && (m_isUniqueWinList[0] == true || m_isUniqueWinList[1] == true || m_isUniqueWinList[2] == true || m_isUniqueWinList[3] == true))
                {
                    game.sounds().playReelSpin(4);
                }
                else if (m_isUniqueWinList[0] == true || m_isUniqueWinList[1] == true || m_isUniqueWinList[2] == true || m_isUniqueWinList[3] == true || m_isUniqueWinList[4] == true)
                {
                    game.sounds().playReelSpin(4);
                }

                else if (m_isBigWinList[0] == true || m_isBigWinList[1] == true || m_isBigWinList[2] == true || ((m_isBigWinList[3] == true || m_isBigWinList[4] == true) && (m_isNormalWinList[0] == true || m_isNormalWinList[1] == true || m_isNormalWinList[2] == true)))
                {
                    game.sounds().playReelSpin(3);
                }
                else if (game.model().linesCurrent() >= 15 && m_isLossList[0] == true && m_isLossList[1] == true && (m_isLossList[2] == true || m_isLossList[3] == true))
                {
                    game.sounds().playReelSpin(1);
                }
                else if (game.model().linesCurrent() >= 5 && m_isLossList[0] == true && m_isLossList[1] == true && m_isLossList[3] == true)
                {
                    game.sounds().playReelSpin(1);
                }
                else if (m_isLossList[0] == true && m_isLossList[1] == true && m_isLossList[2] == true && m_isLossList[3] == true)
                {
                    game.sounds().playReelSpin(1);
                }

                else if (m_isUniqueWinList[0] == true || m_isUniqueWinList[1] == true || m_isUniqueWinList[2] == true || m_isUniqueWinList[3] == true || m_isUniqueWinList[4] == true)
                {
                    game.sounds().playReelSpin(4);
                }
                else if (m_isNormalWinList[0] == true || m_isNormalWinList[1] == true || m_isNormalWinList[2] == true || m_isNormalWinList[3] == true)
                {
                    game.sounds().playReelSpin(2);
                }
                else
                {
                    // No recent pattern, so total wins are compared with total bets over the
                    // newest 20 entries. Until the lists hold 20 entries both totals stay 0, and
                    // with no bets counted the ratio defaults to 1, which leads to the plain
                    // random branch.
                    int totalBets = 0;
                    int totalWins = 0;
                    int i = 0;

                    if(m_bets.Count >= 20)
                    {
                        i = 0;
                        for(; i<20; ++i)
                        {
                            totalBets += m_bets[i];
                        }
                    }

                    if (m_wins.Count >= 20)
                    {
                        i = 0;
                        for (; i < 20; ++i)
                        {
                            totalWins += m_wins[i];
                        }
                    }

                    float winRatio;

                    if (totalBets > 0)
                        winRatio = ((float)totalWins) / ((float)totalBets);
                    else
                        winRatio = 1f;

                    UnityEngine.Debug.Log("************! winRatio=" + winRatio + " *********************");

                    // Example: 12 won over 20 bet gives 0.6, below 0.65, so sound 5 plays with
                    // roughly 60% chance and sounds 1 and 2 split the rest evenly; at 0.65 or
                    // above, sound 1 or 2 is picked at random.
                    if (winRatio < 0.65)
                    {
                        if (UnityEngine.Random.Range(0f, 1f) >= 0.4f)
                        {
                            game.sounds().playReelSpin(5);
                        }
                        else
                        {
                            if (UnityEngine.Random.Range(0f, 1f) >= 0.5f)
                            {
                                game.sounds().playReelSpin(1);
                            }
                            else
                            {
                                game.sounds().playReelSpin(2);
                            }
                        }

                    }
                    else
                    {
                        UnityEngine.Debug.Log("@@@@@@@@@@@ random @@@@@@@@@@");
                        // The integer Range excludes its upper bound: sound 1 or 2.
                        game.sounds().playReelSpin(UnityEngine.Random.Range(1, 3));
                        
                    }

                }
            }


            private SlotModel m_model;
            /// <summary>
            /// Symbol ids per reel, keyed by reel number from 1. Each list holds the reel's visible
            /// rows top to bottom, so row y is at index y - 1.
            /// </summary>
            private Dictionary<int, List<int>> m_reels;
            /// <summary>
            /// Window symbols in window-position order: index k holds the symbol at 1-based
            /// position k + 1, as built by windowCreate.
            /// </summary>
            private List<int> m_window;
            private List<SlotSpinResultComb> m_combinations;
            private List<int> m_bonus;

            private int m_win;
            private int m_addRound;
            private int m_symbolExpanding;
            private int m_winExpanding;
            private int m_combExpanding;
            /// <summary>
            /// Starts at 1 and is replaced only by parseData, and only with a positive value from
            /// the data.
            /// </summary>
            private int m_multiplicator;

            public SlotSpinResult(SlotModel model)
            {
                m_model = model;
                m_reels = new Dictionary<int, List<int>>();
                m_bonus = new List<int>();
                m_combinations = new List<SlotSpinResultComb>();
                m_win = 0;
                m_addRound = 0;
                m_winExpanding = 0;
                m_symbolExpanding = 0;
                m_combExpanding = 0;
                m_multiplicator = 1;
            }
            /// <summary>
            /// Dictionary.Add throws if the reel id is already present, whereas parseData
            /// overwrites entries through the indexer.
            /// </summary>
            public void reelAdd(int id, List<int> r)
            {
                m_reels.Add(id, r);
            }
            public List<int> reel(int id)
            {
                return m_reels[id];
            }
            public int reelCount()
            {
                return m_reels.Count;
            }
            public int combinationCount()
            {
                return m_combinations.Count;
            }
            public SlotSpinResultComb combination(int i)
            {
                return m_combinations[i];
            }
            public int win()
            {
                return m_win;
            }
            public int addRound()
            {
                return m_addRound;
            }
            public int multiplicator()
            {
                return m_multiplicator;
            }
            public int winExpanding()
            {
                return m_winExpanding;
            }
            public int combExpanding()
            {
                return m_combExpanding;
            }
            public int symbolExpanding()
            {
                return m_symbolExpanding;
            }
            public List<int> bonus()
            {
                return m_bonus;
            }

            /// <summary>
            /// Returns the number of bonus symbols on reels 1 to reelId when reel reelId shows one
            /// and the bonus can still complete, else 0. A symbolBonusId of 0 accepts any bonus
            /// symbol; any other value counts only that id.
            /// </summary>
            public int stopSoundBonus(int reelId, int symbolBonusId = 0)
            {
                int bc = 0;
                SlotSymbol symbolBonus = null;

                SlotSymbol s;
                List<int> reel;
                // reel(r + 1) runs from 1 to reelId, so the stopping reel is already included in
                // bc.
                for (int r = 0; r < reelId; ++r)
                {
                    reel = this.reel(r + 1);
                    for (int i = 0; i < reel.Count; ++i)
                    {
                        s = m_model.symbolObject(reel[i]);
                        if (symbolBonusId == 0)
                        {
                            if (s.isBonus() == true)
                            {
                                ++bc;
                                symbolBonus = s;
                            }
                        }
                        else
                        {
                            if (s.isBonus() == true && s.id() == symbolBonusId)
                            {
                                ++bc;
                                symbolBonus = s;
                            }
                        }
                    }
                }

                reel = this.reel(reelId);

                bool isBonus = false;
                for (int i = 0; i < reel.Count; ++i)
                {
                    s = m_model.symbolObject(reel[i]);
                    if (s.isBonus() == true && symbolBonusId == 0)
                    {
                        isBonus = true;
                    }
                    else if (s.isBonus() == true && symbolBonusId == s.id())
                    {
                        isBonus = true;
                    }
                }

                if (isBonus == true && bc > 0)
                {
                    // The last bonus symbol found decides the rule. A non-scatter bonus needs the
                    // count to equal the reel number, e.g. reelId 3 needs bc 3. A scatter bonus
                    // only needs enough reels left to reach 3: with 5 reels, reelId 2 and bc 1
                    // give 1 + 3 = 4 and pass, while reelId 4 and bc 1 give 2 and return 0.
                    if (symbolBonus != null && symbolBonus.isScatter() == false)
                    {
                        if (bc == reelId)
                        {
                            return bc;
                        }
                    }
                    else
                    {
                        if (bc + (m_reels.Count - reelId) >= 3)
                        {
                            return bc;
                        }
                    }
                }

                return 0;
            }
            /// <summary>
            /// Same test as the scatter branch of stopSoundBonus, but for symbols that are scatter
            /// and not bonus. It returns the count on reels 1 to reelId when reel reelId shows one
            /// and the count plus the remaining reels reaches 3.
            /// </summary>
            public int stopSoundScatter(int reelId)
            {
                int bc = 0;

                SlotSymbol s;
                List<int> reel;
                for (int r = 0; r < reelId; ++r)
                {
                    reel = this.reel(r + 1);
                    for (int i = 0; i < reel.Count; ++i)
                    {
                        s = m_model.symbolObject(reel[i]);
                        if (s.isScatter() == true && s.isBonus() == false)
                        {
                            ++bc;
                        }
                    }
                }

                reel = this.reel(reelId);

                bool isScatter = false;
                for (int i = 0; i < reel.Count; ++i)
                {
                    s = m_model.symbolObject(reel[i]);
                    if (s.isScatter() == true && s.isBonus() == false)
                    {
                        isScatter = true;
                    }
                }

                if (isScatter == true && bc > 0 && bc + (m_reels.Count - reelId) >= 3)
                {
                    return bc;
                }

                return 0;
            }

            /// <summary>
            /// Maps a 1-based window position to a reel and a 1-based row through the model, then
            /// reads that cell from the reel lists. The reels must be filled first, or the
            /// dictionary lookup in reel() throws on the missing key.
            /// </summary>
            public int symbol(int pos)
            {
                SlotSymbolCoord c = m_model.windowToPair(pos);
                return reel(c.x)[c.y - 1];
            }
            public void windowCreate()
            {
                m_window = new List<int>();

                for (int i = 0; i < m_model.windowCount(); ++i)
                {
                    m_window.Add(symbol(i + 1));
                }
            }
            /// <summary>
            /// Computes the spin result locally. It rebuilds the window, finds at most one paying
            /// combination per active line, adds scatter combinations across the whole window,
            /// totals the wins and records the spin in the history. Combinations are tried in the
            /// model's combSort order, so the first that matches a line is the one kept for it,
            /// apart from the higher-pay replacement done by findLines243.
            /// </summary>
            public void combinationCalculation()
            {
                windowCreate();

                int i, j, k, ck, sym, p;
                List<int> g;
                SlotSymbol s;
                SlotSymbolCoord c;
                int pos;
                SlotCombination comb;
                SlotPosition line;
                bool b, s2;

                List<SlotCombStruct> combList = new List<SlotCombStruct>();
                List<SlotCombStruct> combListScatter = new List<SlotCombStruct>();
                List<SlotCombStruct> combListBonus = new List<SlotCombStruct>();

                for (i = 0; i < m_model.groupCurrentList().Count; ++i)
                {
                    p = m_model.groupCurrentList()[i];

                    line = m_model.position(p);

                    for (j = 0; j < m_model.combCount(); ++j)
                    {
                        comb = m_model.combSort(j);
                        // Zero-pay entries never produce a result, so they are skipped before any
                        // cell is read.
                        if (comb.pay() == 0) continue;

                        if (comb.isScatter() == false)
                        {
                            if (comb.isLine(p))
                            {
                                List<int> cellsLeft = new List<int>();
                                // Left-to-right match: symbol k of the combination must sit at
                                // line.coord(k), either exactly or as a wild whose replace list
                                // contains it, when the combination allows replacement. cellsLeft
                                // gathers the positions checked up to the first mismatch.
                                if (comb.isLeft() == true)
                                {
                                    b = true;

                                    for (k = 0; k < comb.symbolCount(); ++k)
                                    {
                                        sym = comb.symbol(k);

                                        pos = line.coord(k);
                                        cellsLeft.Add(pos);
                                        ck = symbol(pos);

                                        s = m_model.symbolObject(ck);

                                        if (sym != ck)
                                        {
                                            s2 = (comb.isReplace() == true && s.isWild() == true && s.isReplace(sym) == true);
                                            if (s2 == false)
                                            {
                                                b = false;
                                                break;
                                            }
                                        }
                                    }
                                    // A match ends the search for this line. The break after
                                    // adding skips right-to-left matching and every later
                                    // combination, and a merge reported by findLines243 does the
                                    // same.
                                    if (b == true)
                                    {
                                        if (comb.isBonus() == true)
                                        {
                                            if (findLines243(comb, line, cellsLeft, combListBonus) == true) break;

                                            combListBonus.Add(new SlotCombStruct(comb, line, cellsLeft));
                                        }
                                        else
                                        {
                                            if (findLines243(comb, line, cellsLeft, combList) == true) break;

                                            combList.Add(new SlotCombStruct(comb, line, cellsLeft));
                                        }
                                        break;
                                    }
                                }
                                List<int> cellsRight = new List<int>();
                                // Right-to-left match using line.coordInverse, reached only when
                                // the left match failed or the combination is not left-anchored.
                                if (comb.isRight() == true)
                                {
                                    b = true;

                                    for (k = 0; k < comb.symbolCount(); ++k)
                                    {
                                        sym = comb.symbol(k);

                                        pos = line.coordInverse(k);
                                        cellsRight.Add(pos);
                                        ck = symbol(pos);

                                        s = m_model.symbolObject(ck);

                                        if (sym != ck)
                                        {
                                            s2 = (comb.isReplace() == true && s.isWild() == true && s.isReplace(sym) == true);
                                            if (s2 == false)
                                            {
                                                b = false;
                                                break;
                                            }
                                        }
                                    }
                                    if (b == true)
                                    {
                                        if (comb.isBonus() == true)
                                        {
                                            if (findLines243(comb, line, cellsRight, combListBonus) == true) break;

                                            combListBonus.Add(new SlotCombStruct(comb, line, cellsRight));
                                        }
                                        else
                                        {
                                            if (findLines243(comb, line, cellsRight, combList) == true) break;

                                            combList.Add(new SlotCombStruct(comb, line, cellsRight));
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

            

                // Scatter combinations ignore lines: for each one, every window position holding
                // any of its symbols is collected once, as a 1-based position.
                for (j = 0; j < m_model.combCount(); ++j)
                {
                    comb = m_model.combSort(j);
                    if (comb.pay() == 0) continue;

                    if (comb.isScatter() == true)
                    {
                        b = true;
                        List<int> cells = new List<int>();
                        for (i = 0; i < comb.symbolCount(); ++i)
                        {
                            sym = comb.symbol(i);

                            for (k = 0; k < m_window.Count; ++k)
                            {
                                if (sym == m_window[k])
                                {
                                    if (cells.IndexOf(k + 1) < 0)
                                    {
                                        cells.Add(k + 1);
                                    }
                                }
                            }
                        }
                        // Accepted only when the number of distinct positions found equals the
                        // combination's symbol count. Example: a three-symbol scatter whose symbol
                        // shows at positions 2, 8 and 14 yields cells {2, 8, 14} and pays; a
                        // fourth occurrence makes the count 4, and the combination is not
                        // recorded.
                        if (comb.symbolCount() == cells.Count)
                        {
                            combListScatter.Add(new SlotCombStruct(comb, m_model.positionScatter(), cells));
                        }
                    }
                }

            

                // Results are ordered line wins, then scatter, then bonus, the same order
                // parseData uses for loaded results.
                List<SlotCombStruct> combTotal = new List<SlotCombStruct>();
                combTotal.AddRange(combList);
                combTotal.AddRange(combListScatter);
                combTotal.AddRange(combListBonus);

                m_combinations = new List<SlotSpinResultComb>();
                m_bonus = new List<int>();

                m_win = 0;
                for (i = 0; i < combTotal.Count; ++i)
                {
                    comb = combTotal[i].comb;
                    line = combTotal[i].line;
                    List<int> cells = combTotal[i].cells;

                    // Win is pay times the current line bet, e.g. pay 50 at line bet 2 gives 100.
                    // The combination's free games go into the winRound slot, and freespin is
                    // passed as 0.
                    SlotSpinResultComb r = new SlotSpinResultComb(comb.id(), line.id(), cells, m_model.betLineCurrent(), comb.pay() * m_model.betLineCurrent(), 0, comb.isBonus(), comb.freegames());

                    m_combinations.Add(r);

                    // Free games are added to the model's free-round count here and also summed
                    // into m_addRound below.
                    if (comb.freegames() > 0)
                    {
                        m_model.freeroundAdd(comb.freegames());
                    }
                    if (comb.isBonus() == true)
                    {
                        m_bonus.Add(comb.bonus());
                    }
                    m_win += r.win();
                    m_addRound += r.winRound();

                }

                combinationGroupCalc();

                statisticsUpdate();
            }

            /// <summary>
            /// Pushes this spin onto the front of every static history list. The big-win threshold
            /// depends on active lines: at bet 10, 15 or more lines need a win of 25, 5 to 14 lines
            /// need 50, and fewer need 150. The unique-win flag is always recorded false here; of
            /// the code shown, only onBonusEnd sets it true.
            /// </summary>
            protected void statisticsUpdate()
            {
                m_isLossList.Insert(0, (win() == 0));

                if (m_model.linesCurrent() >= 15)
                {
                    m_isBigWinList.Insert(0, (win() >= m_model.betCurrent() * 2.5));
                }
                else if (m_model.linesCurrent() >= 5)
                {
                    m_isBigWinList.Insert(0, (win() >= m_model.betCurrent() * 5));
                }
                else
                {
                    m_isBigWinList.Insert(0, (win() >= m_model.betCurrent() * 15));
                }

                m_isNormalWinList.Insert(0, (win() >= m_model.betCurrent()));
                m_isUniqueWinList.Insert(0, false);

                m_wins.Insert(0, win());
                m_bets.Insert(0, m_model.betCurrent());
            }

            protected void combinationGroupCalc()
            {
                if (m_model.isLinesAll() == false) return;
            }

            /// <summary>
            /// Used in all-lines mode only. It looks for a stored combination whose cells agree
            /// with the new cells over the shorter of the two lists; if one does, the higher-paying
            /// of the two is kept in that slot, ties keep the stored one, and true tells the caller
            /// not to append. Example: stored {1, 6, 11} paying 5 and new {1, 6, 11, 16} paying 20
            /// agree on their prefix, so the new one replaces the stored one.
            /// </summary>
            private bool findLines243(SlotCombination comb, SlotPosition line, List<int> cells, List<SlotCombStruct> combList)
            {
                if (m_model.isLinesAll() == false) return false;

                for (int i = 0; i < combList.Count; ++i)
                {
                    List<int> cellsTmp;
                    if (combList[i].cells.Count > cells.Count)
                        cellsTmp = cells;
                    else
                        cellsTmp = combList[i].cells;

                    bool findLine = true;
                    for (int j = 0; j < cellsTmp.Count; ++j)
                    {
                        if (cells[j] != combList[i].cells[j])
                        {
                            findLine = false;
                            break;
                        }
                    }
                    if (findLine == true)
                    {
                        if (comb.pay() > combList[i].comb.pay())
                        {
                            combList[i] = new SlotCombStruct(comb, line, cells);
                        }
                        return true;
                    }

                }

                return false;
            }

            /// <summary>
            /// Loads a result computed elsewhere from the user data node instead of calculating it.
            /// It fills the reels from the window's cell list, rebuilds the combinations, sums the
            /// wins, adds any expanding win and records the spin in the history.
            /// </summary>
            public void parseData(LGData user)
            {
                LGData win = user.node("place.turn.window");

                m_symbolExpanding = win.attrInt("symbol_expanding");

                int i, x, y, k;
                // Every reel is reset to three rows of symbol 0 before the cells are written, so
                // the reels always have three rows here and cells missing from the data stay 0.
                for (i = 1; i <= m_model.reelCount(); ++i)
                {
                    m_reels[i] = new List<int>() { 0, 0, 0 };
                }

                string cells = win.attrStr("cells");

                int multiplicator = win.attrInt("mult");
                // Only a positive mult replaces the multiplicator; 0 or less keeps the current
                // value, which is 1 on a new instance.
                if (multiplicator > 0)
                {
                    m_multiplicator = multiplicator;
                }

                // Cells are position:symbol pairs separated by ';' or ','. Example: 1:5;2:7 writes
                // symbol 5 at window position 1 and symbol 7 at position 2, each mapped to its
                // reel and row by windowToPair.
                string[] arrayCellsSchema = cells.Replace(';', ',').Split(',');
                for (i = 0; i < arrayCellsSchema.Length; ++i)
                {
                    x = int.Parse(arrayCellsSchema[i].Split(':')[0]);
                    y = int.Parse(arrayCellsSchema[i].Split(':')[1]);

                    SlotSymbolCoord z = m_model.windowToPair(x);

                    m_reels[z.x][z.y - 1] = y;
                }

                LGData round = user.node("place.turn.rounds.round.combinations");

                // Combinations are read in three passes over the same nodes: non-scatter
                // non-bonus, then scatter, then non-scatter bonus, matching the order
                // combinationCalculation produces. Each node's comma-separated cells become
                // 1-based positions; when the node is absent the list stays empty and the win
                // below is 0 before any expanding win.
                m_combinations = new List<SlotSpinResultComb>();
                SlotSpinResultComb c = null;

                if (round != null)
                {
                    LGData d;
                    SlotCombination comb = null;
                    string[] arrayCells = null;
                    List<int> cellsId = null;

                    //!scatter && !bonus
                    for (i = 0; i < round.nodeCount(); ++i)
                    {
                        d = round.node(i);
                        comb = m_model.comb(d.attrInt("id"));
                        if (comb.isScatter() == false && comb.isBonus() == false)
                        {
                            arrayCells = d.attrStr("cells").Split(',');
                            cellsId = new List<int>();
                            for (k = 0; k < arrayCells.Length; ++k)
                            {
                                cellsId.Add(int.Parse(arrayCells[k]));
                            }

                            c = new SlotSpinResultComb(d.attrInt("id"), d.attrInt("position"), cellsId, d.attrInt("bet"), d.attrInt("win"), d.attrInt("freespin"), (d.attrInt("bonus") == 1), d.attrInt("win_round"), d.attrInt("mult"));
                            m_combinations.Add(c);
                        }
                    }

                    //scatter
                    for (i = 0; i < round.nodeCount(); ++i)
                    {
                        d = round.node(i);
                        comb = m_model.comb(d.attrInt("id"));
                        if (comb.isScatter() == true)
                        {
                            arrayCells = d.attrStr("cells").Split(',');
                            cellsId = new List<int>();
                            for (k = 0; k < arrayCells.Length; ++k)
                            {
                                cellsId.Add(int.Parse(arrayCells[k]));
                            }

                            c = new SlotSpinResultComb(d.attrInt("id"), d.attrInt("position"), cellsId, d.attrInt("bet"), d.attrInt("win"), d.attrInt("freespin"), (d.attrInt("bonus") == 1), d.attrInt("win_round"), d.attrInt("mult"));
                            m_combinations.Add(c);
                        }
                    }


                    //!scatter && bonus
                    for (i = 0; i < round.nodeCount(); ++i)
                    {
                        d = round.node(i);
                        comb = m_model.comb(d.attrInt("id"));

                        if (comb.isScatter() == false && comb.isBonus() == true)
                        {
                            arrayCells = d.attrStr("cells").Split(',');
                            cellsId = new List<int>();
                            for (k = 0; k < arrayCells.Length; ++k)
                            {
                                cellsId.Add(int.Parse(arrayCells[k]));
                            }

                            c = new SlotSpinResultComb(d.attrInt("id"), d.attrInt("position"), cellsId, d.attrInt("bet"), d.attrInt("win"), d.attrInt("freespin"), (d.attrInt("bonus") == 1), d.attrInt("win_round"), d.attrInt("mult"));
                            m_combinations.Add(c);
                        }
                    }
                }


                // Totals are rebuilt only from the loaded combinations, so earlier totals on this
                // instance are discarded.
                m_win = 0;
                m_addRound = 0;
                for (i=0; i<m_combinations.Count; ++i)
                {
                    c = combination(i);
                    m_win += c.win();
                    m_addRound += c.winRound();
                }
                combinationGroupCalc();

                // An expanding feature adds its win on top of the combination total; its win and
                // combination values are also kept for later reads.
                LGData expanding = user.node("place.turn.expanding");
                if (expanding != null)
                {
                    m_winExpanding = expanding.attrInt("win");
                    m_combExpanding = expanding.attrInt("comb");

                    m_win += m_winExpanding;
                }

                statisticsUpdate();
            }
        }
    }
}
