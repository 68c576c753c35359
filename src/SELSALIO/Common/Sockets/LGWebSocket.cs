/*
 * Wraps a BestHTTP WebSocket as a small state machine (none, connecting, connected) that reports
 * results as delayed events. connect creates and opens the socket and hooks four callbacks.
 * OnConnect, OnError and OnDisconnect turn the library's callbacks into eventConnect or
 * eventDisconnect, with clean detaching the callbacks and resetting state. Incoming binary
 * messages are copied into LGSocketData and queued under a lock; callers poll them with isRead and
 * read, and send through write. onRead and onWrite are hooks for subclasses and do nothing here.
 */
using System;
using System.Collections;

namespace SELSALIO.Common.Sockets {
    public class LGWebSocket : LGObject {
        /*
         * event
         */
        public static String eventConnect = "/event/socket/connect"; // delay
        public static String eventDisconnect = "/event/socket/disconnect"; // delay
        public static long errorNone = 0;
        public static long errorUnknown = 1;
        public static int stateNone = 0;
        public static int stateConnecting = 2;
        public static int stateConnected = 3;

        protected int m_state;
        protected BestHTTP.WebSocket.WebSocket m_socket;
        protected Queue m_readQueue;
        protected string m_host;
        /// <summary>
        /// Error code of the last failure; disconnect carries it across clean so the disconnect
        /// event and isLost can see it.
        /// </summary>
        protected long m_error;

        public LGWebSocket() {
            m_uniqueName = "socket";
            m_state = stateNone;
            m_socket = null;
            m_readQueue = new Queue();
            m_host = null;
            m_error = errorNone;
        }

        protected override bool onCreate() {
            if(!base.onCreate())
                return false;
            eventUnsignAll();
            return true;
        }

        protected override void onDestroy() {
            eventUnsignAll();
            disconnect();
            base.onDestroy();
        }

        public string host() {
            return m_host;
        }

        public int state() {
            return m_state;
        }

        public bool connect(string host) {
            logMsg("connect...");
            if(host == null) {
                logMsg("connect failed: invalid host");
                return false;
            }
            // connect only starts from stateNone, so a pending or open socket must be closed with
            // disconnect first.
            if(m_state != stateNone) {
                logMsg("connect failed: busy");
                return false;
            }
            m_error = errorNone;
            m_host = host;
            string url = host;
            try {
                // A malformed URI throws here; the failure is reported through eventConnect as
                // well as the false return.
                m_socket = new BestHTTP.WebSocket.WebSocket(new Uri(url));
            } catch(Exception e) {
                logMsg("connect failed" + e.Message);
                clean();
                m_error = LGWebSocket.errorUnknown;
                eventDelay(eventConnect, this, m_error);
                return false;
            }
            // Copies the library's global proxy settings, if any, onto this socket's request.
            if(BestHTTP.HTTPManager.Proxy != null)
                m_socket.InternalRequest.Proxy = new BestHTTP.HTTPProxy(BestHTTP.HTTPManager.Proxy.Address, BestHTTP.HTTPManager.Proxy.Credentials, false);
            m_socket.OnOpen += OnConnect;
            // Only binary frames are handled; no text-message callback is attached.
            m_socket.OnBinary += OnMessage;
            m_socket.OnClosed += OnDisconnect;
            m_socket.OnError += OnError;
            // The state is set before Open so that OnConnect and OnError, which check for
            // stateConnecting, act on callbacks from this attempt.
            m_state = stateConnecting;
            try {
                m_socket.Open();
            } catch(Exception e) {
                logMsg("connect failed" + e.Message);
                clean();
                m_error = LGWebSocket.errorUnknown;
                eventDelay(eventConnect, this, m_error);
                return false;
            }
            return true;
        }

        public bool reconnect() {
            logMsg("try to reconnect " + m_host);
            // Reuses the host stored by the last connect; if none was ever given it is null and
            // connect fails.
            return connect(m_host);
        }

        public void disconnect() {
            logMsg("disconnect...");
            // clean resets m_error, so it is saved and restored to let the disconnect event carry
            // the cause; the event is scheduled even when no socket was open.
            long error = m_error;
            clean();
            m_error = error;
            logMsg("disconnected ok");
            eventDelay(eventDisconnect, this, m_error);
        }

        protected void clean() {
            if(m_socket != null) {
                // Handlers are detached before Close so callbacks from the closing socket no
                // longer reach this object.
                m_socket.OnOpen -= OnConnect;
                m_socket.OnBinary -= OnMessage;
                m_socket.OnClosed -= OnDisconnect;
                m_socket.OnError -= OnError;
                m_socket.Close();
                m_socket = null;
            }
            m_state = stateNone;
            m_error = errorNone;
        }

        protected virtual LGSocketData makeReadData(byte[] buffer, int length) {
            LGSocketData data = new LGSocketData();
            // Received frames get no terminator, unlike written ones built with end set to true.
            if(!data.load(buffer, length, false))
                return null;
            return data;
        }

        protected virtual LGSocketData makeWriteData(byte[] buffer, int length) {
            LGSocketData data = new LGSocketData();
            if(!data.load(buffer, length, true))
                return null;
            return data;
        }

        private void OnConnect(BestHTTP.WebSocket.WebSocket ws) {
            // Open callbacks outside a connect attempt are ignored, and an open callback while the
            // socket is not open counts as a failed connect.
            if(m_state != LGWebSocket.stateConnecting)
                return;
            if(!m_socket.IsOpen) {
                logMsg("connect failed");
                clean();
                m_error = LGWebSocket.errorUnknown;
                eventDelay(eventConnect, this, m_error);
                return;
            }
            m_error = LGWebSocket.errorNone;
            m_state = stateConnected;
            logMsg("connect ok");
            eventDelay(eventConnect, this, errorNone);
        }

        private void OnMessage(BestHTTP.WebSocket.WebSocket ws, byte[] message) {
            // Messages arriving after the state has left stateConnected are dropped.
            if(!isConnect()) {
                logMsg("OnMessage: not connected");
                return;
            }
            try {
                LGSocketData data = makeReadData(message, message.Length);
                // The read queue is shared between these callbacks and read and isRead, so every
                // access holds its SyncRoot lock.
                lock(m_readQueue.SyncRoot) {
                    string str = LGCommon.bytesToString(data.m_data, data.m_data.Length);
                    logMsg("receive " + str.Length + "b\n" + str);
                    m_readQueue.Enqueue(data);
                }
            } catch(Exception e) {
                // Any failure while copying or queuing a message ends the connection with
                // errorUnknown.
                m_error = LGWebSocket.errorUnknown;
                logMsg("read error - " + e.Message);
                disconnect();
            }
        }

        private void OnDisconnect(BestHTTP.WebSocket.WebSocket ws, ushort code, string message) {
            // Frames not yet read are discarded when the connection closes.
            lock(m_readQueue.SyncRoot) {
                m_readQueue.Clear();
            }
            disconnect();
        }

        private void OnError(BestHTTP.WebSocket.WebSocket ws, Exception ex) {
            m_error = LGWebSocket.errorUnknown;
            logMsg("error");
            // An error while still connecting is reported as a failed eventConnect; once connected
            // it becomes a disconnect carrying error 1.
            if(m_state == LGWebSocket.stateConnecting) {
                logMsg("connect failed");
                clean();
                m_error = LGWebSocket.errorUnknown;
                eventDelay(eventConnect, this, m_error);
            } else {
                disconnect();
            }
        }

        public LGSocketData read() {
            // Returns null when nothing is queued, and onRead is called with that null too;
            // LGSocketBasePack loops until it gets null.
            LGSocketData data = null;
            lock(m_readQueue.SyncRoot) {
                if(m_readQueue.Count > 0)
                    data = (LGSocketData)m_readQueue.Dequeue();
            }
            onRead(data);
            return data;
        }

        protected virtual void onRead(LGSocketData data) {
            return;
        }

        public bool isRead() {
            bool yes = false;
            lock(m_readQueue.SyncRoot) {
                yes = m_readQueue.Count > 0;
            }
            return yes;
        }

        public void write(LGSocketData data) {
            // onWrite sees the data even when the socket is not connected, in which case nothing
            // is sent and no error is set.
            onWrite(data);
            if(!isConnect())
                return;
            try {
                logMsg("write " + data.m_data.Length + "b\n" + LGCommon.bytesToString(data.m_data));
                m_socket.Send(data.m_data);
            } catch(Exception e) {
                m_error = LGWebSocket.errorUnknown;
                logMsg("write error - " + e.Message);
                disconnect();
            }
        }

        protected virtual void onWrite(LGSocketData data) {
            return;
        }

        public bool isDisconnect() {
            return m_state == stateNone;
        }

        public bool isConnect() {
            return (m_state == LGWebSocket.stateConnected);
        }

        public bool isConnecting() {
            return m_state == LGWebSocket.stateConnecting;
        }

        public bool isError() {
            return m_error != errorNone;
        }

        public bool isLost() {
            // True after a failure such as a write error, because disconnect leaves stateNone
            // while restoring the error: state 0 with error 1.
            return isDisconnect() && isError();
        }
    }
}
