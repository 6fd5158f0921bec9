// Stand-in for ConnectSDK.Voice.Models.V2.Calls.MakeCallResponse (vendor ConnectSDK): the call a click-to-call request started.

namespace ConnectSDK.Voice.Models.V2.Calls
{
    public class MakeCallResponse
    {
        public string CallId { get; set; }
    }
}
