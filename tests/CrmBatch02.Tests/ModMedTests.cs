using System.Linq;
using System.Threading.Tasks;
using CrmAddin.ModMed;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Domain.Models;
using Xunit;

namespace CrmBatch02.Tests
{
    // ModMed EMA (CrmAddin.ModMed) against its stand-in (stubs/StubServers/Crm/ModMed.cs), staging system: password sign-in with the API
    // key, caller lookup and name search over FHIR patients, show, the last year's appointments as related data, cached sync.
    [Collection("App")]
    public class ModMedTests
    {
        private readonly App _app;

        public ModMedTests(App app)
        {
            _app = app;
        }

        private Task<ModMedAddin> Load(string password) => Addins.Create<ModMedAddin>(_app, c =>
        {
            c.Set("Username", "frontdesk");
            c.Set("Password", password);
            c.Set("API key", "modmed-key-1");
            c.Set("Firm URL prefix", "acme");
            c.Set("Pop URL", "https://stage.ema.ema.md/firm/acme/ema/patient/{0}");
            c.Set("Appointment Pop URL", "https://stage.ema.ema.md/firm/acme/ema/appointment/{0}");
            c.OfType<OptionList>().Single(o => o.Label == "Environment").Value = "Staging";
        });

        private SearchParameters Search(string q) => new SearchParametersModel(q).ToSearchParameters(_app.Session.DeviceHub.Area);

        [Fact]
        public async Task FindsTheCallerAndNamesShowsAndListsAppointments()
        {
            var addin = await Load("s3cret");

            var grace = (await addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+1 555 201 7001", null), Count = 10 })).Single();
            var oka = await addin.Search(Search("Oka"));
            await addin.DoAction(addin.GetActions(grace).Single());
            var appointments = (await addin.GetRelatedData(grace, grace.Type.RelatedDataRecordTypes.ToArray(), 0, 10)).Cast<RelatedDataRecord>().ToArray();
            await addin.DoAction(addin.GetActions(appointments[0]).Single());

            Assert.Equal("Patient/p-7001", grace.Id);
            Assert.Equal("Grace Ada Okafor", grace.ContactName);
            Assert.Equal(new[] { "Patient/p-7001", "Patient/p-7002" }, oka.Select(r => r.Id).OrderBy(i => i));
            Assert.Contains("https://stage.ema.ema.md/firm/acme/ema/patient/p-7001", _app.Desktop.Opened);
            Assert.Equal(new[] { "Appointment/a-1", "Appointment/a-2" }, appointments.Select(a => a.Id));
            Assert.Contains("https://stage.ema.ema.md/firm/acme/ema/appointment/a-1", _app.Desktop.Opened);
        }

        [Fact]
        public async Task SyncsEveryPatient()
        {
            var addin = await Load("s3cret");

            var records = Addins.Sync(addin).Where(o => o.AddressBookRecord != null).Select(o => o.AddressBookRecord).ToList();

            Assert.Equal(new[] { "Ken Okamoto", "Luis Reyes", "Grace Ada Okafor" }.OrderBy(n => n), records.Select(r => r.ContactName).OrderBy(n => n));
            Assert.Equal("33431", records.Single(r => r.Id == "Patient/p-7001").PostalCode);
            Assert.Equal("400 Pine St", records.Single(r => r.Id == "Patient/p-7001").Street);
        }

        [Fact]
        public async Task AWrongPasswordIsRefusedAtLoad()
        {
            var e = await Assert.ThrowsAsync<HttpResponseException>(() => Load("wrong"));

            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, e.StatusCode);
        }
    }
}
