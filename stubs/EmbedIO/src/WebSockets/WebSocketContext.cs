// Part of the EmbedIO stand-in: an IWebSocketContext for an accepted WebSocket.
using System;
using System.Collections.Specialized;
using System.Net.WebSockets;

namespace EmbedIO.WebSockets
{
    internal sealed class WebSocketContext : IWebSocketContext
    {
        public WebSocketContext(Uri requestUri, NameValueCollection headers, WebSocket socket)
        {
            Id = Guid.NewGuid().ToString("N");
            RequestUri = requestUri;
            Headers = headers;
            Socket = new ListenerWebSocket(socket);
        }

        public string Id { get; }

        public Uri RequestUri { get; }

        public NameValueCollection Headers { get; }

        public ListenerWebSocket Socket { get; }

        public IWebSocket WebSocket => Socket;
    }
}
