using System.Linq;
using CrmAddin.SmeProfessional;
using Domain.Tests;
using Xunit;

namespace CrmBatch03.Tests
{
    // SME Professional against its stand-in (stubs/StubServers/Crm/SmeProfessional.cs, data stubs/data/smeprofessional.json).
    [Collection("App")]
    public class SmeProfessionalTests
    {
        private readonly App _app;

        public SmeProfessionalTests(App app)
        {
            _app = app;
        }

        [Fact]
        public void CachedSyncBringsEveryListAndShowsTheRecord()
        {
            var addin = Crm.Create<SmeProfessionalAddin>(_app, "sme1", ("Api Key", "sme-key-1"));

            var records = Crm.Sync(addin);
            var liam = records.Single(r => r.FirstName == "Liam");
            addin.DoAction(addin.GetActions(liam).Single()).Wait();

            Assert.Equal(new[] { "Contractor/61", "Owner/51", "Tenant/41", "Tenant/42" }, records.Select(r => r.Type.Id + "/" + r.Id.Split('/').Last()).OrderBy(o => o));
            Assert.Contains("07700 900441", liam.TelephoneNumbers);
            Assert.Contains("https://home.smelogin.co.uk/app.php/tenant/edit?id=41", _app.Desktop.Opened);
        }

        [Fact]
        public void AWrongKeyFailsTheSync()
        {
            var addin = Crm.Create<SmeProfessionalAddin>(_app, "sme2", ("Api Key", "wrong"));

            var e = Crm.Inner(Assert.ThrowsAny<System.Exception>(() => Crm.Sync(addin)));
            Assert.StartsWith("Unauthorized", e.Message);
        }
    }
}
