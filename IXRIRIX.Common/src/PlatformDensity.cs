/*
 * Screen density buckets from Ldpi (1) to Xxxhdpi (6), where Unknown is zero.
 */
namespace IXRIRIX.Common
{
	public enum PlatformDensity
	{
		Unknown = 0,
		Ldpi = 1,
		Mdpi = 2,
		Hdpi = 3,
		Xhdpi = 4,
		Xxhdpi = 5,
		Xxxhdpi = 6
	}
}
