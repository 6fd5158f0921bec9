/*
 * Supplies the X settings page for meeting detection add-ins and passes the host and detection
 * engine on to the shared base class.
 */
using Addin.MeetingDetection;
using IXRIRIX.AddinHost;
using IXRIRIX.Common.Addin;

namespace Addin.MeetingDetection.X
{
    public abstract class BaseXMeetingDetectionAddin : BaseMeetingDetectionAddin
    {
        protected BaseXMeetingDetectionAddin(IAddinHost addinHost, IMeetingDetectionEngine engine)
            : base(addinHost, engine)
        {
        }

        public override IAddinConfigControl CreateConfigControl()
        {
            // Each call builds a new control instance.
            return new ConfigControl();
        }
    }
}
