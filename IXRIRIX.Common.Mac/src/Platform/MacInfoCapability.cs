/*
 * Reports no phone number and uses the highest backing scale factor across all screens; for
 * example, screens at 1.0 and 2.0 give 2.0.
 */
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using IXRIRIX.Common.Platform;

namespace IXRIRIX.Common.Mac.Platform
{
	internal class MacInfoCapability : IPlatformInfoCapability
	{
		public Task<string> GetMyPhoneNumber()
		{
			return Task.FromResult(string.Empty);
		}

		public ScreenInfo GetScreenInfo()
		{
			return new ScreenInfo
			{
				DensityFactor = (double)NSScreen.Screens.Max(m => m.BackingScaleFactor)
			};
		}
	}
}
