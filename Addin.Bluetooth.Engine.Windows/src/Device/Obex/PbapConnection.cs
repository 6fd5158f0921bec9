using System;
using System.Threading.Tasks;
using BluetoothPhone;

namespace Addin.Bluetooth.Engine.Windows.Device.Obex
{
    // Phone book access (PBAP over OBEX) to a phone: the owner's card is entry 0 of the main phone book.
    public class PbapConnection : IDisposable
    {
        private readonly Phone _phone;

        private PbapConnection(Phone phone)
        {
            _phone = phone;
        }

        public static PbapConnection CreateByDeviceName(string deviceName) => new PbapConnection(Radio.Find(deviceName));

        public Task<string> GetAllOwnerVCardsAsync() => Task.FromResult(_phone.OwnerVCard ?? "");

        public void Dispose()
        {
        }
    }
}
