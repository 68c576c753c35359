/*
 * Sends a session pack over HTTP and routes the reply back. queryPack stores the pack and
 * callback, sets headers from the pack and sends its bytes. onReceive parses the response bytes
 * held by the base class, records the error code and message on the pack's request, then fires the
 * callback.
 */
using System;
using BestHTTP;

namespace SELSALIO.Modules.Session
{
    using SELSALIO.Common;
    using SELSALIO.Common.Http;
    using SELSALIO.Common.Events;
    public class LGHttpPack : LGHttp
    {
        protected LGSessionPack    m_pack;
        protected LGCallback       m_cb;

        //--
        //-- Init
        //--
        public LGHttpPack()
        {
            m_pack     = null;
            m_cb       = null;
        }

        //--
        //-- Object functionality
        //--
        public LGSessionPack pack()
        {
            return m_pack;
        }

        //--
        //-- Send query
        //--
        public void queryPack(string url, LGSessionPack pack, LGCallback cb)
        {
            m_pack      = pack;
            m_cb         = cb;

            // Clearing first keeps headers from an earlier query off this one.
            headerClear();
            headerAdd(m_pack.toHttpParam()); 

            query(url, m_pack.toHttpBytes());
        }

        //--
        //-- Http abstractions implements
        //--
        public override void cancel()
        {
            base.cancel();
        }

        public override void clean()
        {
            base.clean();

            m_pack      = null;
            m_cb        = null;
        }

        protected override void onReceive(HTTPRequest request, HTTPResponse response)
        {
            LGData data        = LGData.lgDataFromString(LGCommon.bytesToString(m_response));

            // An unparseable body becomes error 1; otherwise the result is the server's error
            // code, or 0 for success.
            if (data == null)  m_error = 1;
            else               m_error = data.isError() ? data.error() : 0;

            m_pack.request().error(m_error);

            m_pack.request().msgSet(data);

            m_cb.execute(LGEvent.lgEvent(string.Empty, (long)m_pack.request().error(), this, m_pack.request()));
            // Cleared after firing, so a new queryPack must supply the next callback.
            m_cb = null;
        }
    }
}
