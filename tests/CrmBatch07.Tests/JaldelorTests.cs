using System.Linq;
using System.Net.Http;
using CrmAddin.Jaldelor;
using Domain.Tests;
using IXRIRIX.Common;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch07.Tests
{
    // Jaldelor (CrmAddin.Jaldelor) sends each call change to its stand-in (stubs/StubServers/Crm/Jaldelor.cs), which keeps them.
    [Collection("App")]
    public class JaldelorTests
    {
        private readonly App _app;

        public JaldelorTests(App app)
        {
            _app = app;
        }

        private static JObject[] Sent(string callId) =>
            JArray.Parse(new HttpClient().GetStringAsync("https://crm.jaldelor.example/api/panas_events").Result).Cast<JObject>().Where(e => (string)e["callId"] == callId).ToArray();

        [Fact]
        public void SendsTheRingingAndConnectedCall()
        {
            var addin = Crm.Create<JaldelorAddin>(_app, "jaldelor1", ("URL", "https://crm.jaldelor.example"), ("Token", "jd-token-1"), ("Extension", "201"));
            addin.Load(Crm.Storage(_app, "jaldelor1")).Wait();
            try
            {
                _app.Demo.SimulateIncomingCall("01614960888");
                App.Until(() => _app.Call("01614960888")?.CallState == CallState.Ringing);
                var call = _app.Call("01614960888");
                App.Until(() => Sent(call.Id).Length == 1);
                _app.Session.MergedCallHub.Answer(call).Wait();
                App.Until(() => Sent(call.Id).Length == 2);

                Assert.Equal(new[] { "RINGING|INCOMING|01614960888|201", "CONNECTED|INCOMING|01614960888|201" },
                    Sent(call.Id).Select(e => $"{e["status"]}|{e["direction"]}|{e["callerNumber"]}|{e["calledNumber"]}"));
            }
            finally
            {
                _app.Session.MergedCallHub.Hangup(_app.Call("01614960888")).Wait();
                addin.Unload().Wait();
            }
        }
    }
}
