using System;
using System.Linq;
using CrmAddin.VinSolutions;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmBatch03.Tests
{
    // VinSolutions (CrmAddin.VinSolutions) against its stand-in (stubs/StubServers/Crm/VinSolutions.cs, data stubs/data/vinsolutions.json):
    // looking up a caller by number or name in the dealer's contacts and showing them, logging a call detail, adding a
    // contact, and a refused client secret.
    [Collection("App")]
    public class VinSolutionsTests
    {
        private readonly App _app;

        public VinSolutionsTests(App app)
        {
            _app = app;
        }

        private VinSolutionsAddin Addin(string id, string secret = "vin-secret") =>
            Crm.Create<VinSolutionsAddin>(_app, id, ("Client Id", "vin-client"), ("Secret", secret),
                ("Production Contact Api Key", "vin-contact-key"), ("Production Call Api Key", "vin-call-key"),
                ("Provider Name (for call activities)", "TalraDex"), ("Dealer Id", "1001"));

        [Fact]
        public void FindsTheCallerOfTheDealerByNumberOrNameAndShowsThem()
        {
            var addin = Addin("vin1");

            var caller = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("4025550101"), Count = 10 }).Result.Single();
            var byName = addin.Search(Crm.ByName("Price")).Result;
            addin.DoAction(addin.GetActions(caller).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal("Dana Price", caller.ContactName);
            Assert.Equal("501", caller.Id);
            Assert.Equal(new[] { "Dana Price", "Eli Price" }, byName.Select(r => r.ContactName).OrderBy(n => n));
            Assert.Contains(_app.Desktop.Opened, u => u.EndsWith("GlobalCustomerID=501"));
        }

        [Fact]
        public void LogsACallDetailForTheCaller()
        {
            var addin = Addin("vin2");
            var caller = addin.Search(Crm.ByName("Fay")).Result.Single();
            var call = new CallActivityObject
            {
                Direction = CallDirection.Incoming, Start = DateTime.Now, Duration = TimeSpan.FromMinutes(4), Completed = true,
                Caller = new ActivityContact { DialString = "4025550303" }, Called = new ActivityContact { DialString = "4025559999" },
            };

            var e = Record.Exception(() => addin.DoActivityAction(addin.GetActions(caller).Single(a => a.Action == "CreatePhoneActivity"), call).Wait());

            Assert.Null(e);
        }

        [Fact]
        public void AddsAContactToTheDealer()
        {
            var addin = Addin("vin3");
            var last = "Noor" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("contacts");
            record.SetValue(FieldWellKnownName.ContactName, "Ira " + last);
            record.SetValue(FieldWellKnownName.Phone, "402-555-0404");

            var saved = addin.Save(record).Result;
            var found = addin.Search(Crm.ByName(last)).Result.Single();

            Assert.Equal("Ira " + last, saved.ContactName);
            Assert.Equal(saved.Id, found.Id);
        }

        [Fact]
        public void ARefusedClientSecretFailsTheSearch()
        {
            var addin = Addin("vin4", "wrong");

            var e = Crm.Inner(Record.Exception(() => addin.Search(Crm.ByName("Price")).Wait()));

            Assert.Contains("invalid_client", e.Message);
        }
    }
}
