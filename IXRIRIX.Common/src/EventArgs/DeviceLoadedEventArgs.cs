/*
 * Event data carrying an IDevice, set once by the constructor and read-only afterwards.
 */
using IXRIRIX.Common.Device;

namespace IXRIRIX.Common.EventArgs
{    
    public class DeviceLoadedEventArgs : System.EventArgs
    {
        public DeviceLoadedEventArgs(IDevice device)
        {
            Device = device;
        }

        public IDevice Device { get; }
    }
}
