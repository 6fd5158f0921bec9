using Addin.Dialing.X;
using IXRIRIX.AddinHost;
using IXRIRIX.Common.Addin;

namespace Addin.Dialing.Engine.Windows
{
    // The dialing add-in that TalraDex loads: the X settings page with the clipboard, focus and screen-read engine.
    [AddinDescription(AddinId, Description = AddinDescription)]
    public class WindowsXDialingAddin : BaseXDialingAddin
    {
        public WindowsXDialingAddin(IAddinHost addinHost) : base(addinHost, new WindowsDialingEngine())
        {
        }
    }
}
