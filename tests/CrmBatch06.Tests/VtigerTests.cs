using System;
using System.Linq;
using CrmAddin.Vtiger;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch06.Tests
{
    // Vtiger (CrmAddin.Vtiger) against its stand-in (stubs/StubServers/Crm/Vtiger.cs, data stubs/data/vtiger.json): the settings page
    // takes the CRM's address, the user and the access key; Load logs in and describes Contacts, Accounts and Leads.
    [Collection("App")]
    public class VtigerTests
    {
        private readonly App _app;

        public VtigerTests(App app)
        {
            _app = app;
        }

        private VtigerAddin Loaded(string id, string key = "vt-key-7Hq2")
        {
            var addin = Crm.Create<VtigerAddin>(_app, id, ("URL", "acme.od2.vtiger.com"), ("User name", "admin"), ("Access key", key));
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsCallersByNumberAndSearchesByName()
        {
            var addin = Loaded("vtiger1");

            var greta = addin.Search(Crm.ByNumber("07700 900311")).Result;
            var owen = addin.Search(Crm.ByNumber("+44 161 496 0322")).Result;
            var severn = addin.Search(Crm.ByName("severn")).Result;

            Assert.Equal("12x101", Assert.Single(greta).Id);
            Assert.Equal("Nordkap Freight", greta[0].CompanyName);
            Assert.Equal("Severn Mills", Assert.Single(owen).CompanyName);
            Assert.Equal(new[] { "12x103", "11x202" }, severn.Select(r => r.Id).ToArray());
        }

        [Fact]
        public void ShowsContactWithTicketsAndLogsACall()
        {
            var addin = Loaded("vtiger2");
            var greta = addin.Search(new SearchParameters { EmailAddress = "greta@nordkap.example", Count = 5 }).Result.Single();

            addin.DoAction(addin.GetActions(greta).First(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-4), Duration = TimeSpan.FromSeconds(200), Direction = IXRIRIX.Common.CallDirection.Incoming, Completed = true };
            var logged = addin.DoActivityAction(addin.GetActions(greta).First(a => a.Action == "CreatePhoneActivity"), call).Result;
            var related = addin.GetRelatedData(greta, greta.Type.RelatedDataRecordTypes.ToArray(), 0, 50).Result.Cast<RelatedDataRecord>().ToList();

            Assert.Contains(_app.Desktop.Opened, u => u == "https://acme.od2.vtiger.com/index.php?module=Contacts&view=Detail&record=101");
            Assert.Contains(related, r => r.Id == "HelpDesk/17x501" && r.Title == "Tracker offline on truck 7");
            Assert.Contains(related, r => r.Id == "Activity History/" + logged.Id);
        }

        [Fact]
        public void AddsContactAtItsCompanyAndSyncs()
        {
            var addin = Loaded("vtiger3");
            var last = "Quist" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("Contacts");
            record.SetValue(FieldWellKnownName.LastName, last);
            record.SetValue(FieldWellKnownName.CompanyName, "Severn Mills");

            var saved = addin.Save(record).Result;
            var ids = Crm.Sync(addin).Select(o => o.AddressBookRecord.Id).ToList();

            Assert.Equal("Severn Mills", Assert.Single(addin.Search(Crm.ByName(last)).Result).CompanyName);
            Assert.Subset(ids.ToHashSet(), new[] { saved.Id, "12x101", "11x201", "10x301" }.ToHashSet());
        }

        [Fact]
        public void AContactWithoutALastNameIsNotSentAndAWrongKeyIsRefused()
        {
            var addin = Loaded("vtiger4");
            var record = addin.CreateEmptyRecord("Contacts");
            record.SetValue(FieldWellKnownName.FirstName, "Nobody");

            Assert.Equal("Last Name is required", Assert.IsType<ArgumentException>(Crm.Error(() => addin.Save(record).Wait())).Message);
            Assert.Equal("Operation failed: Invalid username or password (INVALID_USER_CREDENTIALS)", Crm.Error(() => Loaded("vtiger5", "wrong")).Message);
        }
    }
}
