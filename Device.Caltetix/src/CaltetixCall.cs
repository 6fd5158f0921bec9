using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;

namespace Device.Caltetix
{
    public class CaltetixCall : Call
    {
        public CaltetixCall(ITelephonyFeature parent, CallUpdateInfo info) : base(parent, info)
        {
        }

        public override CallAction Actions => base.Actions & ~(CallAction.Answer | CallAction.Deflect | CallAction.Unhold | CallAction.TransferCancel | CallAction.Conference);
    }
}
