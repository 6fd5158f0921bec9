/*
 * Reports the base call's permitted actions, adding Answer while the call is ringing.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;

namespace Device.UcServer
{
    internal class UcServerCall : Call
    {
        internal UcServerCall(ITelephonyFeature feature, CallUpdateInfo info) : base(feature, info)
        {
        }

        public override CallAction Actions
        {
            get
            {
                CallAction a = base.Actions;
                // The OR keeps every base flag; in any other state the base set is returned
                // unchanged.
                if (CallState == CallState.Ringing) a |= CallAction.Answer;
                return a;
            }
        }
    }
}
