using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;

namespace Device.FenreRix
{
    // A VoipNow phone call: the phone-call API lets the app only place and end calls.
    public class FenreRixCall : Call
    {
        public FenreRixCall(ITelephonyFeature parent, CallUpdateInfo info) : base(parent, info)
        {
        }

        public override CallAction Actions => base.Actions & CallAction.Hangup;
    }
}
