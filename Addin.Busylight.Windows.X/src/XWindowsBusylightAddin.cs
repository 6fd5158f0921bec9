/*
 * Registers the BusyLight add-in with the host, keeping the base add-in's behaviour and supplying
 * a ConfigControl bound to this instance as its settings page.
 */
using Addin.Busylight;
using IXRIRIX.AddinHost;
using IXRIRIX.Common.Addin;

namespace Addin.Busylight.Windows.X
{
    [AddinDescription("BusylightAddin", Description = "BusyLight")]
    public class XWindowsBusylightAddin : BaseBusylightAddin
    {
        public XWindowsBusylightAddin(IAddinHost addinHost) :
            base(addinHost)
        {
        }

        public override IAddinConfigControl CreateConfigControl()
        {
            return new ConfigControl(this);
        }
    }
}
