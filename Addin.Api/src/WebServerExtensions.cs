using IXRIRIX.Common.Extensibility.WebServer;

namespace Addin.Api
{
    // A controller serves every request under its route.
    internal static class WebServerExtensions
    {
        public static void RegisterController(this IWebServerExtensibility webServer, ApiV1Controller controller) =>
            webServer.RegisterHttpRoute(controller.Route, controller);

        public static void UnregisterController(this IWebServerExtensibility webServer, ApiV1Controller controller) =>
            webServer.UnregisterHttpRoute(controller.Route);
    }
}
