/*
 * Extends the runnable extension point with registering and unregistering HTTP and WebSocket
 * handlers by route string, and exposes its base URIs.
 */
namespace IXRIRIX.Common.Extensibility.WebServer {
    public interface IWebServerExtensibility : IExtensibility {
        string[] BaseUris { get; }
        void RegisterHttpRoute(string route, IHttpRouteHandler handler);
        void UnregisterHttpRoute(string route);

        void RegisterWebsocketRoute(string route, IWebSocketHandler handler);
        void UnregisterWebsocketRoute(string route);
    }
}
