using System;
using System.Linq;
using System.Net.Http;
using CrmAddin.OptifiNow;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch06.Tests
{
    // OptifiNow (CrmAddin.OptifiNow) against its stand-in (stubs/StubServers/Crm/OptifiNow.cs, data stubs/data/optifinow.json).
    [Collection("App")]
    public class OptifiNowTests
    {
        private readonly App _app;

        public OptifiNowTests(App app)
        {
            _app = app;
        }

        private OptifiNowAddin Addin(string id, string lookupPassword = "look-secret")
        {
            // The add-in reads the user's external number once, when it is made; the demo profile gets one for that moment.
            var profile = _app.Session.UserProfile;
            var external = profile.ExternalTel;
            profile.ExternalTel = "+1 214 555 0100";
            OptifiNowAddin addin;
            try
            {
                addin = Crm.Create<OptifiNowAddin>(_app, id, ("Account", "acme"), ("Username", "lookup"), ("Password", lookupPassword),
                    ("Username", "calls"), ("Password", "call-secret"));
            }
            finally
            {
                profile.ExternalTel = external;
            }
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsTheCallerShowsTheLeadAndLogsTheCall()
        {
            var addin = Addin("optifinow1");

            var nora = addin.Search(Crm.ByNumber("+1 214 555 0941")).Result.Single();
            var omar = addin.Search(Crm.ByNumber("+1 214 555 0142")).Result.Single();
            var none = addin.Search(Crm.ByNumber("+1 214 555 0143")).Result;
            var actions = addin.GetActions(nora);
            addin.DoAction(actions.Single(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { Caller = new ActivityContact { DialString = "2145550941" }, Called = new ActivityContact { DialString = "200" },
                Start = DateTime.Now, Duration = TimeSpan.FromSeconds(75), Direction = IXRIRIX.Common.CallDirection.Incoming };
            addin.DoActivityAction(actions.Single(a => a.Action == "CreatePhoneActivity"), call).Wait();

            Assert.Equal(new[] { "Nora Quinn", "Quinn Roofing" }, new[] { nora.ContactName, nora.CompanyName });
            Assert.Equal("Omar Reyes", omar.ContactName);
            Assert.Empty(none);
            Assert.Contains("https://acme.optifinow.example/lead/7001", _app.Desktop.Opened);
            var sent = JArray.Parse(new HttpClient().GetStringAsync("https://api.optifinow.com/acme/webservice/calls").Result).Last;
            Assert.Equal(new[] { "7001", "75", "Inbound" }, new[] { (string)sent["Caller"], (string)sent["CallDuration"], (string)sent["CallType"] });
        }

        [Fact]
        public void ARefusedLookupLoginFailsTheLoad()
        {
            var error = Crm.Error(() => Addin("optifinow2", "wrong"));
            Assert.IsType<HttpResponseException>(error);
        }
    }
}
