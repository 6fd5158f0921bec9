using System;
using System.Net.Http;
using System.Text;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using Xunit;

namespace DevicesBatch03.Tests
{
    // Device.Xsi's XSI-CTI against stubs/StubServers/Crm/XsiCti.cs (the CTI port 8011 of the BroadWorks server on xsi.broadworks.example,
    // whose users and calls are those of Crm/Xsi.cs); /network on that server stands for the far end.
    [Collection("App")]
    public class XsiCtiTests
    {
        private const string Server = "http://xsi.broadworks.example";
        private readonly App _app;

        public XsiCtiTests(App app)
        {
            _app = app;
        }

        private IDevice Load(string user, string password) =>
            Devices.Load(_app, DeviceType.XsiCti, new DeviceLoadInfo
            {
                Id = "xsicti-" + user + "-" + Guid.NewGuid().ToString("N"), Host = Server + "/com.broadsoft.xsi-actions",
                Username = user + "@xsi.example", Password = password
            });

        private static string Network(string path, string json = null)
        {
            using (var http = new HttpClient())
            {
                var res = json == null ? http.GetAsync(Server + path).Result
                    : http.PostAsync(Server + path, new StringContent(json, Encoding.UTF8, "application/json")).Result;
                return res.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
            }
        }

        // Ready, and its own calls subscribed to over the CTI channel.
        private static void UntilConnected(IDevice device, string user)
        {
            App.Until(() => device.IsReady);
            App.Until(() => Network("/network/subscriptions").Contains("\"" + user + "@xsi.example\""));
        }

        [Fact]
        public void SignsInOverCti()
        {
            var bob = Load("bob", "bob-pw");
            try
            {
                UntilConnected(bob, "bob");
                Assert.Equal("3102", bob.OwnerContactInt.Tel);
                Assert.Equal("Bob Brown", bob.OwnerContactInt.DisplayName);
                Assert.Equal(HookState.OnHook, bob.TelephonyFeature().HookState);
            }
            finally
            {
                Devices.Unload(_app, bob);
            }
        }

        [Fact]
        public void MakesACallThatConnectsAndEnds()
        {
            var bob = Load("bob", "bob-pw");
            try
            {
                UntilConnected(bob, "bob");
                var dest = "0049" + DateTime.UtcNow.Ticks % 100000000;
                var call = bob.TelephonyFeature().MakeCall(dest).Result;
                Assert.Equal(CallDirection.Outgoing, call.Direction);
                App.Until(() => call.CallState == CallState.Ringback);
                Network("/network/answer", "{\"callId\":\"" + call.HostId + "\"}");
                App.Until(() => call.CallState == CallState.Connected);
                call.Hangup().Wait();
                App.Until(() => Devices.CallTo(bob, dest) == null);
                Assert.DoesNotContain(call.HostId, Network("/network/calls"));
            }
            finally
            {
                Devices.Unload(_app, bob);
            }
        }

        [Fact]
        public void AnswersHoldsAndResumesAnIncomingCall()
        {
            var bob = Load("bob", "bob-pw");
            try
            {
                UntilConnected(bob, "bob");
                var caller = "+49" + DateTime.UtcNow.Ticks % 100000000;
                var id = Newtonsoft.Json.Linq.JObject.Parse(Network("/network/calls", "{\"to\":\"bob@xsi.example\",\"from\":\"" + caller + "\"}")).Value<string>("callId");
                App.Until(() => Devices.CallTo(bob, caller)?.CallState == CallState.Ringing);
                var incoming = Devices.CallTo(bob, caller);
                Assert.Equal(CallDirection.Incoming, incoming.Direction);
                incoming.Answer().Wait();
                App.Until(() => incoming.CallState == CallState.Connected);
                incoming.Hold().Wait();
                App.Until(() => incoming.CallState == CallState.Held);
                incoming.Unhold().Wait();
                App.Until(() => incoming.CallState == CallState.Connected);
                incoming.Hangup().Wait();
                App.Until(() => Devices.CallTo(bob, caller) == null);
                Assert.DoesNotContain(id, Network("/network/calls"));
            }
            finally
            {
                Devices.Unload(_app, bob);
            }
        }

        // The server's UTF-8 shows a caller's name with accents as it is.
        [Fact]
        public void ShowsTheAccentedNameOfACaller()
        {
            var bob = Load("bob", "bob-pw");
            try
            {
                UntilConnected(bob, "bob");
                var caller = "+49" + DateTime.UtcNow.Ticks % 100000000;
                Network("/network/calls", "{\"to\":\"bob@xsi.example\",\"from\":\"" + caller + "\",\"name\":\"Jürgen Weiß\"}");
                App.Until(() => Devices.CallTo(bob, caller) != null);
                Assert.Equal("Jürgen Weiß", Devices.CallTo(bob, caller).RemoteParty.DisplayName);
                Devices.CallTo(bob, caller).Hangup().Wait();
            }
            finally
            {
                Devices.Unload(_app, bob);
            }
        }

        [Fact]
        public void WrongPasswordIsRefusedAndForgotten()
        {
            var dev = Load("bob", "not-his-password");
            try
            {
                // The server answers 401 on the CTI connection: the device goes offline, stops trying and forgets the password.
                App.Until(() => dev.LoadInfo.Password == null);
                Assert.False(dev.IsReady);
                Assert.Equal(HookState.Offline, dev.TelephonyFeature().HookState);
            }
            finally
            {
                Devices.Unload(_app, dev);
            }
        }
    }
}
