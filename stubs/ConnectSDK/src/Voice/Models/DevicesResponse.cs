// Stand-in for ConnectSDK.Voice.Models.V2.Calls.DevicesResponse (vendor ConnectSDK): the user's devices.

namespace ConnectSDK.Voice.Models.V2.Calls
{
    public class DevicesResponse
    {
        public CallDevice[] ClickToCallDevices { get; set; }
    }
}
