using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Odoo;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch05.Tests
{
    // Odoo (CrmAddin.Odoo) against its stand-in (stubs/StubServers/Crm/Odoo.cs, data stubs/data/odoo.json): JSON-RPC login, search of
    // partners/leads/employees/applicants, screen pop, activities, call logged as a message, new partner, cached sync.
    [Collection("App")]
    public class OdooTests
    {
        private readonly App _app;

        public OdooTests(App app)
        {
            _app = app;
        }

        private OdooAddin Loaded(string id, string password = "odoo-key-1")
        {
            var addin = Crm.Create<OdooAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string>
            {
                ["URL"] = "https://acme.odoo.com", ["Database"] = "acme", ["Username"] = "admin@acme.example", ["Password or API Key"] = password
            });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsCallerByNumberAndSearchesByName()
        {
            var addin = Loaded("odoo1");

            var caller = addin.Search(Crm.ByNumber("+1 212 555 0101", 1212)).Result;
            var lars = addin.Search(Crm.ByName("holm")).Result;
            var maria = addin.Search(Crm.ByName("lopez")).Result;

            Assert.Equal("PartnerEntity:8", Assert.Single(caller).Id);
            Assert.Equal("Northwind Traders", caller[0].CompanyName);
            Assert.Equal("Lars Holm", Assert.Single(lars).ContactName);
            Assert.Equal("crm.lead", Assert.Single(maria).Type.Id);
        }

        [Fact]
        public void ShowsPartnerWithActivitiesAndLogsACall()
        {
            var addin = Loaded("odoo2");
            var anna = addin.Search(Crm.ByName("anna")).Result.Single(r => r.Type.Id == "res.partner");

            var activities = addin.GetRelatedData(anna, anna.Type.RelatedDataRecordTypes.Where(t => t.Id == "mail.activity").ToArray(), 0, 10).Result;
            addin.DoAction(addin.GetActions(anna).Single(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-2), Duration = TimeSpan.FromMinutes(2), Direction = IXRIRIX.Common.CallDirection.Incoming };
            var message = addin.DoActivityAction(addin.GetActions(anna).Single(a => a.Action == "CreatePhoneActivity"), call).Result;

            Assert.Equal("Send quote", ((RelatedDataRecord)Assert.Single(activities)).Title);
            Assert.Contains("https://acme.odoo.com/web#id=8&model=res.partner", _app.Desktop.Opened);
            Assert.Matches(@"^Related\w+:\d+$", message.Id);
        }

        [Fact]
        public void AddsPartnerAndSyncsEveryActiveRecord()
        {
            var addin = Loaded("odoo3");
            var last = "Grant" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("res.partner");
            record.SetValue(FieldWellKnownName.ContactName, "Paula " + last);
            record.SetValue(FieldWellKnownName.Email, "paula@grant.example");

            var saved = addin.Save(record).Result;
            var ids = Crm.Sync(addin).Select(o => o.AddressBookRecord.Id).ToList();

            Assert.Equal(saved.Id, Assert.Single(addin.Search(Crm.ByName("paula", last)).Result).Id);
            Assert.Contains(saved.Id, ids);
            Assert.Subset(ids.ToHashSet(), new[] { "PartnerEntity:7", "PartnerEntity:8", "LeadEntity:21", "EmployeeEntity:31", "ApplicantEntity:41" }.ToHashSet());
            Assert.DoesNotContain("PartnerEntity:10", ids);
        }

        [Fact]
        public void AWrongPasswordIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Loaded("odoo4", "wrong"));

            Assert.Equal("Check your credentials and retry.", error.Message);
        }
    }
}
