using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Extensibility.WebServer
{
    // Route bookkeeping shared by the web server implementations; they serve BaseUris and call HandleHttpRequest.
    public abstract class BaseWebServerExtensibility : IWebServerExtensibility
    {
        protected BaseWebServerExtensibility(string[] urls)
        {
            BaseUris = urls ?? new string[0];
        }

        public string[] BaseUris { get; }

        protected RouteTable<IHttpRouteHandler> HttpHandlers { get; } = new RouteTable<IHttpRouteHandler>();

        protected RouteTable<IWebSocketHandler> WsHandlers { get; } = new RouteTable<IWebSocketHandler>();

        public abstract Task Run(CancellationToken token);

        public void RegisterHttpRoute(string route, IHttpRouteHandler handler) => HttpHandlers.Add(route, handler);

        public void UnregisterHttpRoute(string route) => HttpHandlers.Remove(route);

        public void RegisterWebsocketRoute(string route, IWebSocketHandler handler)
        {
            UnregisterWebsocketRoute(route);
            handler.Send += SendWebsocketResponse;
            WsHandlers.Add(route, handler);
        }

        public void UnregisterWebsocketRoute(string route)
        {
            var old = WsHandlers.Remove(route);
            if (old != null) old.Send -= SendWebsocketResponse;
        }

        protected abstract void SendWebsocketResponse(object sender, PreparedWsResponse e);

        protected Task<PreparedHttpResponse> HandleHttpRequest(PreparedHttpRequest request)
        {
            var handler = HttpHandlers.MatchHandlerByPath(request.Path);
            return handler == null
                ? Task.FromResult(new PreparedHttpResponse(HttpStatusCode.NotFound))
                : handler.HandleRequest(request);
        }
    }
}
