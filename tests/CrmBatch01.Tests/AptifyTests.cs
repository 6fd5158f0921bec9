using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using CrmAddin.Aptify;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Domain.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch01.Tests
{
    // Aptify (CrmAddin.Aptify) against its stand-in (stubs/StubServers/Crm/Aptify.cs): an answered call (its default) of the chosen direction posts a screen pop.
    [Collection("App")]
    public class AptifyTests
    {
        private readonly App _app;

        public AptifyTests(App app)
        {
            _app = app;
        }

        private AptifyAddin Loaded(string id, string user, string direction)
        {
            var addin = Crm.Create<AptifyAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Instance"] = "http://127.0.0.1/aptify/ScreenPop", ["Screen pop provider id"] = "7", ["User id"] = user },
                c => Crm.Control<OptionList>(c, "Call direction").Value = direction);
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        private static JArray Pops()
        {
            using (var http = new HttpClient())
                return JArray.Parse(http.GetStringAsync("http://127.0.0.1/aptify/ScreenPop").Result);
        }

        [Fact]
        public void AnAnsweredInboundCallPopsOnlyWhereInboundCallsAreChosen()
        {
            var inbound = Loaded("aptify1", "42", "Inbound");
            var outbound = Loaded("aptify2", "43", "Outbound");
            var tel = "01632960" + new Random().Next(100, 999);
            try
            {
                _app.Demo.SimulateIncomingCall(tel);
                App.Until(() => _app.Call(tel)?.CallState == CallState.Ringing);
                _app.Session.MergedCallHub.Answer(_app.Call(tel)).Wait();
                App.Until(() => Pops().Any(p => ((string)p["number"]).EndsWith(tel.Substring(1))));
                Thread.Sleep(500);

                var pops = Pops().Where(p => ((string)p["number"]).EndsWith(tel.Substring(1))).ToList();
                Assert.Equal("7|42", (string)Assert.Single(pops)["provider"] + "|" + pops[0]["user"]);
            }
            finally
            {
                if (_app.Call(tel) is MergedCallModel call)
                    _app.Session.MergedCallHub.Hangup(call).Wait();
                inbound.Unload().Wait();
                outbound.Unload().Wait();
            }
        }
    }
}
