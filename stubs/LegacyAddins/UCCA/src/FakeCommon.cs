// Stand-in for UCCA's FakeCommon: the telephony side a legacy add-in sees; it keeps the last device event it was given.
using UCClient;
using UCClient.Interfaces;

namespace UCCA
{
    public class FakeCommon : IDeviceTelephony
    {
        public dbPacket LastEvent { get; private set; }

        public void OnDeviceEvent(dbPacket packet)
        {
            LastEvent = packet;
        }
    }
}
