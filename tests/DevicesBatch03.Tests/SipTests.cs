using System;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using ValteRel;
using ValteRel.Windows;
using Xunit;

namespace DevicesBatch03.Tests
{
    // Device.NewSip against stubs/ValteRel (the native SIP engine): the engine registers alice with the registrar pbx.sip.example,
    // plays the far end of her calls (WindowsValteRelLib.Answer) and rings her line (WindowsValteRelLib.Ring).
    [Collection("App")]
    public class SipTests
    {
        private const string Account = "alice@sip.example";
        private readonly App _app;

        public SipTests(App app)
        {
            _app = app;
            ValteRelLibFactory.Initialize(new WindowsValteRelLibFactory());
            WindowsValteRelLib.Registrar = "pbx.sip.example:5060";
            WindowsValteRelLib.Accounts[Account] = "alice-pw";
            foreach (var key in new[] { "SipPassNamesBoolean", "SipPreferAssertedIdentityBoolean", "SipPlayRingbackBoolean", "SipPlayRingingBoolean", "SipSendHoldBeforeReferBoolean" })
            {
                Devices.Brand(key, "true");
            }
            Devices.Brand("SipObeyAnswerAfterBoolean", "false");
            Devices.Brand("SipUseManagedBlindTransferBoolean", "false");
            Devices.Brand("SipKeepAliveIntervalMsInteger", "0");
            Devices.Brand("GeneralDnsServerString", "");
            Devices.Brand("SipLicenseKey19String", "");
        }

        private IDevice Load(string password) => Devices.Load(_app, DeviceType.Sip, new DeviceLoadInfo
        {
            Id = "sip-" + Guid.NewGuid().ToString("N"), Host = "pbx.sip.example", Domain = "sip.example", Username = "alice",
            Password = password, Extension = "3101", InternalTel = "3101", OwnerName = "Alice Adams", CustomData = new System.Collections.Generic.Dictionary<string, string>()
        });

        [Fact]
        public void SignsInAndMakesACallThatTheFarEndAnswers()
        {
            var alice = Load("alice-pw");
            try
            {
                App.Until(() => alice.IsReady);
                Assert.True(WindowsValteRelLib.Registered.ContainsKey(Account));
                Assert.Equal(HookState.OnHook, alice.TelephonyFeature().HookState);
                Assert.Equal("Alice Adams", alice.OwnerContactInt.DisplayName);

                var dest = "+44" + DateTime.UtcNow.Ticks % 100000000;
                var call = alice.TelephonyFeature().MakeCall(dest).Result;
                App.Until(() => call.CallState == CallState.Ringback);
                WindowsValteRelLib.Answer(long.Parse(call.HostId));
                App.Until(() => call.CallState == CallState.Connected);
                Assert.Equal(dest, call.RemoteParty.Tel);
                call.Hangup().Wait();
                App.Until(() => Devices.CallTo(alice, dest) == null);
            }
            finally
            {
                Devices.Unload(_app, alice);
            }
            Assert.False(WindowsValteRelLib.Registered.ContainsKey(Account));
        }

        [Fact]
        public void AnIncomingCallRingsAndIsAnswered()
        {
            var alice = Load("alice-pw");
            try
            {
                App.Until(() => alice.IsReady);
                WindowsValteRelLib.Ring(Account, "sip:+4930123456@sip.example", "Dora Diaz");
                App.Until(() => Devices.CallTo(alice, "+4930123456")?.CallState == CallState.Ringing);
                var call = Devices.CallTo(alice, "+4930123456");
                Assert.Equal(CallDirection.Incoming, call.Direction);
                Assert.Equal("Dora Diaz", call.RemoteParty.DisplayName);
                call.Answer().Wait();
                App.Until(() => call.CallState == CallState.Connected);
                call.Hangup().Wait();
                App.Until(() => Devices.CallTo(alice, "+4930123456") == null);
            }
            finally
            {
                Devices.Unload(_app, alice);
            }
        }

        [Fact]
        public void WithAWrongPasswordTheLineStaysOffline()
        {
            var alice = Load("not-her-password");
            try
            {
                App.Until(() => alice.TelephonyFeature().HookState == HookState.Offline);
                Assert.False(alice.IsReady);
                Assert.False(WindowsValteRelLib.Registered.ContainsKey(Account));
            }
            finally
            {
                Devices.Unload(_app, alice);
            }
        }
    }
}
