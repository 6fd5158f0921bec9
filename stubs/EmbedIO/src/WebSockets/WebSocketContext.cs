// Part of the EmbedIO stand-in: an IWebSocketContext for a WebSocket accepted by HttpListener.
using System;
using System.Collections.Specialized;
using System.Net.WebSockets;

namespace EmbedIO.WebSockets
{
    internal sealed class WebSocketContext : IWebSocketContext
    {
        public WebSocketContext(HttpListenerWebSocketContext context)
        {
            Id = Guid.NewGuid().ToString("N");
            RequestUri = context.RequestUri;
            Headers = context.Headers;
            Socket = new ListenerWebSocket(context.WebSocket);
        }

        public string Id { get; }

        public Uri RequestUri { get; }

        public NameValueCollection Headers { get; }

        public ListenerWebSocket Socket { get; }

        public IWebSocket WebSocket => Socket;
    }
}
