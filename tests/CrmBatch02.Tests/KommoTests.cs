using System.Linq;
using Autofac;
using System.Threading.Tasks;
using CrmAddin.Kommo;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using Xunit;

namespace CrmBatch02.Tests
{
    // Kommo (CrmAddin.Kommo) against its stand-in (stubs/StubServers/Crm/Kommo.cs): sign-in with an authorization code on the settings
    // page, then caller lookup, name search over contacts and companies, show, cached sync.
    [Collection("App")]
    public class KommoTests
    {
        private readonly App _app;

        public KommoTests(App app)
        {
            _app = app;
        }

        private static string Authorize(BaseControl[] c, string code, string integration = "1")
        {
            c.Set("URL", "https://acme.kommo.com/");
            c.Set("Integration ID", "kommo-integration-" + integration);
            c.Set("Secret key", "kommo-secret-" + integration);
            c.Set("Authorization code", code);
            var state = c.OfType<Tip>().Single();
            c.OfType<Button>().Single(b => b.Label == "Authorize...").OnClick();
            App.Until(() => state.Value != "Not authorized");
            return state.Value;
        }

        private Task<KommoAddin> Load() => Addins.Create<KommoAddin>(_app, c => Assert.Equal("Authorized", Authorize(c, "kommo-code-1")));

        [Fact]
        public async Task FindsTheCallerAndNamesAndShowsARecord()
        {
            Assert.Contains(TypeEnumerator2.CrmAddins, e => e.Type == typeof(KommoAddin));
            var addin = await Load();

            var lucia = (await addin.Search(Addins.Number("020 7946 3001"))).Single();
            var ferr = await addin.Search(Addins.Query("Ferr"));
            await addin.DoAction(addin.GetActions(lucia).Single());

            Assert.Equal("Lucia Ferreira", lucia.Field(FieldWellKnownName.ContactName));
            Assert.Equal("Ferreira Imports", lucia.Field(FieldWellKnownName.CompanyName));
            Assert.Equal(new[] { "companies:4001", "companies:4002", "contacts:3001", "contacts:3003" }, ferr.Select(r => r.Id));
            Assert.Empty(await addin.Search(Addins.Number("020 7946 9999")));
            Assert.Contains("https://acme.kommo.com/contacts/detail/3001", _app.Desktop.Opened);
        }

        [Fact]
        public async Task SyncsContactsWithTheirCompanyNames()
        {
            var addin = await Load();

            var records = Addins.Sync(addin).Select(o => o.AddressBookRecord).ToList();

            Assert.Equal(5, records.Count);
            Assert.Equal("Ferris Wheels Ltd", records.Single(r => r.Id == "contacts:3003").Field(FieldWellKnownName.CompanyName));
            Assert.Null(records.Single(r => r.Id == "contacts:3002").Field(FieldWellKnownName.CompanyName));
            Assert.Contains(records, r => r.Id == "companies:4001" && r.Field(FieldWellKnownName.CompanyName) == "Ferreira Imports");
        }

        [Fact]
        public async Task SyncsAnAccountWithNoRecordsYet()
        {
            var addin = await Addins.Create<KommoAddin>(_app, c => Assert.Equal("Authorized", Authorize(c, "kommo-code-3", "2")));

            Assert.Empty(Addins.Sync(addin));
        }

        [Fact]
        public void ARevokedAuthorizationCodeIsShownOnTheSettingsPage()
        {
            var addin = (KommoAddin)_app.Scope.Resolve<ICrmAddinFactory>().CreateCrmAddin(typeof(KommoAddin), "kommo-bad");
            var config = addin.CreateConfiguration();
            config.LoadConfig(null).Wait();

            var state = Authorize(config.Controls, "kommo-old-code");

            Assert.StartsWith("Error: ", state);
        }
    }
}
