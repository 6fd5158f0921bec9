using System.Linq;
using System.Net.Http;
using CrmAddin.ZalraTor;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Exceptions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch07.Tests
{
    // ZalraTor (CrmAddin.ZalraTor) against its stand-in (stubs/StubServers/Crm/ZalraTor.cs, data stubs/data/zalrator.json): it signs in
    // with its client's credentials and posts each call's state changes.
    [Collection("App")]
    public class ZalraTorTests
    {
        private readonly App _app;

        public ZalraTorTests(App app)
        {
            _app = app;
        }

        private ZalraTorAddin Addin(string id, string secret = "zt-secret")
        {
            var addin = Crm.Create<ZalraTorAddin>(_app, id, ("Host", "cli.zalrator.example"), ("OAuth key", "b2F1dGgta2V5LTE="), ("Client id", "desk-1"), ("Client secret", secret));
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        private static JArray Received() => JArray.Parse(new HttpClient().GetStringAsync("https://cli.zalrator.example/cli-server/api/v2/event_receiver").Result);

        [Fact]
        public void SignsInAndPostsTheIncomingCallAndItsEnd()
        {
            var addin = Addin("zalrator1");
            try
            {
                _app.Demo.SimulateIncomingCall("01632960512");
                App.Until(() => _app.Call("01632960512")?.CallState == CallState.Ringing);
                var call = _app.Call("01632960512");
                bool Mine(JToken e) => (string)e["uuid"] == call.Id;
                App.Until(() => Received().Any(Mine));
                _app.Session.MergedCallHub.Hangup(call).Wait();
                App.Until(() => Received().Any(e => Mine(e) && (string)e["call_stat"] == "Idle"));

                var sent = Received().Where(Mine).ToArray();
                Assert.Equal("incomingCallEvent|Offering|inbound|number", $"{sent[0]["cmd"]}|{sent[0]["call_stat"]}|{sent[0]["call_type"]}|{sent[0]["from_type"]}");
                Assert.EndsWith("1632960512", (string)sent[0]["from_number"]);
                Assert.Equal("ext", (string)sent[0]["to_type"]);
                Assert.Equal("MDC_FutureCLIManager_v6", (string)sent[0]["app_name"]);
                Assert.Equal("callStateChangeEvent|Idle", $"{sent.Last()["cmd"]}|{sent.Last()["call_stat"]}");
            }
            finally
            {
                addin.Unload().Wait();
            }
        }

        [Fact]
        public void AWrongClientSecretFailsTheLoadWithItsMessage()
        {
            var error = Crm.Error(() => Addin("zalrator2", "wrong"));

            Assert.Equal("Client details are incorrect.", Assert.IsType<UserFriendlyException>(error).Message);
        }
    }
}
