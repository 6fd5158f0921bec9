using System;
using System.Globalization;
using System.Linq;
using CrmAddin.Simplicate;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch06.Tests
{
    // Simplicate (CrmAddin.Simplicate) against its stand-in (stubs/StubServers/Crm/Simplicate.cs, data stubs/data/simplicate.json):
    // organizations, persons and employees by number and name, screen pop, projects/contacts/invoices/sales as related
    // data, call logged as a timeline message, new organization, cached sync.
    [Collection("App")]
    public class SimplicateTests
    {
        private readonly App _app;

        public SimplicateTests(App app)
        {
            _app = app;
        }

        private SimplicateAddin Addin(string id, string secret = "simplicate-secret-1")
        {
            var addin = Crm.Create<SimplicateAddin>(_app, id, ("URL", "https://acme.simplicate.nl"), ("API key", "simplicate-key-1"), ("API secret", secret), ("Include inactive records", false));
            // The add-in sends the user's UI language, which Mono's invariant culture here lacks: load as a Dutch desktop.
            var culture = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentUICulture = new CultureInfo("nl-NL");
            try
            {
                addin.Load(Crm.Storage(_app, id)).Wait();
            }
            finally
            {
                CultureInfo.CurrentUICulture = culture;
            }
            return addin;
        }

        [Fact]
        public void FindsCallerByNumberAndSearchesByName()
        {
            var addin = Addin("simplicate1");

            var caller = addin.Search(Crm.ByNumber("+31 20 555 0100")).Result;
            var jansen = addin.Search(Crm.ByName("jansen")).Result;
            var carla = addin.Search(Crm.ByName("carla")).Result;

            Assert.Equal("Northwind Traders", Assert.Single(caller).CompanyName);
            Assert.Equal("organization", caller[0].Type.Id);
            Assert.Contains("person:p2", Assert.Single(jansen).Id);
            Assert.Equal("(multiple organizations)", jansen[0].CompanyName);
            Assert.Equal("employee", Assert.Single(carla).Type.Id);
        }

        [Fact]
        public void ShowsRelatedDataAndLogsACallAsTimelineMessage()
        {
            var addin = Addin("simplicate2");
            var northwind = addin.Search(Crm.ByName("northwind")).Result.Single(r => r.Type.Id == "organization");

            var related = addin.GetRelatedData(northwind, northwind.Type.RelatedDataRecordTypes.ToArray(), 0, 50).Result;
            addin.DoAction(addin.GetActions(northwind).First(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-3), Duration = TimeSpan.FromMinutes(3), Direction = IXRIRIX.Common.CallDirection.Incoming, Completed = true };
            var message = addin.DoActivityAction(addin.GetActions(northwind).First(a => a.Action == "CreatePhoneActivity"), call).Result;

            Assert.Contains(related, r => r.Id.Contains("project:j1"));
            Assert.Contains(related, r => r.Id.Contains("invoice:i1"));
            Assert.Contains(related, r => r.Id.Contains("person:p2"));
            Assert.DoesNotContain(related, r => r.Id.Contains("project:j2"));
            Assert.StartsWith("message:", message.Id);
            Assert.Contains("https://acme.simplicate.nl/crm/organizations/a1", _app.Desktop.Opened);
        }

        [Fact]
        public void AddsOrganizationAndSyncs()
        {
            var addin = Addin("simplicate3");
            var name = "Grant" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("organization");
            record.SetValue(FieldWellKnownName.CompanyName, name + " BV");
            record.SetValue(FieldWellKnownName.Email, "info@grant.example");

            var saved = addin.Save(record).Result;
            var ids = Crm.Sync(addin).Select(o => o.AddressBookRecord?.Id).Where(i => i != null).ToList();

            Assert.Equal(name + " BV", saved.CompanyName);
            Assert.Equal(saved.Id, Assert.Single(addin.Search(Crm.ByName(name)).Result).Id);
            Assert.Contains(saved.Id, ids);
            foreach (var expected in new[] { "organization:a1", "person:p1", "employee:e1" })
                Assert.Contains(ids, i => i.Contains($"\"Id\":\"{expected}\""));
            // Not the inactive organization, nor the person who is an employee.
            Assert.DoesNotContain(ids, i => i.Contains("\"Id\":\"organization:a3\"") || i.Contains("\"Id\":\"person:p3\""));
        }

        [Fact]
        public void AWrongSecretIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Addin("simplicate4", "wrong"));

            Assert.Equal("Invalid authentication key or secret.", error.Message);
        }
    }
}
