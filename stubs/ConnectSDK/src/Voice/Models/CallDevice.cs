// Stand-in for ConnectSDK.Voice.Models.V2.Calls.CallDevice (vendor ConnectSDK): a device calls can be placed from.

namespace ConnectSDK.Voice.Models.V2.Calls
{
    public class CallDevice
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
