// Stand-in for ConnectSDK.Voice.Models.V2.Calls.MergeCallBody (vendor ConnectSDK): the call to join with the held one.

namespace ConnectSDK.Voice.Models.V2.Calls
{
    public class MergeCallBody
    {
        public MergeCallBody(string callId)
        {
            CallId = callId;
        }

        public string CallId { get; }
    }
}
