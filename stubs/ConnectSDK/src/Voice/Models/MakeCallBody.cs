// Stand-in for ConnectSDK.Voice.Models.V2.Calls.MakeCallBody (vendor ConnectSDK): a click-to-call request from one of the user's devices.

namespace ConnectSDK.Voice.Models.V2.Calls
{
    public class MakeCallBody
    {
        public MakeCallBody(string deviceId, string destination)
        {
            DeviceId = deviceId;
            Destination = destination;
        }

        public string DeviceId { get; }
        public string Destination { get; }
    }
}
