using BluetoothPhone;

namespace Addin.Bluetooth.Engine.Windows.Device.Helpers
{
    // Names of the Bluetooth devices in range, at most maxDevices.
    public static class DiscoveryHelper
    {
        public static string[] GetDeviceNames(int maxDevices) => Radio.Discover(maxDevices);
    }
}
