/*
 * Describes one proxy endpoint as two strings read from a node named proxy; LGSessionConfig builds
 * one per child of its connect node and keeps those that parse.
 */
namespace SELSALIO.Modules.Session
{
    using Common;

    public class LGSessionProxy : LGObject
    {
        public string      m_sock;
        public string      m_cgi;

        public LGSessionProxy()
        {
            m_sock = null;
            m_cgi  = null;
        }

        public LGSessionProxy(LGData data)
        {
            m_sock = null;
            m_cgi  = null;
            fromData(data);
        }

        public bool fromData(LGData data)
        {
            if (data == null)
            {
                logMsg("config open failed - bad xml");
                return false;
            }
            if (data.name() != "proxy")
            {
                logMsg("config open failed - no proxy node");
                return false;
            }

            m_sock = data.attrStr("sock");
            m_cgi  = data.attrStr("cgi");

            // Succeeds only when both attributes came back non-null; a failed parse can still
            // leave one field set.
            return m_sock != null && m_cgi != null;
        }
    }
}
