using System;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.DigitaalKantoor;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using Xunit;

namespace CrmBatch02.Tests
{
    [Collection("App")]
    public class DigitaalKantoorTests
    {
        private readonly App _app;

        public DigitaalKantoorTests(App app)
        {
            _app = app;
        }

        private Task<DigitaalKantoorAddin> Load() => Addins.Create<DigitaalKantoorAddin>(_app, c => c.Set("Subdomain", "demo"));

        [Fact]
        public async Task FindsTheCallerAndShowsTheRelation()
        {
            Assert.Contains(TypeEnumerator2.CrmAddins, e => e.Type == typeof(DigitaalKantoorAddin));
            var addin = await Load();

            var known = (await addin.Search(Addins.Number("020 1234567"))).Single();
            var other = (await addin.Search(Addins.Number("0307654321"))).Single();
            var unknown = (await addin.Search(Addins.Number("0109999999"))).Single();
            var show = addin.GetActions(known).Single();
            await addin.DoAction(show);

            Assert.Equal("Jan de Vries", known.Field(FieldWellKnownName.ContactName));
            Assert.Equal("De Vries Advies", known.Field(FieldWellKnownName.CompanyName));
            Assert.Equal("Anna Bakker", other.Field(FieldWellKnownName.ContactName));
            Assert.StartsWith("Show", show.DisplayText);
            Assert.Contains("https://demo.digitaalkantoor.net/relaties/1001", _app.Desktop.Opened);
            Assert.StartsWith("Add", addin.GetActions(unknown).Single().DisplayText);
        }

        [Fact]
        public async Task SearchingByNameIsRefused()
        {
            var addin = await Load();

            var e = await Assert.ThrowsAsync<InvalidOperationException>(() => addin.Search(Addins.Query("Bakker")));

            Assert.Equal("Can only search by telephone number.", e.Message);
        }
    }
}
