using Addin.Hotkey.X;
using IXRIRIX.AddinHost;
using IXRIRIX.Common.Addin;

namespace Addin.Hotkey.Engine.Windows
{
    // The hotkey add-in that TalraDex loads: the X settings page with the keyboard-hook engine.
    [AddinDescription(AddinId, Description = AddinDescription)]
    public class WindowsXHotkeyAddin : XHotkeyAddin
    {
        public WindowsXHotkeyAddin(IAddinHost addinHost) : base(addinHost, new WindowsHotkeyEngine())
        {
        }
    }
}
