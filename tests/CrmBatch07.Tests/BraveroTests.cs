using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using CrmAddin.Bravero;
using Domain.Tests;
using IXRIRIX.Common;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch07.Tests
{
    // Bravero (CrmAddin.Bravero) against its stand-in (stubs/StubServers/Crm/Bravero.cs, data stubs/data/bravero.json).
    [Collection("App")]
    public class BraveroTests
    {
        private readonly App _app;

        public BraveroTests(App app)
        {
            _app = app;
        }

        private BraveroAddin Addin(string id, string password = "bv-secret")
        {
            var addin = Crm.Create<BraveroAddin>(_app, id, ("Username", "agent"), ("Password", password), ("Tenant", "acme"));
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        private static JArray Logged()
        {
            var get = new HttpRequestMessage(HttpMethod.Get, "https://cloud.bravero.com/acme/api/v1/phonelog");
            get.Headers.Authorization = new AuthenticationHeaderValue("Basic", System.Convert.ToBase64String(Encoding.ASCII.GetBytes("agent:bv-secret")));
            return JArray.Parse(new HttpClient().SendAsync(get).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void FindsCallersAndContactsByNameAndShowsTheRecord()
        {
            var addin = Addin("bravero1");

            var laura = addin.Search(Crm.ByNumber("+44 7700 900301")).Result.Single();
            var finches = addin.Search(Crm.ByName("Finch")).Result;
            addin.DoAction(addin.GetActions(laura).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal("Laura Finch", laura.ContactName);
            Assert.Equal(new[] { "Laura Finch", "Mark Finch" }, finches.Select(r => r.ContactName).OrderBy(n => n));
            Assert.Contains("https://cloud.bravero.com/acme/contact/301", _app.Desktop.Opened);
        }

        [Fact]
        public void PostsTheRingingAndEndedCall()
        {
            var addin = Addin("bravero2");
            try
            {
                _app.Demo.SimulateIncomingCall("01614960302");
                App.Until(() => _app.Call("01614960302")?.CallState == CallState.Ringing);
                var call = _app.Call("01614960302");
                bool Mine(JToken c) => (string)c["id"] == call.Id;
                App.Until(() => Logged().Any(Mine));
                _app.Session.MergedCallHub.Hangup(call).Wait();
                App.Until(() => Logged().Any(c => Mine(c) && (string)c["state"] == "disconnected"));

                // Each loaded Bravero add-in posts the call, so the states are read once each.
                var sent = Logged().Where(Mine).ToArray();
                Assert.Equal(new[] { "ringing|I|1", "disconnected|I|1" }, sent.Select(c => $"{c["state"]}|{c["direction"]}|{c["incoming"]}").Distinct());
                Assert.StartsWith("Incoming call: 0161 4960302", (string)sent[0]["subject"]);
            }
            finally
            {
                addin.Unload().Wait();
            }
        }

        [Fact]
        public void PostsAnOutgoingCallAsNotIncoming()
        {
            var addin = Addin("bravero4");
            try
            {
                _app.Session.MergedCallHub.MakeCall("01614960304", null).Wait();
                App.Until(() => _app.Call("01614960304") != null);
                var call = _app.Call("01614960304");
                bool Mine(JToken c) => (string)c["id"] == call.Id;
                _app.Session.MergedCallHub.Hangup(call).Wait();
                App.Until(() => Logged().Any(Mine));

                Assert.Equal(new[] { "O|0" }, Logged().Where(Mine).Select(c => $"{c["direction"]}|{c["incoming"]}").Distinct());
            }
            finally
            {
                addin.Unload().Wait();
            }
        }

        [Fact]
        public void ARefusedLoginFailsTheSearchWithItsMessage()
        {
            var addin = Addin("bravero3", "wrong");
            Assert.Equal("Invalid username or password", Assert.IsType<WebException>(Crm.Error(() => addin.Search(Crm.ByName("Finch")).Wait())).Message);
        }
    }
}
