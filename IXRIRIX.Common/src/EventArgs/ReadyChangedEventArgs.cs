/*
 * Two ready-state event types: ReadyChangedEventArgs holds only a settable IsReady flag, while
 * DeviceReadyChangedEventArgs also carries the IDevice, fixed at construction, whose flag it
 * reports.
 */
using System;
using IXRIRIX.Common.Device;

namespace IXRIRIX.Common.EventArgs
{
    public class ReadyChangedEventArgs : System.EventArgs
    {
        public bool IsReady { get; set; }
    }

    public class DeviceReadyChangedEventArgs : System.EventArgs
    {
        public IDevice Device { get; }
        public DeviceReadyChangedEventArgs(IDevice device, bool isReady)
        {
            Device = device;
            IsReady = isReady;
        }

        public bool IsReady { get; set; }
    }
}
