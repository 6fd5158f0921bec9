// Part of the EmbedIO stand-in: an IHttpRequest over a System.Net.HttpListenerRequest.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;

namespace EmbedIO
{
    internal sealed class ListenerHttpRequest : IHttpRequest
    {
        private readonly HttpListenerRequest _request;

        public ListenerHttpRequest(HttpListenerRequest request)
        {
            _request = request;
        }

        public Uri Url => _request.Url;

        public string HttpMethod => _request.HttpMethod;

        public NameValueCollection Headers => _request.Headers;

        public Stream InputStream => _request.InputStream;

        // Mono's HttpListenerRequest never reports an upgrade, so the Upgrade header decides.
        public bool IsWebSocketRequest => string.Equals(_request.Headers["Upgrade"], "websocket", StringComparison.OrdinalIgnoreCase);
    }
}
