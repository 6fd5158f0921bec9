using Addin.Bluetooth.X;
using IXRIRIX.AddinHost;
using IXRIRIX.Common.Addin;

namespace Addin.Bluetooth.Engine.Windows
{
    // The Bluetooth add-in that TalraDex loads: the X settings page with the Windows Bluetooth engine.
    [AddinDescription("BluetoothAddin", Description = AddinDescription)]
    public class WindowsXBluetoothAddin : BaseXBluetoothAddin
    {
        public WindowsXBluetoothAddin(IAddinHost addinHost) : base(addinHost, new WindowsBluetoothEngine())
        {
        }
    }
}
