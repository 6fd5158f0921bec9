using System;
using System.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensibility.WebServer;

namespace IXRIRIX.Common.Windows.CrmAddins
{
    // CRM add-in callbacks arrive at the program's own local web server (the brand's API address).
    public class WindowsCallbackFactory : ICallbackFactory
    {
        private readonly IWebServerExtensibility _webServer;

        public WindowsCallbackFactory(IWebServerExtensibility webServer)
        {
            _webServer = webServer;
        }

        public ICallback CreateCallback(string endpoint, ICrmAddin addin) => new WebServerCallback(_webServer, endpoint);

        public string GetBrandSpecificCallbackUriBase() => _webServer.BaseUris.FirstOrDefault();

        public string GetBrandSpecificCallbackUriScheme()
        {
            var uriBase = GetBrandSpecificCallbackUriBase();
            return uriBase == null ? null : new Uri(uriBase).Scheme;
        }
    }
}
