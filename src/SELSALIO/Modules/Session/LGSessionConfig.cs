/*
 * Holds session settings parsed from a config node: announcement and emergency display flags, an
 * announcement period and a proxy list, stamped with the load time. The stamp keeps the config
 * fresh for m_configTimeout afterwards, and isExpire and isValid both test that window.
 * proxySelect makes the first listed proxy active for proxyActive.
 */
using System.Collections;

namespace SELSALIO.Modules.Session
{
    using Common;

    public class LGSessionConfig : LGObject
    {
        public long              m_configTime;
        public const long       m_configTimeout = 30000;

        public ArrayList        m_proxyList;
        public LGSessionProxy   m_proxy;

        public bool             m_announceShow;
        public long             m_announcePeriod;

        public bool             m_emergencyShow;

        public LGSessionConfig()
        {
            m_uniqueName  = "session config";
            m_configTime  = 0;
            m_proxyList   = new ArrayList();

            m_announceShow  = false;
            m_announcePeriod= 0;
        
            m_emergencyShow = false;
        }

        public LGSessionConfig(LGData data)
        {
            m_uniqueName  = "session config";
            m_configTime  = 0;
            m_proxyList   = new ArrayList();

            m_announceShow     = false;
            m_announcePeriod   = 0;

            m_emergencyShow = false;

            // The result is discarded; a null or misnamed node leaves m_configTime at 0, so
            // isValid stays false.
            fromData(data);
        }

        public bool fromData(LGData data)
        {
            if (data == null)
            {
                logMsg("config open failed - bad xml");
                return false;
            }
            if (data.name() != "config")
            {
                logMsg("config open failed - no config node");
                return false;
            }

            // Stamped before the proxies are read, so a config with no usable proxy still counts
            // as fresh even though fromData returns false.
            m_configTime        = LGCommon.now();
            m_announceShow      = data.attrStr("show.announce")         == "yes";
            m_announcePeriod    = data.attrInt("show.announce_period");
            m_emergencyShow     = data.attrStr("show.emergency")        == "yes";

            LGData connect      = data.node("connect"); 
            // Rejected entries are skipped; m_proxyList is never cleared here, so a second
            // fromData call appends to the earlier list.
            for (int i=0; i<connect.nodeCount(); i++)
            {
                LGData proxy                  = connect.node(i);
                LGSessionProxy serverProxy    = new LGSessionProxy();

                if (!serverProxy.fromData(proxy))
                    continue;
                 m_proxyList.Add(serverProxy);
            }
            return m_proxyList.Count > 0;
        }

        public bool isExpire()
        {
            // Example: a config loaded at 1000 is expired from 31001 onward, and an unloaded one
            // with time 0 is always expired.
            return (m_configTime <= 1 || LGCommon.now() > m_configTime + m_configTimeout);
        }

        public bool isValid()
        {
            return (m_configTime >= 1 && !(LGCommon.now() > m_configTime + m_configTimeout));
        }

        public LGSessionProxy proxyActive()
        {
            return m_proxy;
        }

        public LGSessionProxy proxySelect()
        {
            if (m_proxyList.Count < 1)
            {
                m_proxy = null;
                return null;
            }
            return m_proxy = (LGSessionProxy)m_proxyList[0];
        }
    }
}
