using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Topdesk;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using Xunit;

namespace CrmBatch05.Tests
{
    // TOPdesk (CrmAddin.Topdesk) against its stand-in (stubs/StubServers/Crm/Topdesk.cs, data stubs/data/topdesk.json): cached sync of
    // people, operators and branches, a person's incidents, a call logged as a new incident, screen pop.
    [Collection("App")]
    public class TopdeskTests
    {
        private readonly App _app;

        public TopdeskTests(App app)
        {
            _app = app;
        }

        private TopdeskAddin Loaded(string id, string password = "app-pass-1")
        {
            var addin = Crm.Create<TopdeskAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Host"] = "https://acme.topdesk.net", ["Username"] = "alice.op", ["Application password"] = password });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void SyncsPeopleOperatorsAndBranches()
        {
            var records = Crm.Sync(Loaded("topdesk1")).Select(o => o.AddressBookRecord).Where(r => r != null).ToList();

            Assert.Equal(new[] { "Branch/br-2", "Operator/op-1", "Operator/op-2", "Person/p-1", "Person/p-2" }, records.Select(r => r.Id).OrderBy(i => i));
            var anna = records.Single(r => r.Id == "Person/p-1");
            Assert.Equal("Northwind Traders", anna.CompanyName);
            Assert.Contains("+44 7700 900101", anna.TelephonesIndex);
        }

        [Fact]
        public void ShowsIncidentsOfAPersonAndLogsACallAsIncident()
        {
            var addin = Loaded("topdesk2");
            var anna = Crm.Sync(addin).Select(o => o.AddressBookRecord).Single(r => r?.Id == "Person/p-1");
            var tickets = anna.Type.RelatedDataRecordTypes.ToArray();

            var before = addin.GetRelatedData(anna, tickets, 0, 50).Result;
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-2), Duration = TimeSpan.FromMinutes(2), Direction = IXRIRIX.Common.CallDirection.Incoming };
            var incident = addin.DoActivityAction(addin.GetActions(anna).Single(a => a.Action == "CreatePhoneActivity"), call).Result;
            var after = addin.GetRelatedData(anna, tickets, 0, 50).Result;
            addin.DoAction(addin.GetActions(anna).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Contains(before, t => t.Id.EndsWith("inc-1"));
            var printer = (RelatedDataRecord)before.Single(t => t.Id.EndsWith("inc-1"));
            Assert.Equal("Telephone", printer.Fields["entryType"]);
            Assert.Equal("PRN-0042", printer.Fields["object"]);
            Assert.Equal(before.Length + 1, after.Length);
            Assert.Contains(after, t => t.Id.EndsWith(incident.Id.Split('/').Last()));
            Assert.Contains("https://acme.topdesk.net/tas/secure/person?action=show&unid=p-1", _app.Desktop.Opened);
        }

        // The incidents within the dates asked are paged after the date filter, so an older incident does not take the page's place.
        [Fact]
        public void ListsTheIncidentsOfAnAddressWithinTheDates()
        {
            var addin = Loaded("topdesk4");
            var anna = Crm.Sync(addin).Select(o => o.AddressBookRecord).Single(r => r?.Id == "Person/p-1");
            var since = DateTime.UtcNow.AddSeconds(-1);
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-2), Duration = TimeSpan.FromMinutes(2), Direction = IXRIRIX.Common.CallDirection.Incoming };
            addin.DoActivityAction(addin.GetActions(anna).Single(a => a.Action == "CreatePhoneActivity"), call).Wait();

            var recent = addin.GetRelatedDataBySearchParameters(new IXRIRIX.Common.Core.RelatedSearchParameters
            {
                EmailAddress = "anna@northwind.example", StartDate = since, EndDate = DateTime.UtcNow.AddMinutes(1), Count = 1
            }, anna.Type.RelatedDataRecordTypes.ToArray()).Result;

            Assert.True(((RelatedDataRecord)Assert.Single(recent)).DateTimeUtc >= since);
        }

        [Fact]
        public void AWrongApplicationPasswordIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Loaded("topdesk3", "wrong"));

            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, Assert.IsType<HttpResponseException>(error).StatusCode);
        }
    }
}
