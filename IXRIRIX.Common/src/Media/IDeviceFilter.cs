/*
 * Membership test for devices, by id string or by MediaDeviceInfo.
 */
namespace IXRIRIX.Common.Media;

public interface IDeviceFilter
{
    bool Contains(string deviceId);

    bool Contains(MediaDeviceInfo device);
}
