using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CrmAddin.Carerix;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch05.Tests
{
    // Carerix (CrmAddin.Carerix) against its stand-in (stubs/StubServers/Crm/Carerix.cs, data stubs/data/carerix.xml): contacts,
    // companies and candidates by number and name, screen pop, to-dos/vacancies/jobs as related data, call logged as a
    // to-do, new contact tied to its company, cached sync, and the settings page's option lists.
    [Collection("App")]
    public class CarerixTests
    {
        private readonly App _app;

        public CarerixTests(App app)
        {
            _app = app;
        }

        private CarerixAddin Addin(string id)
        {
            var addin = Crm.Create<CarerixAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["System name"] = "acme", ["Application access token"] = "cx-token-1" });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsCallerByNumberAndSearchesByName()
        {
            var addin = Addin("carerix1");

            var caller = addin.Search(Crm.ByNumber("+31 20 555 1001", 3120)).Result;
            var candidate = addin.Search(Crm.ByNumber("+31 6 5552 3003", 3120)).Result;
            var smit = addin.Search(Crm.ByName("smit")).Result;

            Assert.Equal("1", Assert.Single(caller).Id);
            Assert.Equal("Northwind Traders", caller[0].CompanyName);
            Assert.Equal("CREmployee", Assert.Single(candidate).Type.Id);
            // Not the deleted Otto Smit.
            Assert.Equal("Bram", Assert.Single(smit).FirstName);
        }

        [Fact]
        public void ShowsRelatedDataAndLogsACallAsToDo()
        {
            var addin = Addin("carerix2");
            var northwind = addin.Search(Crm.ByName("northwind")).Result.Single(r => r.Type.Id == "CRCompany");

            var before = addin.GetRelatedData(northwind, northwind.Type.RelatedDataRecordTypes.ToArray(), 0, 50).Result;
            addin.DoAction(addin.GetActions(northwind).First(a => a.Action == "ShowRecordInEditMode")).Wait();
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-2), Duration = TimeSpan.FromMinutes(2), Direction = IXRIRIX.Common.CallDirection.Incoming, Completed = true };
            var todo = addin.DoActivityAction(addin.GetActions(northwind).First(a => a.Action == "CreatePhoneActivity"), call).Result;
            var after = addin.GetRelatedData(northwind, northwind.Type.RelatedDataRecordTypes.ToArray(), 0, 50).Result;

            Assert.Equal(new[] { "CRJob/50", "CRToDo.meeting/31", "CRVacancy/40" }, before.Select(r => r.Id).OrderBy(i => i, StringComparer.Ordinal));
            Assert.Contains(after, r => r.Id.EndsWith("/" + todo.Id));
            Assert.Equal(before.Length + 1, after.Length);
            Assert.Contains("https://acme.carerix.net/#CRCompany/10", _app.Desktop.Opened);
        }

        [Fact]
        public void AddsContactToItsCompanyAndSyncs()
        {
            var addin = Addin("carerix3");
            var name = "Grant" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("CRUser");
            record.SetValue(FieldWellKnownName.FirstName, "Gina");
            record.SetValue(FieldWellKnownName.LastName, name);
            record.SetValue(FieldWellKnownName.Building, "5");
            record.SetValue(FieldWellKnownName.CompanyName, "Contoso Holland");

            var saved = addin.Save(record).Result;
            var found = addin.Search(Crm.ByName(name)).Result;
            var ids = Crm.Sync(addin).Select(o => o.AddressBookRecord?.Id).ToList();

            Assert.Equal(saved.Id, Assert.Single(found).Id);
            Assert.Equal("Contoso Holland", found[0].CompanyName);
            Assert.Subset(ids.ToHashSet(), new[] { saved.Id, "1", "2", "10", "11", "20" }.ToHashSet());
        }

        // A new candidate keeps the e-mail address, job title and whole house number it was saved with.
        [Fact]
        public void AddsACandidateWithItsEmailAndJobTitle()
        {
            var addin = Addin("carerix5");
            var name = "Grant" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("CREmployee");
            record.SetValue(FieldWellKnownName.FirstName, "Tess");
            record.SetValue(FieldWellKnownName.LastName, name);
            record.SetValue(FieldWellKnownName.Email, "tess@mail.example");
            record.SetValue(FieldWellKnownName.JobTitle, "Planner");
            record.SetValue(FieldWellKnownName.Building, "12 A B");

            var saved = addin.Save(record).Result;
            var found = Assert.Single(addin.Search(Crm.ByName(name)).Result);

            Assert.Equal(saved.Id, found.Id);
            Assert.Equal("tess@mail.example", found.Email);
            Assert.Equal("Planner", found.JobTitle);
            Assert.Equal("12 A B", found.GetValue<string>(FieldWellKnownName.Building));
        }

        // A sync the server refuses, here for a revoked token, ends with that error rather than as an empty success.
        [Fact]
        public void ARefusedSyncEndsWithTheError()
        {
            var addin = Crm.Create<CarerixAddin>(_app, "carerix6");
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["System name"] = "acme", ["Application access token"] = "revoked" });
            addin.Load(Crm.Storage(_app, "carerix6")).Wait();

            var error = Crm.Error(() => Crm.Sync(addin));

            Assert.Contains("401", error.Message);
        }

        [Fact]
        public void SettingsPageListsNoteTypesAndTellsAWrongToken()
        {
            var addin = Crm.Create<CarerixAddin>(_app, "carerix4");
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["System name"] = "acme", ["Application access token"] = "cx-token-1" });
            var good = addin.CreateConfiguration();
            good.LoadConfig(Crm.Storage(_app, "carerix4")).Wait();
            var types = (OptionList)good.Controls.First(c => c.Label == "Note type for activities");
            for (var i = 0; i < 100 && !(types.Enabled && types.Items.Count > 0); i++)
                Thread.Sleep(100);

            var bad = addin.CreateConfiguration();
            bad.LoadConfig(null).Wait();
            bad.Controls.First(c => c.Label == "System name").Value = "acme";
            bad.Controls.First(c => c.Label == "Application access token").Value = "wrong";
            ((Button)bad.Controls.First(c => c.Label == "Populate options")).OnClick();
            var tip = bad.Controls.OfType<Tip>().First();
            for (var i = 0; i < 100 && string.IsNullOrEmpty(tip.Value); i++)
                Thread.Sleep(100);

            Assert.Equal(new[] { "Telefoon", "E-mail" }, types.Items.Select(item => item.Label));
            Assert.StartsWith("An error occurred while populating the options. ", tip.Value);
            Assert.Contains("401", tip.Value);
        }
    }
}
