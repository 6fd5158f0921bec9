using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using CrmAddin.BridgeIt;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Localization;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch10.Tests
{
    // Bridge-IT (CrmAddin.BridgeIt) against its stand-in (stubs/StubServers/Crm/BridgeIt.cs) in live mode (no call events): caller and
    // name look-ups through its OData filters, patients apart from contacts, look-up by id, "Send to Bridge-IT", the
    // cached sync with its delta link, a refused key.
    [Collection("App")]
    public class BridgeItTests
    {
        private readonly App _app;

        public BridgeItTests(App app)
        {
            _app = app;
        }

        private BridgeItAddin Loaded(string id, string key)
        {
            var addin = Crm.Create<BridgeItAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["API URL"] = "https://api.bridgeit.example/api", ["API key"] = key, ["Client"] = "clinic-7" },
                c => Crm.Control<OptionButton>(c, "Use call events").Selected = false);
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        private static PhoneNumber London(string tel) => AreaProvider.Default.CreateNumber(tel, AreaProvider.Default.FindAreaById(4420));

        // The call events the stand-in received.
        private static JArray Calls()
        {
            var get = new HttpRequestMessage(HttpMethod.Get, "https://api.bridgeit.example/api/calls");
            get.Headers.Authorization = new AuthenticationHeaderValue("Bearer", "bridgeit-key-1");
            return JArray.Parse(new HttpClient().SendAsync(get).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void FindsCallersAndNamesAndSendsTheMatch()
        {
            var addin = Loaded("bit1", "bridgeit-key-1");

            var george = addin.Search(new SearchParameters { TelephoneNumber = London("+442079460102"), Count = 5 }).Result.Single();
            var unknown = addin.Search(new SearchParameters { TelephoneNumber = London("+442079460999"), Count = 5 }).Result.Single();
            var hart = addin.Search(new SearchParameters { Query = "Hart", Names = new[] { "Hart" }, Count = 10 }).Result;
            var manchester = addin.Search(new SearchParameters { Query = "Manchester", Places = new[] { "Manchester" }, Count = 10 }).Result;
            var byId = addin.Search(new SearchParameters { Query = "103", Id = "103", Count = 1 }).Result.Single();
            var send = addin.GetActions(george).Single();
            addin.DoAction(send).Wait();
            Assert.Equal("Patient", george.Type.Name);
            Assert.Equal("Hartley", george.LastName);
            Assert.Equal("102|+442079460102", george.Id);
            Assert.Equal("|+442079460999", unknown.Id);
            Assert.Equal(new[] { "Hart", "Hartley" }, hart.Select(r => r.LastName).OrderBy(n => n));
            Assert.Equal(new[] { "Khan", "Walsh" }, manchester.Select(r => r.LastName).OrderBy(n => n));
            Assert.Equal("Khan Opticians", byId.CompanyName);
            Assert.Equal("Send to Bridge-IT", send.DisplayText);
            Assert.Contains(Calls(), c => (string)c["callId"] == george.Id && (string)c["callOrigin"] == "+442079460102" && (string)c["status"] == "RINGING" && (string)c["clientId"] == "clinic-7");
        }

        [Fact]
        public void SyncsAllContactsThenOnlyChanges()
        {
            var addin = Loaded("bit2", "bridgeit-key-1");

            var first = Crm.Sync(addin);
            var next = addin.GetCursor(new CursorParameters { StartFromTheBeginning = false }).MoveNext(default).Result;

            Assert.Equal(CursorOperationType.Reset, first[0].OperationType);
            Assert.Equal(new[] { "Hart", "Hartley", "Khan", "Walsh" }, first.Skip(1).Select(o => o.AddressBookRecord.LastName).OrderBy(n => n));
            Assert.Equal(new[] { "Contact", "Contact", "Patient", "Patient" }, first.Skip(1).Select(o => o.AddressBookRecord.Type.Name).OrderBy(n => n));
            Assert.Empty(next);
        }

        [Fact]
        public void AWrongKeyIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Loaded("bit3", "wrong"));
            Assert.Equal("The API key is not valid.", Assert.IsType<UserFriendlyException>(error).Message);
        }
    }
}
