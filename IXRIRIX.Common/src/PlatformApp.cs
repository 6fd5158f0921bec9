/*
 * Teams (0) and Webex (1), whereas DeviceType numbers these 6 and 13.
 */
namespace IXRIRIX.Common
{
	public enum PlatformApp
	{
		Teams = 0,
		Webex = 1
	}
}
