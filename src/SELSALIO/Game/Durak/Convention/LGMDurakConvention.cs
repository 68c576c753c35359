/*
 * Holds the Durak table settings and converts them to and from LGData attributes. doLoadConvention
 * and doSaveConvention handle the same attribute set in opposite directions. loadDefault first
 * tries restoreConvention and falls back to hard-coded defaults only when nothing is stored. In
 * both the load path and the default path, the adapter's game handle overrides m_gameType and
 * m_team whenever it matches one of the listed handles, so the handle wins over any stored value.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Durak;

namespace SELSALIO.Game.Durak.Convention {
  public class LGMDurakConvention : LGMGameConvention {

    public int m_gameType;
    public bool m_team;
    public bool m_addnearonly;
    public bool m_priority;
    public bool m_quick;
    public int m_rules;
    public int m_deck;

    public LGMDurakConvention() 
      : base() {

      m_gameType = 1;
      m_team = false;
      m_addnearonly = false;
      m_priority = false;
      m_quick = false;
      m_rules = 1;
      m_deck = 1;
    }

    /// <summary>
    /// The addnearonly, priority and quick flags count as set only when the stored value is exactly
    /// 2, so 1, 0 or a missing value gives false. teamplay instead compares against 1.
    /// </summary>
    protected override sealed void doLoadConvention( LGData d ) {
      m_team = d.attrInt("teamplay") == 1;
      m_addnearonly = d.attrInt("addnearonly") == 2;
      m_priority = d.attrInt("priority") == 2;
      m_quick = d.attrInt("quick") == 2;

      m_gameType = d.attrInt("gametype");
      m_rules = d.attrInt("rules");
      m_deck = d.attrInt("deck");

      // The handle checks run after the attributes are read, so a matching handle replaces the
      // stored gametype and teamplay. With no match, the stored values stay.
      if ( m_adapter.gameHandle() == "durak2_podkidnoy" 
      || m_adapter.gameHandle() == "durak2_offline" ) 
      {
        m_gameType = 1;
        m_team = false;
      }
      if ( m_adapter.gameHandle() == "durak2_perevodnoy" 
      || m_adapter.gameHandle() == "durak2_perevodnoy_offline" ) 
      {
        m_gameType = 2;
        m_team = false;
      }
      if ( m_adapter.gameHandle() == "durak2_dozavala" 
      || m_adapter.gameHandle() == "durak2_dozavala_offline" ) 
      {
        m_gameType = 3;
        m_team = false;
      }
      if ( m_adapter.gameHandle() == "durak2_teams" 
      || m_adapter.gameHandle() == "durak2_teams_offline" ) 
      {
        m_gameType = 1;
        m_team = true;
      }
      if ( m_adapter.gameHandle() == "durak2_teams_p" 
      || m_adapter.gameHandle() == "durak2_teams_p_offline" ) 
      {
        m_gameType = 2;
        m_team = true;
      }
    }

    /// <summary>
    /// Writes the flags back in the encoding doLoadConvention reads: teamplay as 1/0 and the other
    /// three as 2/1. insurance, team_size and teams are written with fixed values whatever the
    /// settings are.
    /// </summary>
    protected override sealed void doSaveConvention( LGData d ) {
      d.attrAddInt("insurance", 0);
      d.attrAddInt("team_size", 1);
      d.attrAddStr("teams", string.Empty);
      d.attrAddInt("teamplay", m_team ? 1 : 0);
      d.attrAddInt("addnearonly", m_addnearonly ? 2 : 1);
      d.attrAddInt("priority", m_priority ? 2 : 1);
      d.attrAddInt("quick", m_quick ? 2 : 1);

      d.attrAddInt("gametype", m_gameType);
      d.attrAddInt("rules", m_rules);
      d.attrAddInt("deck", m_deck);
    }

    /// <summary>
    /// Keeps m_bet equal to m_chipPrice times m_chipCount, here 2500 * 1 = 2500.
    /// </summary>
    void setDefaultBet() {
      m_chipPrice = 2500;
      m_chipCount = 1;
      m_bet = m_chipPrice * m_chipCount;
    }

    public override void loadDefault() {
      LGData data = restoreConvention();

      if ( data != null ) {
        loadConvention(data);
        // Recomputes the bet from the loaded chip price and count rather than taking it from the
        // stored data.
        m_bet = m_chipPrice * m_chipCount;
      } 
      else {
        m_name = string.Empty;
        m_placeCount = 2;
        setDefaultBet();
        m_fee = 11;
        m_timeTurn = 20;
        m_timeGame = 60;
        m_password = string.Empty;
        m_private = false;
        m_watch = true;


        // If the handle matches none of these, m_gameType and m_team keep whatever they held
        // before, which on a fresh object are the constructor values.
        if ( m_adapter.gameHandle() == "durak2_podkidnoy" 
        || m_adapter.gameHandle() == "durak2_offline" ) 
        {
          m_gameType = 1;
          m_team = false;
        }
        if ( m_adapter.gameHandle() == "durak2_perevodnoy" 
        || m_adapter.gameHandle() == "durak2_perevodnoy_offline" ) 
        {
          m_gameType = 2;
          m_team = false;
        }
        if ( m_adapter.gameHandle() == "durak2_dozavala" 
        || m_adapter.gameHandle() == "durak2_dozavala_offline" ) 
        {
          m_gameType = 3;
          m_team = false;
        }
        if ( m_adapter.gameHandle() == "durak2_teams" 
        || m_adapter.gameHandle() == "durak2_teams_offline" ) 
        {
          m_gameType = 1;
          m_team = true;
        }
        if ( m_adapter.gameHandle() == "durak2_teams_p" 
        || m_adapter.gameHandle() == "durak2_teams_p_offline" ) 
        {
          m_gameType = 2;
          m_team = true;
        }

        m_rules = 1;
        m_deck = 1;
        m_addnearonly = false;
        m_priority = false;
        m_quick = false;
      }
    }

    public override bool team() {
      return m_team;
    }
  }
}
