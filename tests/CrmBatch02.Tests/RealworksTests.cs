using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.Realworks;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch02.Tests
{
    // Realworks (CrmAddin.Realworks) against its stand-in (stubs/StubServers/Crm/Realworks.cs): each state of an inbound call is signalled
    // to Realworks under one call id (ringing, connected, disconnected).
    [Collection("App")]
    public class RealworksTests
    {
        private readonly App _app;

        public RealworksTests(App app)
        {
            _app = app;
        }

        private static JArray Received(string tel)
        {
            using (var http = new HttpClient())
                return JArray.Parse(http.GetStringAsync("http://crm.realworks.nl/_stub/realworks/received?tel=" + tel).Result);
        }

        [Fact]
        public async Task SignalsEachStateOfAnInboundCall()
        {
            var addin = await Addins.Create<RealworksAddin>(_app, c =>
            {
                c.Set("Owner", "makelaardij-vos");
                c.Set("System id", "4711");
                c.Set("Auth key", "rw-auth-1");
                c.OfType<OptionList>().Single(o => o.Label == "Direction").SelectedValues = new object[] { "External inbound" };
            });
            var tel = "01632964" + new Random().Next(100, 999);
            try
            {
                _app.Demo.SimulateIncomingCall(tel);
                App.Until(() => _app.Call(tel)?.CallState == CallState.Ringing);
                App.Until(() => Received(tel).Count == 1);
                await _app.Session.MergedCallHub.Answer(_app.Call(tel));
                App.Until(() => Received(tel).Count == 2);
                await _app.Session.MergedCallHub.Hangup(_app.Call(tel));
                App.Until(() => Received(tel).Any(s => (int)s["status"] == 3));
                await Task.Delay(300);

                // (the add-in signals the end twice: once for the disconnected state, once when the call is removed)
                var states = Received(tel);
                Assert.Equal(new[] { 0, 2, 3 }, states.Select(s => (int)s["status"]).Distinct());
                Assert.Single(states.Select(s => (long)s["callid"]).Distinct());
                Assert.All(states, s => Assert.False((bool)s["outbound"]));
            }
            finally
            {
                await addin.Unload();
            }
        }

        [Fact]
        public async Task LoadingWithoutAnAuthKeyIsRefused()
        {
            var e = await Assert.ThrowsAsync<UserFriendlyException>(() => Addins.Create<RealworksAddin>(_app, c =>
            {
                c.Set("Owner", "makelaardij-vos");
                c.Set("System id", "4711");
                c.Set("Auth key", "");
            }));

            Assert.Equal("Configuration is not complete.", e.Message);
        }
    }
}
