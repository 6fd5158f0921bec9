using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Zendesk;
using CrmAddin.Zendesk.Api;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmBatch08.Tests
{
    // Zendesk Support (CrmAddin.Zendesk's ZendeskAddin) against its stand-in (stubs/StubServers/Crm/Zendesk.cs, data stubs/data/zendesk.json):
    // set up through its settings page (subdomain, agent e-mail, password), then caller lookup, name search, screen pop,
    // a call logged as a ticket and listed among the user's tickets, a new user with a new organization, cached sync.
    [Collection("App")]
    public class ZendeskTests
    {
        private readonly App _app;

        public ZendeskTests(App app)
        {
            _app = app;
        }

        private ZendeskAddin Loaded(string id, string password = "desk-pass-1")
        {
            var addin = Crm.Create<ZendeskAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Subdomain"] = "acme", ["Email address"] = "agent@acme.example", ["Password"] = password });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        private static SearchParameters ByNumber(string tel) =>
            new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(tel, AreaProvider.Default.FindAreaById(4420)), Count = 20 };

        [Fact]
        public void FindsCallerByNumberAndSearchesByName()
        {
            var addin = Loaded("zendesk1");

            var caller = addin.Search(ByNumber("+44 20 7946 0101")).Result;
            var ann = addin.Search(new SearchParameters { Names = new[] { "ann" }, Count = 20 }).Result;

            Assert.Equal("7001", Assert.Single(caller).Id);
            Assert.Equal("Harbor Freight Co", caller[0].CompanyName);
            Assert.Equal(new[] { "7001", "7003" }, ann.Select(r => r.Id).OrderBy(i => i).ToArray());
        }

        // The offset counts matches, so the second page of one holds the other match.
        [Fact]
        public void PagesThroughMatchesByOffset()
        {
            var addin = Loaded("zendesk5");

            var first = addin.Search(new SearchParameters { Names = new[] { "ann" }, Count = 1 }).Result;
            var second = addin.Search(new SearchParameters { Names = new[] { "ann" }, Count = 1, Offset = 1 }).Result;

            Assert.Equal(new[] { "7001", "7003" }, first.Concat(second).Select(r => r.Id).OrderBy(i => i).ToArray());
        }

        [Fact]
        public void ShowsUserAndLogsACallAsATicket()
        {
            var addin = Loaded("zendesk2");
            var ann = addin.Search(new SearchParameters { Id = "7001" }).Result.Single();
            var requested = ann.Type.RelatedDataRecordTypes.Where(t => t.Name == "Requested Ticket").ToArray();

            addin.DoAction(addin.GetActions(ann).First(a => a.Action == "ShowRecordInEditMode")).Wait();
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-3), Duration = TimeSpan.FromMinutes(3), Direction = IXRIRIX.Common.CallDirection.Incoming, Completed = true };
            var ticket = addin.DoActivityAction(addin.GetActions(ann).First(a => a.Action == "CreatePhoneActivity"), call).Result;
            var related = addin.GetRelatedData(ann, requested, 0, 20).Result;

            Assert.Contains("https://acme.zendesk.com/agent/users/7001", _app.Desktop.Opened);
            Assert.Contains(related, r => r.Id == "301");
            Assert.Contains(related, r => r.Id == ticket.Id);
        }

        [Fact]
        public void AddsUserWithANewOrganizationAndSyncs()
        {
            var addin = Loaded("zendesk3");
            var name = "Cleo " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("user");
            record.ContactName = name;
            record.CompanyName = "Orchard " + name;

            var saved = addin.Save(record).Result;
            var ops = Crm.Sync(addin);
            var found = addin.Search(new SearchParameters { Id = saved.Id }).Result.Single();

            Assert.Equal("Orchard " + name, found.CompanyName);
            Assert.Subset(ops.Select(o => o.AddressBookRecord?.Id).ToHashSet(), new HashSet<string> { saved.Id, "7001", "7002" });
        }

        // As the cursor keeper does when a sync is stopped: the cursor is disposed while it still fetches.
        [Fact]
        public void ACursorDisposedWhileFetchingStopsCleanly()
        {
            var addin = Loaded("zendesk6");
            var cursor = (IDisposable)addin.GetCursor(new CursorParameters { StartFromTheBeginning = true });

            cursor.Dispose();
        }

        [Fact]
        public void AWrongPasswordIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Loaded("zendesk4", "wrong"));

            Assert.StartsWith("Could not authenticate with given password.", Assert.IsType<ZendeskException>(error).Message);
        }
    }
}
