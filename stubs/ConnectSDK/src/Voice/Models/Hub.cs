// Stand-in for ConnectSDK.Voice.Models.V2.Calls.Hub (vendor ConnectSDK): a call event subscription.

namespace ConnectSDK.Voice.Models.V2.Calls
{
    public class Hub
    {
        public string Id { get; set; }
        public string WhenExpired { get; set; }
    }
}
