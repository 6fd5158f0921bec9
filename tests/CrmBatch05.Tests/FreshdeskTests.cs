using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Freshdesk;
using CrmAddin.Freshdesk.Api;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch05.Tests
{
    // Freshdesk (CrmAddin.Freshdesk) against its stand-in (stubs/StubServers/Crm/Freshdesk.cs, data stubs/data/freshdesk.json): contact
    // search by number (filter query) and by name (autocomplete), screen pop, a contact's tickets, a call logged as a ticket.
    [Collection("App")]
    public class FreshdeskTests
    {
        private readonly App _app;

        public FreshdeskTests(App app)
        {
            _app = app;
        }

        private FreshdeskAddin Loaded(string id, string key = "fd-key-1")
        {
            var addin = Crm.Create<FreshdeskAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Domain"] = "acme", ["API key"] = key },
                c => Crm.Control<OptionButton>(c, "Create ticket").Selected = true);
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsCallerByNumberAndSearchesByName()
        {
            var addin = Loaded("freshdesk1");

            var caller = addin.Search(Crm.ByNumber("+1 212 555 0101", 1212)).Result;
            var holm = addin.Search(Crm.ByName("holm")).Result;

            Assert.Equal(new[] { "contacts/801", "contacts/803" }, caller.Select(r => r.Id).OrderBy(i => i));
            Assert.Equal("Anna Berg", caller.Single(r => r.Id == "contacts/801").ContactName);
            Assert.Equal("contacts/802", Assert.Single(holm).Id);
        }

        [Fact]
        public void ShowsContactWithTicketsAndLogsACallAsTicket()
        {
            var addin = Loaded("freshdesk2");
            var anna = addin.Search(Crm.ByName("anna")).Result.Single();
            var tickets = anna.Type.RelatedDataRecordTypes.ToArray();

            var before = addin.GetRelatedData(anna, tickets, 0, 50).Result;
            addin.DoAction(addin.GetActions(anna).Single(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-2), Duration = TimeSpan.FromMinutes(2), Direction = IXRIRIX.Common.CallDirection.Incoming };
            var ticket = addin.DoActivityAction(addin.GetActions(anna).Single(a => a.Action == "CreatePhoneActivity"), call).Result;
            var after = addin.GetRelatedData(anna, tickets, 0, 50).Result;

            Assert.Contains(before, t => t.Id == "tickets/11");
            Assert.Contains(after, t => t.Id == ticket.Id);
            Assert.Equal(before.Length + 1, after.Length);
            Assert.Contains(_app.Desktop.Opened, u => u.StartsWith("https://acme.freshdesk.com/") && u.Contains("801"));
        }

        // The tickets within the dates asked are paged after the date filter, so a newer ticket does not take the page's place.
        [Fact]
        public void ListsTheTicketsOfAnAddressWithinTheDates()
        {
            var addin = Loaded("freshdesk5");
            var anna = addin.Search(Crm.ByName("anna")).Result.Single();
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-2), Duration = TimeSpan.FromMinutes(2), Direction = IXRIRIX.Common.CallDirection.Incoming };
            addin.DoActivityAction(addin.GetActions(anna).Single(a => a.Action == "CreatePhoneActivity"), call).Wait();

            var november = addin.GetRelatedDataBySearchParameters(new IXRIRIX.Common.Core.RelatedSearchParameters
            {
                EmailAddress = "anna@northwind.example", StartDate = new DateTime(2026, 11, 1, 0, 0, 0, DateTimeKind.Utc), EndDate = new DateTime(2026, 11, 30, 0, 0, 0, DateTimeKind.Utc), Count = 1
            }, anna.Type.RelatedDataRecordTypes.ToArray()).Result;

            Assert.Equal("tickets/11", Assert.Single(november).Id);
        }

        // A contact saved through the add-in is created and comes with the seed contacts in the sync.
        [Fact]
        public void AddsAContactAndSyncs()
        {
            var addin = Loaded("freshdesk4");
            var name = "Nora Grant" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord(addin.RecordTypes.First().Id);
            record.SetValue(FieldWellKnownName.ContactName, name);
            record.SetValue(FieldWellKnownName.Email, "nora@" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".example");

            var saved = addin.Save(record).Result;
            var ids = Crm.Sync(addin).Select(o => o.AddressBookRecord?.Id).ToList();

            Assert.Subset(ids.ToHashSet(), new[] { saved.Id, "contacts/801", "contacts/802" }.ToHashSet());
        }

        [Fact]
        public void AWrongApiKeyIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Loaded("freshdesk3", "wrong"));

            Assert.Equal("You have to be logged in to perform this action.", Assert.IsType<FreshdeskException>(error).Message);
        }
    }
}
