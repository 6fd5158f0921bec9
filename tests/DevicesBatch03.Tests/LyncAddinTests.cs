using System;
using Addin.Lync;
using Domain.Tests;
using Microsoft.Lync.Model;
using Xunit;

namespace DevicesBatch03.Tests
{
    // Addin.Lync against stubs/LyncSdk: while a call of the program is up, the Lync user shows as busy, on the phone.
    [Collection("App")]
    public class LyncAddinTests
    {
        private readonly App _app;

        public LyncAddinTests(App app)
        {
            _app = app;
        }

        private static object Info(LyncClient client, ContactInformationType type) => client.Self.Contact.GetContactInformation(type);

        [Fact]
        public void ShowsTheUserOnThePhoneDuringACall()
        {
            var client = LyncStandIn.SignIn("sip:alice@lync.example", "Alice Adams");
            var addin = Addins.Get<LyncAddin>(_app, "LyncAddin");
            Addins.Enable(_app, addin);
            try
            {
                var tel = "01632" + DateTime.UtcNow.Ticks % 1000000;
                _app.Demo.SimulateIncomingCall(tel);
                App.Until(() => _app.Call(tel) != null);
                _app.Session.MergedCallHub.Answer(_app.Call(tel)).Wait();
                App.Until(() => "on-the-phone".Equals(Info(client, ContactInformationType.Activity)));
                Assert.Equal(ContactAvailability.Busy, Info(client, ContactInformationType.Availability));
                _app.Session.MergedCallHub.Hangup(_app.Call(tel)).Wait();
                App.Until(() => "Available".Equals(Info(client, ContactInformationType.Activity)));
                Assert.Equal(ContactAvailability.Free, Info(client, ContactInformationType.Availability));
            }
            finally
            {
                Addins.Disable(_app, addin);
                LyncStandIn.Quit();
            }
        }

        [Fact]
        public void WithoutTheClientRunningCallsGoOnUntouched()
        {
            LyncStandIn.Quit();
            var addin = Addins.Get<LyncAddin>(_app, "LyncAddin");
            Addins.Enable(_app, addin);
            try
            {
                var tel = "01632" + DateTime.UtcNow.Ticks % 1000000;
                _app.Demo.SimulateIncomingCall(tel);
                App.Until(() => _app.Call(tel) != null);
                _app.Session.MergedCallHub.Answer(_app.Call(tel)).Wait();
                _app.Session.MergedCallHub.Hangup(_app.Call(tel)).Wait();
                App.Until(() => _app.Call(tel) == null);
            }
            finally
            {
                Addins.Disable(_app, addin);
            }
        }
    }
}
