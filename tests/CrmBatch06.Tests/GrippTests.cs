using System;
using System.Linq;
using CrmAddin.Gripp;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch06.Tests
{
    // Gripp (CrmAddin.Gripp) against its stand-in (stubs/StubServers/Crm/Gripp.cs, data stubs/data/gripp.json): search of companies,
    // contacts and employees, screen pop, timeline as related data, call logged as a timeline entry, new company, sync.
    [Collection("App")]
    public class GrippTests
    {
        private readonly App _app;

        public GrippTests(App app)
        {
            _app = app;
        }

        private GrippAddin Addin(string id, string key = "gripp-token-1")
        {
            var addin = Crm.Create<GrippAddin>(_app, id, ("Domain", "acme"), ("API key", key), ("Include inactive records", false));
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsCallerByNumberAndSearchesByName()
        {
            var addin = Addin("gripp1");

            var caller = addin.Search(Crm.ByNumber("+31 20 555 0101")).Result;
            var holm = addin.Search(Crm.ByName("holm")).Result;

            Assert.Equal("contact:7:12", Assert.Single(caller).Id);
            Assert.Equal("Northwind Traders", caller[0].CompanyName);
            Assert.Equal(new[] { "company:13", "contact:8:13" }, holm.Select(r => r.Id).OrderBy(i => i));
        }

        [Fact]
        public void ShowsTimelineAndLogsACallAsTimelineEntry()
        {
            var addin = Addin("gripp2");
            var anna = addin.Search(Crm.ByName("anna")).Result.Single();
            var timeline = anna.Type.RelatedDataRecordTypes.Where(t => t.Id == "timelineentry").ToArray();

            var before = addin.GetRelatedData(anna, timeline, 0, 50).Result;
            addin.DoAction(addin.GetActions(anna).First(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-2), Duration = TimeSpan.FromMinutes(2), Direction = IXRIRIX.Common.CallDirection.Incoming, Completed = true };
            var entry = addin.DoActivityAction(addin.GetActions(anna).First(a => a.Action == "CreatePhoneActivity"), call).Result;
            var after = addin.GetRelatedData(anna, timeline, 0, 50).Result;

            Assert.Contains(before, r => r.Id == "timelineentry:40");
            Assert.Contains(after, r => r.Id == entry.Id);
            Assert.Equal(before.Length + 1, after.Length);
            Assert.Contains("https://acme.gripp.com/d/contact/view/7", _app.Desktop.Opened);
        }

        [Fact]
        public void AddsCompanyAndSyncs()
        {
            var addin = Addin("gripp3");
            var name = "Grant" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("company");
            record.SetValue(FieldWellKnownName.CompanyName, name + " Ltd");
            record.SetValue(FieldWellKnownName.Email, "info@grant.example");

            var saved = addin.Save(record).Result;
            var ids = Crm.Sync(addin).Select(o => o.AddressBookRecord?.Id).ToList();

            Assert.Matches(@"^company:\d+$", saved.Id);
            Assert.Equal(saved.Id, Assert.Single(addin.Search(Crm.ByName(name)).Result).Id);
            Assert.Subset(ids.ToHashSet(), new[] { saved.Id, "company:12", "contact:7:12", "employee:3" }.ToHashSet());
            Assert.DoesNotContain("company:14", ids);
        }

        [Fact]
        public void AWrongApiKeyIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Addin("gripp4", "wrong"));

            Assert.Equal("API token is invalid", error.Message);
        }
    }
}
