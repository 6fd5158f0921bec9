using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using CrmAddin.BakaGlass;
using Domain.Tests;
using IXRIRIX.Common;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch10.Tests
{
    // Baka Glass (CrmAddin.BakaGlass) against its stand-in (stubs/StubServers/Crm/BakaGlass.cs): an incoming call on the demo phone is
    // posted as created when it rings and as ended when it is hung up (a new number each run: the stand-in keeps calls).
    [Collection("App")]
    public class BakaGlassTests
    {
        private readonly App _app;

        public BakaGlassTests(App app)
        {
            _app = app;
        }

        private static JArray Posted() => JArray.Parse(new HttpClient().GetStringAsync("https://acme.bakaglass.nl/api/phone/call").Result);

        [Fact]
        public void PostsIncomingCallsAsTheyRingAndEnd()
        {
            var addin = Crm.Create<BakaGlassAddin>(_app, "baka1");
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Subdomain"] = "acme" });
            addin.Load(Crm.Storage(_app, "baka1")).Wait();
            var tel = "0207946" + new System.Random().Next(1000, 9999);
            try
            {
                _app.Demo.SimulateIncomingCall(tel);
                App.Until(() => _app.Call(tel)?.CallState == CallState.Ringing);
                bool Mine(JToken c) => (string)c["Cnumber"]["Number"] == tel;
                App.Until(() => Posted().Any(Mine));
                _app.Session.MergedCallHub.Hangup(_app.Call(tel)).Wait();
                App.Until(() => Posted().Any(c => Mine(c) && (string)c["CallState"] == "ended"));

                var sent = Posted().Where(Mine).ToArray();
                Assert.Equal(new[] { "created|inbound", "ended|inbound" }, sent.Select(c => $"{c["CallState"]}|{c["Direction"]}"));
                Assert.All(sent, c => Assert.Equal("", (string)c["Phone"]["Number"]));
            }
            finally
            {
                addin.Unload().Wait();
            }
        }
    }
}
