/*
 * Platform capability kinds from Camera (0) through Network (6).
 */
namespace IXRIRIX.Common
{
	public enum PlatformCapabilityKind
	{
		Camera = 0,
		Telephony = 1,
		Gallery = 2,
		ContactList = 3,
		PlatformInfo = 4,
		Audio = 5,
		Network = 6
	}
}
