/*
 * Plain holder for a client's IP address and its numeric language, country and city codes, filled
 * either directly or from the matching attributes of a data node.
 */
namespace SELSALIO.Modules.Session
{
    using Common;

    public class LGSessionLocation : LGObject
    {
        public string    m_ip;
        public int       m_language;
        public int       m_country;
        public int       m_city;

        public LGSessionLocation()
        {
            m_ip        = null;
            m_country   = 0;
            m_city      = 0;
            m_language   = 0;
        }

        public LGSessionLocation(string ip, int language, int country, int city)
        {
            m_ip       = ip;
            m_language = language;
            m_country  = country;
            m_city     = city;
        }

        /// <summary>
        /// Unlike the proxy and config parsers, this checks nothing and always returns true.
        /// </summary>
        public bool fromData(LGData data)
        {
            m_ip       = data.attrStr("ip");
            m_country  = data.attrInt("country");
            m_city     = data.attrInt("city");
            m_language = data.attrInt("language");
            return true;
        }
    }
}
