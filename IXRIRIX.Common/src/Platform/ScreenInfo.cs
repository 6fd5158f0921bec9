namespace IXRIRIX.Common.Platform
{
    public class ScreenInfo
    {
        // Pixels per layout unit; 1 on a standard-density screen.
        public double DensityFactor { get; set; } = 1;
    }
}
