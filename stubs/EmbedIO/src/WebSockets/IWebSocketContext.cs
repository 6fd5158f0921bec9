// Stand-in for EmbedIO.WebSockets.IWebSocketContext: one connected WebSocket client.
using System;
using System.Collections.Specialized;

namespace EmbedIO.WebSockets
{
    public interface IWebSocketContext
    {
        string Id { get; }

        Uri RequestUri { get; }

        NameValueCollection Headers { get; }

        IWebSocket WebSocket { get; }
    }
}
