using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using CrmAddin.MobileServiceCloud;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Domain.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch04.Tests
{
    // Mobile Service Cloud (CrmAddin.MobileServiceCloud) posts call events of the user's extension to its stand-in
    // (stubs/StubServers/Crm/MobileServiceCloud.cs, data stubs/data/mobileservicecloud.json).
    [Collection("App")]
    public class MobileServiceCloudTests
    {
        private readonly App _app;

        public MobileServiceCloudTests(App app)
        {
            _app = app;
        }

        private static JObject[] Events(string key, string tel)
        {
            using (var http = new HttpClient())
                return JArray.Parse(http.GetStringAsync("https://api.robinhq.com/voip/registerevent/" + key).Result).Cast<JObject>()
                    .Where(e => ((string)e["PhoneNumber"])?.EndsWith(tel.Substring(1)) == true).ToArray();
        }

        private void Hangup(string tel)
        {
            if (_app.Call(tel) is MergedCallModel call)
                _app.Session.MergedCallHub.Hangup(call).Wait();
        }

        [Fact]
        public void AnsweredCallIsRegisteredAsAnsweredThenDisconnected()
        {
            var addin = Crm.Loaded<MobileServiceCloudAddin>(_app, "msc1", ("API key", "msc-key-1"));
            var tel = "01632960" + new Random().Next(100, 999);
            try
            {
                _app.Demo.SimulateIncomingCall(tel);
                App.Until(() => _app.Call(tel)?.CallState == CallState.Ringing);
                _app.Session.MergedCallHub.Answer(_app.Call(tel)).Wait();
                App.Until(() => Events("msc-key-1", tel).Length == 1);
                Hangup(tel);
                App.Until(() => Events("msc-key-1", tel).Length == 2);
                Thread.Sleep(300);

                var events = Events("msc-key-1", tel);
                Assert.Equal(new[] { "Answered", "Disconnected" }, events.Select(e => (string)e["EventType"]));
                Assert.All(events, e => Assert.Equal("Inbound", (string)e["Direction"]));
                Assert.All(events, e => Assert.False(string.IsNullOrEmpty((string)e["PhoneExtension"])));
                Assert.Empty(Events("msc-key-2", tel));
            }
            finally
            {
                Hangup(tel);
                addin.Unload().Wait();
            }
        }

        [Fact]
        public void UnansweredCallRegistersNothing()
        {
            var addin = Crm.Loaded<MobileServiceCloudAddin>(_app, "msc2", ("API key", "msc-key-2"));
            var tel = "01632961" + new Random().Next(100, 999);
            try
            {
                _app.Demo.SimulateIncomingCall(tel);
                App.Until(() => _app.Call(tel)?.CallState == CallState.Ringing);
                Hangup(tel);
                App.Until(() => _app.Call(tel) == null);
                Thread.Sleep(500);

                Assert.Empty(Events("msc-key-2", tel));
            }
            finally
            {
                Hangup(tel);
                addin.Unload().Wait();
            }
        }

        [Fact]
        public void WithoutAnExtensionTheAddinRefusesToLoad()
        {
            var addin = new MobileServiceCloudAddin("msc3", null);

            var e = Crm.Failure(() => addin.Load(null).Wait());

            Assert.Equal("Addin cannot be loaded because your user's extension number could not be determined.", Assert.IsType<UserFriendlyException>(e).Message);
        }
    }
}
