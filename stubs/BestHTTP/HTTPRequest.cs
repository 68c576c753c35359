// Working stand-in for the HTTP library (BestHTTP) on .NET's HttpClient: only the members the project's code calls.
// Callbacks run on the frame loop (main thread), as the real library delivers them; a failed request calls back
// with a null response. When the environment variable SELSALIO_SERVER (host:port) is set, every request goes to
// http://SELSALIO_SERVER with its path and query kept.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
namespace BestHTTP
{
    public enum HTTPMethods { Get, Post }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        private readonly Uri m_uri;
        private readonly HTTPMethods m_method;
        private readonly OnRequestFinishedDelegate m_callback;
        private readonly List<KeyValuePair<string, string>> m_headers = new List<KeyValuePair<string, string>>();

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            m_uri = uri;
            m_method = methodType;
            m_callback = callback;
            Proxy = HTTPManager.Proxy;
        }

        public byte[] RawData { get; set; }
        public HTTPProxy Proxy { get; set; }

        public void AddHeader(string name, string value)
        {
            m_headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public HTTPRequest Send()
        {
            Task.Run(run);
            return this;
        }

        private async Task run()
        {
            HTTPResponse response = null;
            string error = null;
            try
            {
                var message = new HttpRequestMessage(m_method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, HTTPManager.redirect(m_uri, "http"));
                if (m_method == HTTPMethods.Post)
                    message.Content = new ByteArrayContent(RawData ?? Array.Empty<byte>());
                foreach (var header in m_headers)
                {
                    // the length is set by the transport from the body it sends
                    if (string.Equals(header.Key, "Content-Length", StringComparison.OrdinalIgnoreCase))
                        continue;
                    if (message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        continue;
                    // a content header (Content-Type) goes with the body, an empty one on a GET
                    message.Content ??= new ByteArrayContent(Array.Empty<byte>());
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                using (var reply = await HTTPManager.client(Proxy).SendAsync(message))
                    response = new HTTPResponse(await reply.Content.ReadAsByteArrayAsync());
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            UnityEngine.PlayerLoop.Post(() =>
            {
                if (error != null)
                    UnityEngine.Debug.Log("HTTPRequest " + m_uri + " failed: " + error);
                m_callback?.Invoke(this, response);
            });
        }
    }

    public class HTTPResponse
    {
        // any status the server answers with is a response
        internal HTTPResponse(byte[] data) { Data = data; }

        public byte[] Data { get; }

        // the body decoded as an image by the engine
        public UnityEngine.Texture2D DataAsTexture2D
        {
            get
            {
                if (Data == null)
                    return null;
                var texture = new UnityEngine.Texture2D(0, 0, UnityEngine.TextureFormat.ARGB32, false);
                texture.LoadImage(Data);
                return texture;
            }
        }
    }

    public static class HTTPManager
    {
        // the proxy every new request starts with; null for direct connections
        public static HTTPProxy Proxy { get; set; }

        // one client per proxy address ("" for direct connections)
        private static readonly Dictionary<string, HttpClient> s_clients = new Dictionary<string, HttpClient>();

        internal static HttpClient client(HTTPProxy proxy)
        {
            string key = proxy?.Address?.ToString() ?? "";
            lock (s_clients)
            {
                if (!s_clients.TryGetValue(key, out HttpClient client))
                {
                    var handler = new HttpClientHandler { AutomaticDecompression = DecompressionMethods.All, UseProxy = key != "" };
                    if (key != "")
                        handler.Proxy = new WebProxy(proxy.Address);
                    s_clients[key] = client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(60) };
                }
                return client;
            }
        }

        // the request's address, or with SELSALIO_SERVER set: scheme://SELSALIO_SERVER with the path and query kept
        internal static Uri redirect(Uri uri, string scheme)
        {
            string server = Environment.GetEnvironmentVariable("SELSALIO_SERVER");
            if (string.IsNullOrEmpty(server))
                return uri;
            return new Uri(scheme + "://" + server + uri.PathAndQuery);
        }
    }

    public sealed class HTTPProxy
    {
        public HTTPProxy(Uri address, Authentication.Credentials credentials, bool isTransparent) { Address = address; Credentials = credentials; }
        public Uri Address { get; }
        public Authentication.Credentials Credentials { get; }
    }
}

namespace BestHTTP.Authentication
{
    // proxy credentials: the project never makes any, so they carry nothing
    public sealed class Credentials { }
}

namespace BestHTTP.Caching
{
    // this stand-in keeps no response cache, so there is nothing to clear
    public static class HTTPCacheService { public static void BeginClear() { } }
}
