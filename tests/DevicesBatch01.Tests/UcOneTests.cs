using System;
using System.Linq;
using System.Net.Http;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using Xunit;

namespace DevicesBatch01.Tests
{
    // Device.UcOne against stubs/StubServers/Crm/UcOne.cs (the UC-One desktop app's CTI interface on localhost:5505).
    [Collection("App")]
    public class UcOneTests
    {
        private const string UcApp = "http://localhost:5505";
        private readonly App _app;

        public UcOneTests(App app)
        {
            _app = app;
            // The desktop app's own call window is not hidden here (no such window under the stand-in).
            Devices.Brand("UcOneSuppressWindowBoolean", "false");
        }

        private IDevice Load() => Devices.Load(_app, DeviceType.UcOne, new DeviceLoadInfo { Id = "ucone-" + Guid.NewGuid().ToString("N"), ExternalTel = "+442071002101" });

        // As DeviceHub.UnloadDevices does: closing the channel after its reader was cancelled (which aborts the socket)
        // fails, and that is only logged.
        private void Unload(IDevice device)
        {
            try { device.Unload().Wait(); }
            catch (AggregateException e) when (e.InnerException is System.Net.WebSockets.WebSocketException) { }
            _app.Session.DeviceHub.RemoveDevice(device);
        }

        [Fact]
        public void RegistersWithTheApp_MakesAnswersHoldsAndHangsUpCalls()
        {
            var ucOne = Load();
            try
            {
                App.Until(() => ucOne.IsReady);
                App.Until(() => ucOne.OwnerContactExt?.Tel == "+442071002101");
                Assert.Equal("2101", ucOne.OwnerContactInt.Tel);
                Assert.Equal("Alice Adams", ucOne.OwnerContactInt.DisplayName);
                var phone = ucOne.TelephonyFeature();

                // Make call: the app dials and reports the new call, which the far end then answers.
                var dest = "+44" + DateTime.UtcNow.Ticks % 100000000;
                var call = phone.MakeCall(dest).Result;
                Assert.Equal(CallState.Dialing, call.CallState);
                Assert.Equal(dest, call.RemoteParty.Tel);
                Devices.Post(UcApp + "/calls", "{\"address\":\"sip:" + dest + "@ucone.local\",\"state\":\"open\"}");
                App.Until(() => call.CallState == CallState.Connected);

                // Hold, resume, digits, hang up.
                call.Hold().Wait();
                App.Until(() => call.CallState == CallState.Held);
                call.Unhold().Wait();
                App.Until(() => call.CallState == CallState.Connected);
                call.SendDigits("42#").Wait();
                Assert.Contains("\"dtmf\":\"42#\"", new HttpClient().GetStringAsync(UcApp + "/calls").Result);
                call.Hangup().Wait();
                App.Until(() => Devices.CallTo(ucOne, dest) == null);

                // An incoming call rings and is answered.
                var caller = "+49" + DateTime.UtcNow.Ticks % 100000000;
                Devices.Post(UcApp + "/calls", "{\"address\":\"sip:" + caller + "@ucone.local\",\"direction\":\"incoming\"}");
                App.Until(() => Devices.CallTo(ucOne, caller)?.CallState == CallState.Ringing);
                var incoming = Devices.CallTo(ucOne, caller);
                Assert.Equal(CallDirection.Incoming, incoming.Direction);
                incoming.Answer().Wait();
                App.Until(() => incoming.CallState == CallState.Connected);
                incoming.Hangup().Wait();
                App.Until(() => phone.Calls.Length == 0);
            }
            finally
            {
                Unload(ucOne);
            }
        }

        [Fact]
        public void RegistrationRefusedInTheAppLeavesTheDeviceFailed()
        {
            Devices.Post(UcApp + "/consent", "{\"accepted\":false}");
            var ucOne = Load();
            try
            {
                App.Until(() => ucOne.TelephonyFeature().HookState == HookState.Failed);
                Assert.False(ucOne.IsReady);
            }
            finally
            {
                Unload(ucOne);
            }
        }
    }
}
