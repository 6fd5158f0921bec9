/*
 * Event data for IAgentManager.CallCenterInfoChanged: a call center id and its Bundle, both set in
 * the constructor.
 */
using IXRIRIX.Common.Misc;

namespace IXRIRIX.Domain.EventArgs

{
    public class CallCenterInfoChangedEventArgs : System.EventArgs
    {
        public string CallCenterId { get;  }
        public Bundle Bundle { get; }

        public CallCenterInfoChangedEventArgs(string callCenterId, Bundle bundle)
        {
            CallCenterId = callCenterId;
            Bundle = bundle;
        }
    }
}
