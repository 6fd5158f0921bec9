using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Misc;

namespace IXRIRIX.Presentation.Fragments
{
    /// <summary>
    /// This fragment is shown by the main app shell at the systems
    /// tray.
    /// </summary>
    public interface ITrayIconFragment : IFragment
    {
        /// <summary>
        /// Write-only; the presenter renders the icon with TrayIconImageProfileProvider and pushes
        /// the result here.
        /// </summary>
        RawImage TrayIcon { set; }
        string TrayText { set; }
        ITrayIconImageProfileProvider TrayIconImageProfileProvider { get; }
    }
}
