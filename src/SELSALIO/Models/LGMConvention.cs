/*
 * Holds a table's game settings as string key/value pairs and turns them into localized display
 * entries. m_data is filled either from an LGData node's attributes, through the constructor or
 * the m_xml setter, or from a "key=value:key=value" string through fromString.
 * toDictionaryFromHandle picks a per-game filter by m_table.m_handle. The filters combine table
 * fields (bet, seat count, times) with m_data entries into a dictionary keyed by localization
 * keys, and some of them write defaults back into m_data. expandCustomField and expandCustomField2
 * format a table's custom string for display, again chosen by handle.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Models
{
    public class LGMConvention : LGMObject
    {
        public LGMConvention()
        {
            m_table = null;
            _m_xml = null;
            m_data = new Dictionary<string, string>();
        }
        
        public LGMConvention(LGMTable table)
        {
            m_table = table;
            _m_xml = null;
            m_data = new Dictionary<string, string>();
        }
        
        /// <summary>
        /// The node goes straight into _m_xml rather than through the m_xml setter. Attribute names
        /// must be unique, since Dictionary.Add throws on a repeated key.
        /// </summary>
        public LGMConvention(LGData convention)
        {
            m_table = null;
            _m_xml = convention;
            m_data = new Dictionary<string, string>();
            for (int i = 0; i < convention.attrCount(); i++)
            {
                m_data.Add(convention.attr(i), convention.attrStr(convention.attr(i)));
            }
        }
        
        /// <summary>
        /// Assigning null through the setter already empties m_data, so the Clear afterwards
        /// repeats that step.
        /// </summary>
        public void clean()
        {
            m_xml = null;
            m_data.Clear();
        }
        
        public LGData m_xml
        {
            get
            {
                return _m_xml;
            }
            
            // Setting replaces rather than merges: m_data is emptied before the new node's
            // attributes are copied, and a null value leaves it empty.
            set
            {
                m_data.Clear();
                _m_xml = value;
                if (_m_xml != null)
                {
                    for (int i = 0; i < _m_xml.attrCount(); i++)
                    {
                        m_data.Add(_m_xml.attr(i), _m_xml.attrStr(_m_xml.attr(i)));
                    }
                }
            }
        }
        
        /// <summary>
        /// For example, "custom=36:teamplay=1" yields custom→36 and teamplay→1. Segments without
        /// '=' are skipped, "a=b=c" keeps only a→b, and a repeated key throws from Dictionary.Add.
        /// m_xml is left as it was.
        /// </summary>
        public void fromString(string convention)
        {
            m_data.Clear ();
            string[] SplitConvention = convention.Split(new char[] { ':' });
            foreach (string CS in SplitConvention)
            {
                string[] KeyAndValue = CS.Split(new char[]{'='});
                if (KeyAndValue.Length < 2)
                    continue;
                
                m_data.Add(KeyAndValue[0], KeyAndValue[1]);
            }
        }
        
        /// <summary>
        /// Returns null without a table or with no settings, and an empty dictionary for an unknown
        /// handle. The ten durak2 handles share durakFilter, and bkozel2 and bura share buraFilter.
        /// </summary>
        public Dictionary<string, string> toDictionaryFromHandle(string handle)
        {
            if (m_table == null)
                return null;
            
            if (m_data.Count == 0)
                return null;
            
            Dictionary<string, string> ret = new Dictionary<string, string>();
            if (m_table.m_handle == "durak2_teams")
            {
                durakFilter(ret);
            }
            else if (m_table.m_handle == "durak2_teams_p")
            {
                durakFilter(ret);
            }
            else if (m_table.m_handle == "durak2_podkidnoy")
            {
                durakFilter(ret);
            }
            else if (m_table.m_handle == "durak2_perevodnoy")
            {
                durakFilter(ret);
            }
            else if (m_table.m_handle == "durak2_dozavala")
            {
                durakFilter(ret);
            }
            else if (m_table.m_handle == "durak2_teams_offline")
            {
                durakFilter(ret);
            }
            else if (m_table.m_handle == "durak2_teams_p_offline")
            {
                durakFilter(ret);
            }
            else if (m_table.m_handle == "durak2_offline")
            {
                durakFilter(ret);
            }
            else if (m_table.m_handle == "durak2_perevodnoy_offline")
            {
                durakFilter(ret);
            }
            else if (m_table.m_handle == "durak2_dozavala_offline")
            {
                durakFilter(ret);
            }
            else if (m_table.m_handle == "nardid")
            {
                nardidFilter(ret);
            }
            else if (m_table.m_handle == "bkozel2")
            {
                buraFilter(ret);
            }
            else if (m_table.m_handle == "bura")
            {
                buraFilter(ret);
            }

            return ret;
        }
        
        /// <summary>
        /// The bet is divided by 100 before formatting, so 5000 is shown as 50. Places is the count
        /// of m_table.m_places.
        /// </summary>
        private void durakFilter(Dictionary<string, string> convention)
        {
            string bet = LGCommon.moneyFormatted(m_table.m_bet / 100);
            convention["durak.durak_full_info_bet"] = bet;
            
            string places = m_table.m_places.Count.ToString();
            convention["durak.durak_full_info_places"] = places;

            string timeturn = LGCommon.timeFormatted(m_table.m_turnTime);
            convention["durak.durak_full_info_turn_time"] = timeturn;

            string timegame = LGCommon.timeFormatted(m_table.m_gameTime);
            convention["durak.durak_full_info_game_time"] = timegame;

            // The indexer throws KeyNotFoundException when no "custom" setting exists, so durak
            // tables need that key.
            string deck = m_data["custom"];
            convention["durak.durak_full_info_deck"] = deck;
            
            // if teamplay
            string ts_team_play = string.Empty;
            // When "teamplay" is missing, TryGetValue sets ts_team_play to null and a "0" default
            // is written into m_data. Either way the entry shows no; only "1" shows yes.
            if (!m_data.TryGetValue("teamplay", out ts_team_play))
            {
                m_data["teamplay"] = "0";
            }
            if (ts_team_play == "1")
            {
                convention["durak.durak_full_info_team"] = localizable("durak.durak_info_yes");
            }
            else
            {
                convention["durak.durak_full_info_team"] = localizable("durak.durak_info_no");
            }
            
            // Throw-in is shown as yes whatever the settings are.
            convention["durak.durak_full_info_throwin"] = localizable("durak.durak_info_yes");
            
            // attacker pass on no beat
            string ts_game_type = string.Empty;
            if (!m_data.TryGetValue("gametype", out ts_game_type))
            {
                m_data["gametype"] = "0";
            }
            // Only gametype "2" shows pass as yes. A missing key writes "0" into m_data and shows
            // no.
            if (ts_game_type == "2")
            {
                convention["durak.durak_full_info_pass"] = localizable("durak.durak_info_yes");
            }
            else
            {
                convention["durak.durak_full_info_pass"] = localizable("durak.durak_info_no");
            }
            
            // These two entries are constant and do not depend on m_data.
            convention["durak.durak_full_info_first_beat"] = localizable("durak.durak_full_info_first_beat_card");
            convention["durak.durak_full_info_no_pass_on_first_turn"] = localizable("durak.durak_info_yes");
        }
        
        /// <summary>
        /// Writes the same five entries as durakFilter, under the same durak keys, with no rule
        /// entries. The "custom" setting must exist.
        /// </summary>
        private void buraFilter(Dictionary<string, string> convention)
        {
            string bet = LGCommon.moneyFormatted(m_table.m_bet / 100);
            convention["durak.durak_full_info_bet"] = bet;
            
            string places = m_table.m_places.Count.ToString();
            convention["durak.durak_full_info_places"] = places;
            
            string timeturn = LGCommon.timeFormatted(m_table.m_turnTime);
            convention["durak.durak_full_info_turn_time"] = timeturn;
            
            string timegame = LGCommon.timeFormatted(m_table.m_gameTime);
            convention["durak.durak_full_info_game_time"] = timegame;
            
            string deck = m_data["custom"];
            convention["durak.durak_full_info_deck"] = deck;
        }
        
        /// <summary>
        /// Entries are added in stages, and the method can stop early. Without "color", only bet,
        /// places and times appear. Without "swapsides", the colour is shown, "0" is written into
        /// m_data, and the swap and mars entries are left out. "mars" is read with the indexer, so
        /// it must exist whenever swapsides does.
        /// </summary>
        private void nardidFilter(Dictionary<string, string> convention)
        {
            string bet = LGCommon.moneyFormatted(m_table.m_bet / 100);
            convention["nardi.nardi_full_info_bet"] = bet;
            
            string places = m_table.m_places.Count.ToString();
            convention["nardi.nardi_full_info_places"] = places;

            string timeturn = LGCommon.timeFormatted(m_table.m_turnTime);
            convention["nardi.nardi_full_info_turn_time"] = timeturn;

            string timegame = LGCommon.timeFormatted(m_table.m_gameTime);
            convention["nardi.nardi_full_info_game_time"] = timegame;
            
            string color = string.Empty;
            if (!m_data.TryGetValue("color", out color))
            {
                return;
            }
            // Colour "1" shows white; any other value shows black.
            if (color == "1")
            {
                convention["nardi.nardi_full_info_color"] = localizable("nardi.nardi_convention_color_white");
            }
            else
            {
                convention["nardi.nardi_full_info_color"] = localizable("nardi.nardi_convention_color_black");
            }
            
            string ts_swap_color_after_game = string.Empty;
            if (!m_data.TryGetValue("swapsides", out ts_swap_color_after_game))
            {
                m_data["swapsides"] = "0";
                return;
            }
            if (ts_swap_color_after_game == "1")
            {
                convention["nardi.nardi_full_info_swap"] = localizable("nardi.nardi_info_yes");
            }
            else
            {
                convention["nardi.nardi_full_info_swap"] = localizable("nardi.nardi_info_no");
            }
            
            if (m_data["mars"] == "1")
            {
                convention["nardi.nardid_full_info_mars"] = localizable("nardi.nardi_info_yes");
            }
            else
            {
                convention["nardi.nardid_full_info_mars"] = localizable("nardi.nardi_info_no");
            }
        } 
        
        /// <summary>
        /// Only "nardid" changes the value. The part before the first comma is parsed as an int,
        /// with nonzero giving "M" and zero giving "-", so "1,0" becomes "M". Every other handle
        /// returns the input unchanged. int.Parse throws on a non-numeric part, and m_table must be
        /// set.
        /// </summary>
        public string expandCustomField(string custom)
        {
            if (m_table.m_handle == "durak2_podkidnoy")
            {
            }
            else if (m_table.m_handle == "durak2_teams") { }
            else if (m_table.m_handle == "durak2_perevodnoy") { }
            else if (m_table.m_handle == "durak2_teams_p") { }
            else if (m_table.m_handle == "durak2_dozavala") { }
            else if (m_table.m_handle == "nardid")
            {
                custom = custom.Split(new char[] {','})[0];
                if (int.Parse(custom) != 0)
                {
                    custom = "M";
                }
                else
                {
                    custom = "-";
                }
            }
            return custom;
        }
        
        /// <summary>
        /// Returns display lines. For the five listed durak handles this is a single deck line: the
        /// prefix plus custom. For "nardid", a "mars,color" value gives a colour line followed by a
        /// mars line, so "1,0" gives colour black, then mars yes. Any other handle, including the
        /// offline durak ones, gives an empty array.
        /// </summary>
        public string[] expandCustomField2(string custom)
        {
            List<string> toRet = new List<string>();
            if (m_table.m_handle == "durak2_podkidnoy")
            {
                custom = localizable("durak.durak_info", "CARDS IN DECK: ") + custom;
                toRet.Add(custom);
            }
            else if (m_table.m_handle == "durak2_teams")
            {
                custom = localizable("durak.durak_info", "CARDS IN DECK: ") + custom;
                toRet.Add(custom);
            }
            else if (m_table.m_handle == "durak2_perevodnoy")
            {
                custom = localizable("durak.durak_info", "CARDS IN DECK: ") + custom;
                toRet.Add(custom);
            }
            else if (m_table.m_handle == "durak2_teams_p")
            {
                custom = localizable("durak.durak_info", "CARDS IN DECK: ") + custom;
                toRet.Add(custom);
            }
            else if (m_table.m_handle == "durak2_dozavala")
            {
                custom = localizable("durak.durak_info", "CARDS IN DECK: ") + custom;
                toRet.Add(custom);
            }
            else if (m_table.m_handle == "nardid")
            {
                string []cs = custom.Split(new char[]{','});
                string CMARS = cs[0];
                string CCOLOR = string.Empty;
                // A colour is read only when there are exactly two parts, so "1,0,1" produces only
                // the mars line.
                if (cs.Length == 2)
                    CCOLOR = cs[1];
                
                // Here only a parsed value of exactly 1 counts as yes, whereas expandCustomField
                // maps any nonzero value to "M".
                if (int.Parse(CMARS) == 1)
                {
                    CMARS = localizable("nardi.nardi_info_yes", "yes");
                }
                else
                {
                    CMARS = localizable("nardi.nardi_info_no", "no");
                }
                CMARS = localizable("nardi.nardid_info_right", "MARS: ") + CMARS;
                if (cs.Length == 2)
                {
                    if (int.Parse(CCOLOR) == 1)
                    {
                        CCOLOR = localizable("nardi.nardi_info_white", "white");
                    }
                    else
                    {
                        CCOLOR = localizable("nardi.nardi_info_black", "black");
                    }
                    CCOLOR = localizable("nardi.nardi_info_left", "COLOR: ") + CCOLOR;
                }
                
                if(cs.Length == 2)
                {
                    toRet.Add(CCOLOR);
                    toRet.Add(CMARS);
                }
                else
                {
                    toRet.Add(CMARS);
                }
            }

            return toRet.ToArray();
        }
        
        /// <summary>
        /// Must be set before toDictionaryFromHandle can return entries. The expand methods
        /// dereference it without a check.
        /// </summary>
        public LGMTable m_table;
        
        private LGData _m_xml;
        
        /// <summary>
        /// Setting name to value. The filters both read it and add defaults to it.
        /// </summary>
        private Dictionary<string, string> m_data;
    }
}
