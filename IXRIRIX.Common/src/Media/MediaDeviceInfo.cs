/*
 * Holds a media device's identifier and display name, set at construction or initialization.
 */
namespace IXRIRIX.Common.Media
{
    public class MediaDeviceInfo(string deviceId, string name)
    {
        public string DeviceId { get; init; } = deviceId;

        public string Name { get; init; } = name;
    }
}
