/*
 * Loading throws when any device fails (zero, the default) or only when all devices fail.
 */
namespace IXRIRIX.Common;

public enum DeviceHubLoadPolicy
{
    ThrowIfAnyDeviceFailedToLoad = 0,
    ThrowIfAllDevicesFailedToLoad = 1
}
