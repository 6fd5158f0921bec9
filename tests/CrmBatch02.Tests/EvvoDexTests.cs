using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.EvvoDex;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch02.Tests
{
    // Catch/EvvoDex (CrmAddin.EvvoDex) against its stand-in (stubs/StubServers/Crm/EvvoDex.cs): each state change of a chosen call is
    // sent to the configured server.
    [Collection("App")]
    public class EvvoDexTests
    {
        private readonly App _app;

        public EvvoDexTests(App app)
        {
            _app = app;
        }

        private static JArray Received(string id)
        {
            using (var http = new HttpClient())
                return JArray.Parse(http.GetStringAsync("http://127.0.0.1/evvodex/received?id=" + id).Result);
        }

        private static void Inbound(BaseControl[] c)
        {
            c.Set("Server URL", "http://127.0.0.1/evvodex");
            c.OfType<OptionList>().Single(o => o.Label == "Call direction").Value = "Inbound";
            c.OfType<OptionList>().Single(o => o.Label == "Calls to pop automatically").SelectedValues = new object[] { "Ringing", "Connected", "Completed" };
        }

        // Rings a call and waits for its first state to arrive.
        private IXRIRIX.Domain.Models.MergedCallModel Ring(string tel)
        {
            _app.Demo.SimulateIncomingCall(tel);
            App.Until(() => _app.Call(tel)?.CallState == CallState.Ringing);
            var call = _app.Call(tel);
            App.Until(() => Received(call.Id).Count > 0);
            return call;
        }

        [Fact]
        public async Task SendsEachStateOfAnInboundCall()
        {
            var addin = await Addins.Create<EvvoDexAddin>(_app, Inbound);
            var tel = "01632961" + new Random().Next(100, 999);
            try
            {
                var call = Ring(tel);
                await _app.Session.MergedCallHub.Answer(call);
                App.Until(() => Received(call.Id).Count == 2);
                await _app.Session.MergedCallHub.Hangup(_app.Call(tel));
                App.Until(() => Received(call.Id).Count == 3);

                var states = Received(call.Id);
                Assert.Equal(new[] { "connecting_in", "connected", "closed" }, states.Select(s => (string)s["connection_status"]));
                Assert.EndsWith(tel.Substring(1), (string)states[0]["phone"]);
                Assert.StartsWith("+", (string)states[0]["phone"]);
            }
            finally
            {
                await addin.Unload();
            }
        }

        // An unloaded add-in sends nothing more: only the loaded one's state arrives.
        [Fact]
        public async Task AnUnloadedAddinSendsNoMore()
        {
            await (await Addins.Create<EvvoDexAddin>(_app, Inbound)).Unload();
            var addin = await Addins.Create<EvvoDexAddin>(_app, Inbound);
            var tel = "01632961" + new Random().Next(100, 999);
            try
            {
                var call = Ring(tel);
                await Task.Delay(1500);
                await _app.Session.MergedCallHub.Hangup(call);

                Assert.Single(Received(call.Id));
            }
            finally
            {
                await addin.Unload();
            }
        }

        [Fact]
        public async Task LoadingWithoutAServerUrlIsRefused()
        {
            var e = await Assert.ThrowsAsync<Exception>(() => Addins.Create<EvvoDexAddin>(_app, c => c.Set("Server URL", "")));

            Assert.Equal("Server URL is not configured", e.Message);
        }
    }
}
