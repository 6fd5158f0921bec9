// Stand-in for Blynclight.BlynclightController (vendor Blynclight SDK, USB HID light): no USB; Plugged lights are
// attached and every instruction is kept in Told, e.g. "Light 255,0,0", "Speed 3", "Flash", "Steady".
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace Blynclight
{
    public class BlynclightController
    {
        public static int Plugged = 1;
        public static readonly ConcurrentQueue<string> Told = new ConcurrentQueue<string>();

        private int _initialized;

        // The SDK counts the lights on the USB bus into the boxed number it is given (callers reach it by reflection).
        private unsafe void LookForBlyncDevices(object count)
        {
            var pin = GCHandle.Alloc(count, GCHandleType.Pinned);
            try
            {
                *(int*)pin.AddrOfPinnedObject() = Plugged;
            }
            finally
            {
                pin.Free();
            }
        }

        public int InitBlyncDevices() => _initialized = Plugged;

        public bool TurnOnRGBLights(int deviceIndex, byte red, byte green, byte blue) => Tell(deviceIndex, $"Light {red},{green},{blue}");

        public bool SelectLightFlashSpeed(int deviceIndex, byte speed) => Tell(deviceIndex, $"Speed {speed}");

        public bool StartLightFlash(int deviceIndex) => Tell(deviceIndex, "Flash");

        public bool StopLightFlash(int deviceIndex) => Tell(deviceIndex, "Steady");

        private bool Tell(int deviceIndex, string what)
        {
            if (deviceIndex >= _initialized)
                return false;
            Told.Enqueue(what);
            return true;
        }
    }
}
