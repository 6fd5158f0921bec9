/*
 * Registers the API addin with the host and supplies a ConfigControl bound to this instance as its
 * settings panel; all other behaviour comes from BaseApiAddin.
 */
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.X.Addin;
using IAddinHost = IXRIRIX.AddinHost.IAddinHost;

namespace Addin.Api.X
{
    [AddinDescription("ApiAddin", Description = "API")]
    public class XApiAddin : BaseApiAddin
    {
        public XApiAddin(IAddinHost addinHost, IWebServerExtensibility webServer) : base(addinHost, webServer)
        {
        }

        public override IAddinConfigControl CreateConfigControl()
        {
            return new ConfigControl(this);
        }
    }
}
