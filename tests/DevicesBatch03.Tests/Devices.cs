using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using Autofac;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using Xunit;

namespace DevicesBatch03.Tests
{
    // The device as the program joins it: found by TypeEnumerator2, created by the factory from its DeviceType and loaded
    // into the session's DeviceHub (as DeviceHubManager does for a device profile), against the stand-in servers.
    public static class Devices
    {
        private static readonly HttpClient Http = new HttpClient();

        public static IDevice Load(App app, DeviceType type, DeviceLoadInfo info, Action<IDevice> beforeLoad = null)
        {
            Assert.Contains(TypeEnumerator2.Devices, d => d.DeviceType == type);
            var device = app.Scope.Resolve<IDeviceFactory>().CreateDeviceByType(type);
            beforeLoad?.Invoke(device);
            info.DeviceType = type;
            app.Session.DeviceHub.LoadDevice(device, info).Wait();
            return device;
        }

        public static void Unload(App app, IDevice device)
        {
            device.Unload().Wait();
            app.Session.DeviceHub.RemoveDevice(device);
        }

        // The device's branding value (the program reads it from its branding file), on top of the test App's branding.
        public static void Brand(string key, string value)
        {
            var items = ((DictionaryBranding)Branding.Current).GetItems();
            items[key] = value;
            Branding.Load(new DictionaryBranding(items));
        }

        public static Call CallTo(IDevice device, string tel) =>
            device.TelephonyFeature().Calls.FirstOrDefault(c => c.RemoteParty?.Tel == tel);

        // Tells a stand-in to start or move on a call (it keeps the call and pushes the event to the device).
        public static void Post(string url, string json) =>
            Http.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
    }
}
