/*
 * Wraps an LGWebSocket in a string-message connection with its own state machine and event names.
 * connect, reconnect, disconnect and lost drive the inner socket. Its delayed connect and
 * disconnect events come back through onConnect and onDisconnect, which set m_state and m_error
 * and re-raise them as eventConnect, eventDisconnect or eventLost. After a successful connect,
 * periodic updates drain the socket's read queue in onUpdate, turning each frame into a string in
 * m_queue and raising eventMessage. Callers then pull those strings with hasMessages and
 * receiveStr, and send with sendStr.
 */
using System;
using System.Collections;
using SELSALIO.Common.Events;

namespace SELSALIO.Common.Sockets {
    public class LGSocketBasePack : LGObjectUpdate {
        public static String eventConnect = "/event/socketpack/connect";
        public static String eventDisconnect = "/event/socketpack/disconnect";
        public static String eventLost = "/event/socketpack/lost";
        public static String eventMessage = "/event/socketpack/message";

        public static int stateNone = 0;
        public static int stateConnect = 1;
        public static int stateBind = 2;
        public static int stateRun = 3;
        public static int stateLost = 4;
        public static int stateDisconnect = 5;
        public static int stateReconnect = 6;

        public static int errorNone = 0;
        public static int errorUnknown = 1;

        /// <summary>
        /// Strings decoded from received frames, oldest first; filled by onReceive and emptied by
        /// receiveStr, onConnect and clean.
        /// </summary>
        protected Queue m_queue;
        /// <summary>
        /// Last string passed to sendStr, kept as it was sent.
        /// </summary>
        protected string m_request;
        protected byte[] m_response;

        protected int m_state;
        protected LGWebSocket m_socket;

        protected int m_error;

        public LGSocketBasePack() {
            m_uniqueName = "socketpack";
            m_queue = new Queue();
            m_socket = new LGWebSocket();
            m_request = null;
            m_response = null;
            m_state = stateNone;
            m_error = errorNone;
        }

        protected override bool onCreate() {
            if(!base.onCreate())
                return false;
            if(!m_socket.create())
                return false;
            // Clearing first leaves only the two handlers below subscribed.
            eventUnsignAll();
            eventSign(LGWebSocket.eventConnect, this.onConnect);
            eventSign(LGWebSocket.eventDisconnect, this.onDisconnect);
            return true;
        }

        protected override void onDestroy() {
            m_socket.destroy();
            eventUnsignAll();
            base.onDestroy();
        }

        public bool connect(string url) {
            // Only an idle, lost or disconnected pack may start a connection; while connecting,
            // reconnecting or connected this returns false without touching the socket.
            if(m_state != stateNone && m_state != stateLost && m_state != stateDisconnect)
                return false;
            m_state = stateConnect;
            m_error = errorNone;
            logMsg("try to connect...");
            // The inner socket is reset first because LGWebSocket.connect refuses unless its own
            // state is stateNone; this also schedules a socket disconnect event.
            m_socket.disconnect();
            // A false result means creating or opening the socket failed at once; otherwise the
            // outcome arrives later through onConnect.
            if(!m_socket.connect(url)) {
                m_state = stateLost;
                m_error = errorUnknown;
                logMsg("connect error");
                return false;
            }
            return true;
        }

        public bool reconnect() {
            if(m_state != stateNone && m_state != stateLost && m_state != stateDisconnect)
                return false;
            logMsg("try to reconnect...");
            m_state = stateReconnect;
            m_error = errorNone;
            // An idle socket is reopened with the host remembered from the last connect. Otherwise
            // the socket is closed, and onDisconnect finishes the reconnect when it sees
            // stateReconnect. True means the attempt is under way, not that it succeeded.
            if(m_socket.isDisconnect()) {
                if(!m_socket.reconnect()) {
                    m_state = stateLost;
                    m_error = errorUnknown;
                    logMsg("reconnect error");
                    return false;
                }
                //wait ok
                return true;
            }
            logMsg("reconnect failed");
            m_socket.disconnect();
            return true;
        }

        protected virtual void onConnect(LGEvent e) {
            // A failed open leaves the pack lost and reports eventConnect with errorUnknown (1);
            // success reports it with 0.
            if(e.isError()) {
                m_state = stateLost;
                m_error = errorUnknown;
                logMsg("connect/reconnect error");
                eventSend(LGSocketBasePack.eventConnect, this, m_error);
                return;
            }
            m_state = stateConnect;
            m_error = errorNone;
            logMsg("connect ok");
            // Starts the periodic onUpdate polling that drains received frames.
            start(200); // every 200ms
            m_response = new byte[0];
            // Strings left from an earlier connection are dropped so receiveStr only sees this
            // session.
            m_queue.Clear();
            eventSend(LGSocketBasePack.eventConnect, this, 0); // ok
        }

        protected virtual void onDisconnect(LGEvent e) {
            // During a reconnect this disconnect is the socket being closed by reconnect(), so the
            // reopen is attempted here and, if it starts, the result is left to onConnect. If it
            // cannot start, the code falls through as a lost connection.
            if(m_state == stateReconnect) {
                m_state = stateConnect;
                m_error = errorNone;
                logMsg("connection close, reconnect...");
                if(m_socket.reconnect()) {
                    //wait ok
                    return;
                }
                logMsg("connection reconnect failed");
                m_state = stateLost;
                m_error = errorUnknown;
            }
            // A lost pack reports eventLost, passing on the socket's own error code from the
            // event.
            if(m_state == stateLost) {
                logMsg("connection close");
                m_state = stateLost;
                m_error = e.isError() ? errorUnknown : errorUnknown;
                eventSend(LGSocketBasePack.eventLost, this, e.m_error);
            } else {
                // Otherwise the pack becomes disconnected: an event without error raises
                // eventDisconnect, one carrying an error raises eventLost.
                logMsg("connection lost");
                m_state = stateDisconnect;
                m_error = e.isError() ? errorUnknown : errorNone;
                if(m_error == 0) {
                    eventSend(LGSocketBasePack.eventDisconnect, this, e.m_error); // disconnected ok
                } else {
                    eventSend(LGSocketBasePack.eventLost, this, e.m_error); // disconnected unexpectly
                }
            }
        }

        public bool sendStr(string str) {
            // Returns false unless the socket is open. True only means the frame was handed to
            // write, which on failure disconnects the socket instead of reporting back.
            if(!m_socket.isConnect())
                return false;
            //log
            m_request = str;
            logMsg("pack sent -\n" + str);
            //pack
            LGSocketData sdata = new LGSocketData();
            // loadBytes appends a zero byte, so the frame sent is the encoded string plus a
            // terminating 0.
            sdata.loadBytes(LGCommon.stringToBytes(str));
            //do write
            m_socket.write(sdata);
            return true;
        }

        public string receiveStr() {
            // Queue.Dequeue throws InvalidOperationException when the queue is empty, so check
            // hasMessages first.
            return (string)m_queue.Dequeue();
        }

        public void close() {
            disconnect();
        }

        public void disconnect() {
            // The state is set before the socket closes so onDisconnect treats the resulting event
            // as an intended disconnect; the socket is only closed when fully connected.
            m_state = stateDisconnect;
            m_error = errorNone;
            logMsg("disconnect...");
            if(m_socket.isConnect())
                m_socket.disconnect();
        }

        public void clean() {
            // Returns the pack to stateNone and stops the periodic updates, so connect is allowed
            // again and no more frames are drained.
            m_state = stateNone;
            m_error = errorNone;
            m_request = null;
            m_response = null;
            stop();
            m_queue.Clear();
        }

        public bool isConnect() {
            return m_socket.isConnect();
        }

        public bool hasMessages() {
            return m_queue.Count != 0;
        }

        public bool error() {
            return m_error != errorNone;
        }

        public bool isConnected() {
            // True after connect is called as well as after the open succeeds, since both set
            // stateConnect; isConnect reports the socket's own open state instead.
            return m_state == stateConnect;
        }

        public void lost() {
            logMsg("looks like connection lost");
            // Marking the state lost before closing makes onDisconnect raise eventLost for the
            // resulting disconnect event.
            m_state = stateLost;
            m_error = errorUnknown;
            m_socket.disconnect();
        }

        //LGObjectUpdate
        protected override void onUpdate(long now) {
            // Nothing is read unless the socket is open and has frames waiting; then every queued
            // frame is drained in one pass.
            if(m_socket == null)
                return;
            if(!m_socket.isConnect())
                return;
            if(!m_socket.isRead())
                return;
            LGSocketData data = m_socket.read();
            while(data != null) {
                onReceive(data.m_data);
                data = m_socket.read();
            }
        }

        /// <summary>
        /// Decodes a frame into a string, queues it for receiveStr and raises eventMessage, which
        /// carries the pack's current error code rather than anything about the frame.
        /// </summary>
        protected virtual void onReceive(byte[] data) {
            string str = LGCommon.bytesToString(data);
            m_queue.Enqueue(str);
            logMsg("Pack received:" + str);
            eventSend(LGSocketBasePack.eventMessage, this, m_error);
        }
    }
}
