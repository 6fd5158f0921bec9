/*
 * Creates Bluetooth devices by name and discovers available device names asynchronously.
 */
using System.Threading.Tasks;
using IXRIRIX.Common.Device;

namespace Addin.Bluetooth
{
    public interface IBluetoothEngine
    {
        IDevice CreateDevice(string deviceName);
        Task<string[]> DiscoverDevices();
    }
}
