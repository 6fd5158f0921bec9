/*
 * Engine entry point that creates devices by name and collects discovered device names without
 * blocking the caller.
 */
using System.Threading.Tasks;
using Addin.Bluetooth.Engine.Windows.Device;
using Addin.Bluetooth.Engine.Windows.Device.Helpers;
using IXRIRIX.Common.Device;

namespace Addin.Bluetooth.Engine.Windows
{
    public class WindowsBluetoothEngine : IBluetoothEngine
    {
        public IDevice CreateDevice(string deviceName)
        {
            return new BluetoothDevice
            {
                DeviceName = deviceName
            };
        }

        public Task<string[]> DiscoverDevices()
        {
            // Runs the helper's lookup on the thread pool so callers can await it; the argument
            // 100 is passed through unchanged.
            return Task.Run(() => DiscoveryHelper.GetDeviceNames(100));
        }
    }
}
