// Stand-in for ConnectSDK.Voice.Models.V2.Calls.CallEvent (vendor ConnectSDK): a call event of a subscription.

namespace ConnectSDK.Voice.Models.V2.Calls
{
    public class CallEvent
    {
        public string EventType { get; set; }
        public string CallId { get; set; }
        public string CallType { get; set; }
        public string CallDirection { get; set; }
        public CallParty Caller { get; set; }
    }
}
