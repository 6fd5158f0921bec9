using System.Linq;
using System.Net.Http;
using CrmAddin.RedSpotInteractive;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Domain.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch06.Tests
{
    // Red Spot Interactive (CrmAddin.RedSpotInteractive) posts each state change of an inbound call to its call API; the stand-in
    // (stubs/StubServers/Crm/RedSpotInteractive.cs) keeps what arrived and reads it back.
    [Collection("App")]
    public class RedSpotInteractiveTests
    {
        private const string Qa = "https://portal-qa.redspotinteractive.com/api/mongado/call";
        private readonly App _app;

        public RedSpotInteractiveTests(App app)
        {
            _app = app;
        }

        private static JArray Received(string callId)
        {
            using (var http = new HttpClient())
                return JArray.Parse(http.GetStringAsync("https://portal-qa.redspotinteractive.com/api/mongado/received?callId=" + callId).Result);
        }

        private string InboundCall(string tel)
        {
            var hub = _app.Session.MergedCallHub;
            _app.Demo.SimulateIncomingCall(tel);
            App.Until(() => _app.Call(tel)?.CallState == CallState.Ringing);
            var id = _app.Call(tel).Id;
            hub.Answer(_app.Call(tel)).Wait();
            App.Until(() => _app.Call(tel)?.CallState == CallState.Connected);
            hub.Hangup(_app.Call(tel)).Wait();
            App.Until(() => _app.Call(tel) == null);
            return id;
        }

        [Fact]
        public void PostsTheStatesOfAnInboundCall()
        {
            var addin = Crm.Create<RedSpotInteractiveAddin>(_app, "rsi1", ("API endpoint", Qa), ("RSI client id", "rsi-client-1"), ("API token", "rsi-token-1"));
            addin.Load(Crm.Storage(_app, "rsi1")).Wait();
            try
            {
                var id = InboundCall("01632960888");
                App.Until(() => Received(id).Any(e => (string)e["callState"] != "Ringing"));
                System.Threading.Thread.Sleep(1000);
                var events = Received(id);

                Assert.Equal("Ringing", (string)events[0]["callState"]);
                Assert.All(events, e => Assert.Equal("01632960888", (string)e["callerPhoneNumber"]));
                Assert.All(events, e => Assert.Equal("I", (string)e["direction"]));
                // The end is posted once.
                Assert.Single(events, e => new[] { "Disconnected", "ended" }.Contains((string)e["callState"]));
            }
            finally
            {
                addin.Unload().Wait();
            }
        }

        // A call rejected while ringing leaves the list without a Disconnected state: it is posted as ended, with its own data.
        [Fact]
        public void ARejectedCallIsPostedAsEnded()
        {
            var addin = Crm.Create<RedSpotInteractiveAddin>(_app, "rsi3", ("API endpoint", Qa), ("RSI client id", "rsi-client-1"), ("API token", "rsi-token-1"));
            addin.Load(Crm.Storage(_app, "rsi3")).Wait();
            try
            {
                _app.Demo.SimulateIncomingCall("01632960887");
                App.Until(() => _app.Call("01632960887")?.CallState == CallState.Ringing);
                var id = _app.Call("01632960887").Id;
                _app.Session.MergedCallHub.Hangup(_app.Call("01632960887")).Wait();

                App.Until(() => Received(id).Any(e => (string)e["callState"] == "ended"));
                Assert.Equal("01632960887", (string)Received(id).Last()["callerPhoneNumber"]);
            }
            finally
            {
                addin.Unload().Wait();
            }
        }

        [Fact]
        public void NewSettingsKeepTheProductionEndpoint()
        {
            Crm.Create<RedSpotInteractiveAddin>(_app, "rsi4", ("RSI client id", "rsi-client-1"), ("API token", "rsi-token-1"));

            var saved = JObject.Parse(Crm.Storage(_app, "rsi4").GetString("config.json").Result);
            Assert.Equal("https://portal.redspotinteractive.com/api/mongado/call", (string)saved["ApiUrl"]);
        }

        [Fact]
        public void AWrongTokenGetsNothingRecorded()
        {
            var addin = Crm.Create<RedSpotInteractiveAddin>(_app, "rsi2", ("API endpoint", Qa), ("RSI client id", "rsi-client-1"), ("API token", "wrong"));
            addin.Load(Crm.Storage(_app, "rsi2")).Wait();
            try
            {
                var id = InboundCall("01632960889");
                System.Threading.Thread.Sleep(1000);

                Assert.Empty(Received(id));
            }
            finally
            {
                addin.Unload().Wait();
            }
        }
    }
}
