// Stand-in for Busylight.SDK (vendor Busylight SDK, USB HID light): no USB; one light is plugged in (Plugged) and every
// instruction is kept in Told, e.g. "Light 255,0,0", "Blink 255,0,0 5/5", "Pulse 255,0,0", "Off", "Terminate".
using System;
using System.Collections.Concurrent;

namespace Busylight
{
    public class SDK
    {
        public static bool Plugged = true;
        public static readonly ConcurrentQueue<string> Told = new ConcurrentQueue<string>();
        public static SDK Last;

        public SDK()
        {
            Last = this;
        }

        public event EventHandler BusyLightChanged;

        // The light's settings as the SDK reads them from the device; all zero when none is attached.
        public int DPI_Sensivity => Plugged ? 5 : 0;

        public int DPI_Timeout => Plugged ? 30 : 0;

        public int DPI_Triggertime => Plugged ? 10 : 0;

        // The SDK reports plugging and unplugging; the stand-in is told by the test.
        public void Replug(bool plugged)
        {
            Plugged = plugged;
            BusyLightChanged?.Invoke(this, EventArgs.Empty);
        }

        // The SDK takes its channels in the order red, blue, green.
        public void Light(int red, int blue, int green) => Told.Enqueue($"Light {red},{green},{blue}");

        public void Light(BusylightColor color) => Told.Enqueue(color == BusylightColor.Off ? "Off" : $"Light {color.RedRgbValue},{color.GreenRgbValue},{color.BlueRgbValue}");

        public void Blink(int red, int blue, int green, int onTime, int offTime) => Told.Enqueue($"Blink {red},{green},{blue} {onTime}/{offTime}");

        public void Pulse(int red, int blue, int green) => Told.Enqueue($"Pulse {red},{green},{blue}");

        public void Terminate() => Told.Enqueue("Terminate");
    }
}
