/*
 * Sends app analytics to a Google Analytics V3 object. The track* methods only delegate to their
 * ga* counterparts. trackInit takes the analytics object from LGVRoot.current and starts a
 * session, and it must run before any other call because m_googleAnalytics is only set there.
 * Events are tagged with the version that LGConfig gives for the current project name.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Common
{
	public class LGTracker : LGObject
	{
		private GoogleAnalyticsV3 m_googleAnalytics;

		public LGTracker()
		{
		}

		public void trackInit ()
		{
			gaTrackInit(LGVRoot.current.GoogleAnalytics);
		}

		public void trackLaunch ()
		{
			gaTrackLaunch();
		}

		public void trackScreen (string name)
		{
			gaTrackScreen(name);
		}

		public void trackEvent (string ev, string info, int error)
		{
			gaTrackEvent(ev, info, error);
		}

		public void trackBuy (string ev, string trId, string name, string purchase, string currency, string cash, string amount, int error)
		{
			gaTrackBuy(ev, trId, name, purchase, currency, cash, amount, error);
		}
		
		public void gaTrackInit(GoogleAnalyticsV3 googleAnalytics)
		{
			m_googleAnalytics=googleAnalytics;
			m_googleAnalytics.StartSession();
		}
		
		public void gaTrackLaunch()
		{
			// Logs under category "app" with an action of "launch - " plus the project version.
			m_googleAnalytics.LogEvent("app", "launch - "+LGConfig.versionByProject(LGVRoot.current.ProjectName), "launch application", 1);
			logMsg("GAI: launch ok");
		}

		public void gaTrackScreen(string name)
		{
			m_googleAnalytics.LogScreen(name);
		}
		
		public void gaTrackEvent(string ev, string info, int error)
		{
			// The label depends on info: with ev "login", info "" and error 0 it is "error=0";
			// with info "ok" it is "ok; error=0".
			m_googleAnalytics.LogEvent("app", ev+" - "+LGConfig.versionByProject(LGVRoot.current.ProjectName), info.Length > 0 ? info+"; error="+error : "error="+error, 1);
			logMsg("GAI: "+ev+" ok");
		}

		public void gaTrackBuy(string ev, string trId, string name, string purchase, string currency, string cash, string amount, int error)
		{
			// Only "buy_cash" and "buy_free" are sent to analytics; any other ev only reaches the
			// log line at the end.
			if(ev == "buy_cash") 
			{
				m_googleAnalytics.LogEvent("bank_cash", ev, "name:"+name+"; purchase:"+purchase+"; currency:"+currency+"; cash:"+cash+"; amount:"+amount+"; error:"+error, 1);
			}
			else if(ev == "buy_free") 
			{
				m_googleAnalytics.LogEvent("bank_free", ev,"name:"+name+"; purchase:"+purchase+"; currency:"+currency+"; cash:"+cash+"; amount:"+amount+"; error:"+error, 1);
			}

		    // A transaction and item are recorded only for paid purchases with error 0; the cash
		    // string is parsed to double and then cast to float as revenue, with tax and shipping
		    // set to 0.
		    if(ev == "buy_cash" && error == 0)
		    {
				m_googleAnalytics.LogTransaction(trId, "Buy points", (float)LGCommon.stringToDouble(cash), 0, 0 , currency);
				m_googleAnalytics.LogItem(trId, name, purchase, "Buy points", (float)LGCommon.stringToDouble(cash), 1 , currency);
		    }
			
			logMsg("GAI: "+ev+" ok for "+purchase);
		}

		private bool isValid()
		{
			return false;
		}
	}
}
