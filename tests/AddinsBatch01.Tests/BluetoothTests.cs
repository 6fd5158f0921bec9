using System;
using System.Linq;
using Addin.Bluetooth;
using Addin.Bluetooth.Engine.Windows;
using Addin.Bluetooth.Engine.Windows.Device;
using BluetoothPhone;
using MobilePhone = BluetoothPhone.Phone;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using Xunit;

namespace AddinsBatch01.Tests
{
    [Collection("App")]
    public class BluetoothTests
    {
        private readonly App _app;

        public BluetoothTests(App app)
        {
            _app = app;
        }

        // The add-in set to use this phone; a second phone is in range too.
        private BluetoothDevice Pair(string name, bool inRange = true)
        {
            var phone = new MobilePhone(name, "BEGIN:VCARD\r\nVERSION:3.0\r\nFN:Alice Mobile\r\nTEL;TYPE=CELL:07700900461\r\nEND:VCARD\r\n");
            lock (Radio.InRange)
            {
                Radio.InRange.Clear();
                if (inRange) Radio.InRange.Add(phone);
                Radio.InRange.Add(new MobilePhone("Bob's phone", null));
            }
            var addin = Addins.Get<WindowsXBluetoothAddin>(_app, "BluetoothAddin");
            Addins.Enable(_app, addin, new Configuration { Enabled = true, DeviceName = name }.Save());
            BluetoothDevice device = null;
            App.Until(() => (device = _app.Session.DeviceHub.AllDevices.OfType<BluetoothDevice>().FirstOrDefault(d => d.DeviceName == name)) != null);
            return device;
        }

        private static MobilePhone PhoneNamed(string name) => Radio.InRange.First(p => p.Name == name);

        [Fact]
        public void PhoneJoinsAsADeviceAndItsCallsShowAndEnd()
        {
            var name = "Alice's phone " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var device = Pair(name);
            App.Until(() => device.IsReady && device.OwnerContactExt != null);
            Assert.Equal("07700900461", device.OwnerContactExt.Tel);

            PhoneNamed(name).Ring("01632960471");
            App.Until(() => _app.Call("01632960471")?.CallState == CallState.Ringing);
            _app.Session.MergedCallHub.Hangup(_app.Call("01632960471")).Wait();
            App.Until(() => _app.Call("01632960471") == null);

            Assert.Contains("AT+CHUP", PhoneNamed(name).Told);
        }

        [Fact]
        public void DialsOnThePhone()
        {
            var name = "Alice's phone " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var device = Pair(name);
            App.Until(() => device.IsReady);
            PreparedNumber.TryParseSimpleText("01632960472", out var number);

            device.TelephonyFeature().MakeCall(number).Wait();

            App.Until(() => _app.Call("01632960472")?.CallState == CallState.Ringback);
            Assert.Contains("ATD01632960472;", PhoneNamed(name).Told);
            _app.Session.MergedCallHub.Hangup(_app.Call("01632960472")).Wait();
            App.Until(() => _app.Call("01632960472") == null);
        }

        [Fact]
        public void PhoneOutOfRangeStaysOffline()
        {
            var device = Pair("Carol's phone", inRange: false);

            App.Until(() => device.TelephonyFeature().HookState == HookState.Offline);

            Assert.False(device.IsReady);
        }
    }
}
