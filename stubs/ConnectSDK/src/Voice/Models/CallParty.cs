// Stand-in for ConnectSDK.Voice.Models.V2.Calls.CallParty (vendor ConnectSDK): the other party of a call event.

namespace ConnectSDK.Voice.Models.V2.Calls
{
    public class CallParty
    {
        public string PhoneNumber { get; set; }
        public string DisplayName { get; set; }
    }
}
