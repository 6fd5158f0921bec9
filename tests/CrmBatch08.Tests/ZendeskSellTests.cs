using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Zendesk.Sell;
using CrmAddin.Zendesk.Sell.Api;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmBatch08.Tests
{
    // Zendesk Sell (CrmAddin.Zendesk's ZendeskSellAddin) against its stand-in (stubs/StubServers/Crm/ZendeskSell.cs, data
    // stubs/data/zendesksell.json): set up through its settings page (access token), then caller lookup, name search, screen
    // pop and a logged call, a new contact with a new organization, cached sync.
    [Collection("App")]
    public class ZendeskSellTests
    {
        private readonly App _app;

        public ZendeskSellTests(App app)
        {
            _app = app;
        }

        private ZendeskSellAddin Loaded(string id, string token = "sell-token-1")
        {
            var addin = Crm.Create<ZendeskSellAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Access token"] = token });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        private static SearchParameters ByNumber(string tel) =>
            new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(tel, AreaProvider.Default.FindAreaById(4420)), Count = 20 };

        [Fact]
        public void FindsCallerByNumberAndSearchesByName()
        {
            var addin = Loaded("zsell1");

            var caller = addin.Search(ByNumber("+44 7700 900211")).Result;
            var mara = addin.Search(new SearchParameters { Names = new[] { "mara" }, Count = 20 }).Result;

            Assert.Equal("contacts/5002", Assert.Single(caller).Id);
            Assert.Equal("Fjord Foods", caller[0].CompanyName);
            Assert.Equal("leads/6001", Assert.Single(mara).Id);
        }

        [Fact]
        public void ShowsContactAndLogsACall()
        {
            var addin = Loaded("zsell2");
            var tom = addin.Search(new SearchParameters { Names = new[] { "reyes" }, Count = 20 }).Result.Single();

            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-1), Duration = TimeSpan.FromSeconds(61), Direction = IXRIRIX.Common.CallDirection.Incoming, Completed = true };
            var logged = addin.DoActivityAction(addin.GetActions(tom).First(a => a.Action == "CreatePhoneActivityAndShow"), call).Result;

            Assert.Equal("contacts/5003", logged.Id);
            Assert.Contains("https://app.futuresimple.com/crm/contacts/5003", _app.Desktop.Opened);
        }

        [Fact]
        public void AddsContactWithANewOrganizationAndSyncs()
        {
            var addin = Loaded("zsell3");
            var last = "Berg" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("contacts");
            record.FirstName = "Lena";
            record.LastName = last;
            record.CompanyName = "Nordic " + last;

            var saved = addin.Save(record).Result;
            var ids = Crm.Sync(addin).Select(o => o.AddressBookRecord?.Id).ToList();
            var found = addin.Search(new SearchParameters { Names = new[] { last }, Count = 20 }).Result;

            Assert.Contains(found, r => r.Id == saved.Id && r.CompanyName == "Nordic " + last);
            Assert.Subset(ids.ToHashSet(), new HashSet<string> { saved.Id, "contacts/5001", "leads/6001" });
        }

        [Fact]
        public void ARecordWithoutANameIsNotSentAndAWrongTokenIsRefused()
        {
            var addin = Loaded("zsell4");
            var record = addin.CreateEmptyRecord("leads");
            record.Email = "nobody@example.com";

            var missing = Crm.Error(() => addin.Save(record).Wait());
            var refused = Crm.Error(() => Loaded("zsell5", "wrong"));

            Assert.Equal("Either the Company Name or Last Name field requires a value.", Assert.IsType<ArgumentException>(missing).Message);
            Assert.IsType<ZendeskSellException>(refused);
        }
    }
}
