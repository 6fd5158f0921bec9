/*
 * Declares a fragment holding preview window settings. These are show flags for call
 * notifications, message notifications and missed calls, a Ttl integer and an always-on-top flag.
 */
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IPreviewCfgFragment : IFragment
    {
        bool ShowPreviewForCallNotifications { get; set; }
        bool ShowPreviewForMessageNotifications { get; set; }
        bool ShowPreviewForMissedCalls { get; set; }
        int PreviewWindowTtl { get; set; }
        bool AlwaysOnTop { get; set; }
    }
}
