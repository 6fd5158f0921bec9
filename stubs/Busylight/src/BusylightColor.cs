// Stand-in for Busylight.BusylightColor (vendor Busylight SDK): the named colours.
namespace Busylight
{
    public class BusylightColor
    {
        public static readonly BusylightColor Off = new BusylightColor();

        public int RedRgbValue { get; set; }

        public int GreenRgbValue { get; set; }

        public int BlueRgbValue { get; set; }
    }
}
