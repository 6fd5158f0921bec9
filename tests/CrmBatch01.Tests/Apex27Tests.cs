using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using CrmAddin.Apex27;
using CrmAddin.Apex27.Api;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch01.Tests
{
    // Apex27 (CrmAddin.Apex27) against its stand-in (stubs/StubServers/Crm/Apex27.cs): caller lookup, show, call log, new contact, cached sync.
    [Collection("App")]
    public class Apex27Tests
    {
        private readonly App _app;

        public Apex27Tests(App app)
        {
            _app = app;
        }

        private Apex27Addin Loaded(string id, string key)
        {
            var addin = Crm.Create<Apex27Addin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Subdomain"] = "acme", ["API key"] = key });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        private static JObject Contact(string id)
        {
            using (var http = new HttpClient())
            {
                http.DefaultRequestHeaders.Add("X-Api-Key", "apex27-key-1");
                return JObject.Parse(http.GetStringAsync("https://api.apex27.co.uk/contacts/" + id).Result);
            }
        }

        [Fact]
        public void FindsTheCallerShowsItAndLogsTheCall()
        {
            var addin = Loaded("apex1", "apex27-key-1");

            var found = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+441174960102", null), Count = 10 }).Result;
            var sarah = Assert.Single(found);
            var actions = addin.GetActions(sarah);
            addin.DoAction(actions.Single(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayName = "Sarah Seller", DialString = "01174960102" }, Start = new DateTime(2024, 5, 6, 10, 30, 0), Direction = CallDirection.Incoming };
            var log = addin.DoActivityAction(actions.Single(a => a.Action == "CreatePhoneActivity"), call).Result;

            Assert.Equal("Contact/102", sarah.Id);
            Assert.Equal("Sarah Seller", sarah.FirstName + " " + sarah.LastName);
            Assert.Empty(addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+441174969999", null), Count = 10 }).Result);
            Assert.Contains("https://acme.apex27.co.uk/contacts/102/update", _app.Desktop.Opened);
            var stored = Contact("102")["callLogs"].Last();
            Assert.Equal("Activity/" + stored["id"] + "/102", log.Id);
            Assert.Equal("2024-05-06 10:30:00", (string)stored["called"]);
            Assert.False((bool)stored["outbound"]);
        }

        [Fact]
        public void AddsAContactAndSyncsContactsAndBranches()
        {
            var addin = Loaded("apex2", "apex27-key-1");
            var name = "Newbuyer" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("Contact");
            record.SetValue(FieldWellKnownName.FirstName, "Nora");
            record.SetValue(FieldWellKnownName.LastName, name);
            record.SetValue(FieldWellKnownName.Email, name + "@example.co.uk");

            var saved = addin.Save(record).Result;
            var byEmail = addin.Search(new SearchParameters { EmailAddress = name + "@example.co.uk", Count = 10 }).Result;
            var synced = Crm.Sync(addin);

            Assert.Equal(saved.Id, Assert.Single(byEmail).Id);
            Assert.Equal(name, (string)Contact(saved.Id.Split('/')[1])["lastName"]);
            var ids = synced.Select(o => o.AddressBookRecord.Id).ToList();
            Assert.Contains("Contact/101", ids);
            Assert.Contains("Contact/103", ids);
            Assert.Contains(saved.Id, ids);
            Assert.Contains("Branch/1", ids);
            Assert.Contains("Branch/2", ids);
            Assert.All(synced, o => Assert.Equal(CursorOperationType.Added, o.OperationType));
            Assert.Throws<AggregateException>(() => addin.Save(addin.CreateEmptyRecord("Contact")).Wait());
        }

        [Fact]
        public void AWrongKeyIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Loaded("apex3", "wrong"));

            Assert.IsType<Apex27ApiException>(error);
            Assert.Equal("Invalid API key.", error.Message);
        }
    }
}
