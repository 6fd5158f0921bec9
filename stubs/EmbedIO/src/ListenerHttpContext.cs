// Part of the EmbedIO stand-in: an IHttpContext over a System.Net.HttpListenerContext.
using System.Net;

namespace EmbedIO
{
    internal sealed class ListenerHttpContext : IHttpContext
    {
        public ListenerHttpContext(HttpListenerContext context)
        {
            ListenerContext = context;
            Request = new ListenerHttpRequest(context.Request);
            Response = new ListenerHttpResponse(context.Response);
        }

        public HttpListenerContext ListenerContext { get; }

        public IHttpRequest Request { get; }

        public IHttpResponse Response { get; }

        public bool IsHandled { get; private set; }

        // Set once the connection has become a WebSocket: its response is then no longer closed by the server.
        public bool IsUpgraded { get; set; }

        public void SetHandled()
        {
            IsHandled = true;
        }
    }
}
