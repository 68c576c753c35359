// Working stand-in for the WebSocket client of the HTTP library (BestHTTP) on .NET's ClientWebSocket: only the
// members the project's code calls. Callbacks run on the frame loop (main thread), as the real library delivers
// them. When the environment variable SELSALIO_SERVER (host:port) is set, the socket connects to
// ws://SELSALIO_SERVER with its path and query kept.
using System;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
namespace BestHTTP.WebSocket
{
    public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
    public delegate void OnWebSocketBinaryDelegate(WebSocket webSocket, byte[] data);
    public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, UInt16 code, string message);
    public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);

    public sealed class WebSocket
    {
        private readonly Uri m_uri;
        private readonly ClientWebSocket m_socket = new ClientWebSocket();
        private readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        private readonly object m_lock = new object();
        private Task m_sending = Task.CompletedTask;
        private volatile bool m_closeRequested;

        public OnWebSocketOpenDelegate OnOpen;
        public OnWebSocketBinaryDelegate OnBinary;
        public OnWebSocketClosedDelegate OnClosed;
        public OnWebSocketErrorDelegate OnError;

        public WebSocket(Uri uri)
        {
            m_uri = uri;
            InternalRequest = new HTTPRequest(uri, HTTPMethods.Get, null);
        }

        // the upgrade request; only its proxy is used
        public HTTPRequest InternalRequest { get; }

        public bool IsOpen => m_socket.State == WebSocketState.Open;

        public void Open()
        {
            m_socket.Options.Proxy = InternalRequest.Proxy == null ? null : new WebProxy(InternalRequest.Proxy.Address);
            Task.Run(run);
        }

        // one binary frame; frames go out in the order given
        public void Send(byte[] buffer)
        {
            if (!IsOpen)
                return;
            var data = (byte[])buffer.Clone();
            queue(() => m_socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Binary, true, CancellationToken.None));
        }

        // starts the closing handshake; OnClosed follows when it ends (or after 5 seconds without an answer)
        public void Close()
        {
            if (m_closeRequested)
                return;
            m_closeRequested = true;
            if (!IsOpen)
            {
                m_cancel.Cancel();
                return;
            }
            queue(() => m_socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None));
            m_cancel.CancelAfter(TimeSpan.FromSeconds(5));
        }

        // the socket allows one send at a time, so sends and closes are chained
        private Task queue(Func<Task> send)
        {
            lock (m_lock)
                return m_sending = m_sending.ContinueWith(_ => send(), TaskScheduler.Default).Unwrap();
        }

        private async Task run()
        {
            try
            {
                await m_socket.ConnectAsync(HTTPManager.redirect(m_uri, "ws"), m_cancel.Token);
                UnityEngine.PlayerLoop.Post(() => OnOpen?.Invoke(this));
                var buffer = new byte[65536];
                var message = new MemoryStream();
                while (true)
                {
                    WebSocketReceiveResult result = await m_socket.ReceiveAsync(new ArraySegment<byte>(buffer), m_cancel.Token);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        var code = (ushort)(result.CloseStatus ?? WebSocketCloseStatus.NormalClosure);
                        string reason = result.CloseStatusDescription ?? "";
                        UnityEngine.PlayerLoop.Post(() => OnClosed?.Invoke(this, code, reason));
                        // answers the server's close; the socket is done either way
                        if (m_socket.State == WebSocketState.CloseReceived)
                            await queue(() => m_socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None)).ContinueWith(_ => { });
                        return;
                    }
                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                        continue;
                    byte[] data = message.ToArray();
                    message.SetLength(0);
                    // text frames are not delivered: the code subscribes to none
                    if (result.MessageType == WebSocketMessageType.Binary)
                        UnityEngine.PlayerLoop.Post(() => OnBinary?.Invoke(this, data));
                }
            }
            catch (Exception e)
            {
                if (m_closeRequested)
                    UnityEngine.PlayerLoop.Post(() => OnClosed?.Invoke(this, (ushort)WebSocketCloseStatus.NormalClosure, ""));
                else
                    UnityEngine.PlayerLoop.Post(() => OnError?.Invoke(this, e));
            }
            finally
            {
                m_socket.Dispose();
            }
        }
    }
}
