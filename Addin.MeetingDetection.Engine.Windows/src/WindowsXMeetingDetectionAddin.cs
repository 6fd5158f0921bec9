using Addin.MeetingDetection.X;
using IXRIRIX.AddinHost;
using IXRIRIX.Common.Addin;

namespace Addin.MeetingDetection.Engine.Windows
{
    // The meeting detection add-in that TalraDex loads: the X settings page with the window-watching engine.
    [AddinDescription(AddinId, Description = AddinDescription)]
    public class WindowsXMeetingDetectionAddin : BaseXMeetingDetectionAddin
    {
        public WindowsXMeetingDetectionAddin(IAddinHost addinHost) : base(addinHost, new WindowsMeetingDetectionEngine())
        {
        }
    }
}
