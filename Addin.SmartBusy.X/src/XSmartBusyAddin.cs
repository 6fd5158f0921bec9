/*
 * Registers the SmartBusy add-in with the host, reusing base add-in behavior and supplying its own
 * settings page.
 */
using IXRIRIX.AddinHost;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Extensions;

namespace Addin.SmartBusy.X
{
    //
    // Addin "SmartBusy for Teams"
    //
    [AddinDescription("SmartBusyAddin", Description = AddinDescription)]
    public class XSmartBusyAddin : BaseSmartBusyAddin
    {
        public XSmartBusyAddin(IAddinHost host) : base(host) { }

        /// <summary>
        /// Each call returns a new settings page.
        /// </summary>
        public override IAddinConfigControl CreateConfigControl() => new ConfigControl();
    }
}
