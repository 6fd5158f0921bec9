using System.Linq;
using System.Threading.Tasks;
using CrmAddin.QuabeRex;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Domain.Models;
using Xunit;

namespace CrmBatch02.Tests
{
    // Quotevine Accelerate (CrmAddin.QuabeRex) against its stand-in (stubs/StubServers/Crm/QuabeRex.cs): caller lookup and name search
    // over relationships with their contacts, show, and the relationship's drivers, notes, opportunities and quotes.
    [Collection("App")]
    public class QuabeRexTests
    {
        private readonly App _app;

        public QuabeRexTests(App app)
        {
            _app = app;
        }

        private Task<QuabeRexAddin> Load(string key) => Addins.Create<QuabeRexAddin>(_app, c =>
        {
            c.Set("API key", key);
            c.Set("Subdomain", "acme");
        });

        [Fact]
        public async Task FindsTheCallerAndNamesShowsAndListsRelatedData()
        {
            var addin = await Load("qv-key-1");

            var caller = await addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("07700 900501", _app.Session.DeviceHub.Area), Count = 10 });
            var fen = await addin.Search(new SearchParametersModel("Fen").ToSearchParameters(_app.Session.DeviceHub.Area));
            var fenwick = caller.Single(r => r.Id.StartsWith("relationship/"));
            await addin.DoAction(addin.GetActions(fenwick).First(a => a.Action == "ShowRecord"));
            var related = (await addin.GetRelatedData(fenwick, fenwick.Type.RelatedDataRecordTypes.ToArray(), 0, 20)).Cast<RelatedDataRecord>().ToArray();

            Assert.Equal("relationship/h501/501", fenwick.Id);
            Assert.Equal("Fenwick Haulage Ltd", fenwick.ContactName);
            Assert.Equal(new[] { "Janet Fenwick", "Rob Price" }, caller.Where(r => r != fenwick).Select(r => r.FirstName + " " + r.LastName).OrderBy(n => n));
            Assert.Equal(new[] { "Fenn Motors", "Fenwick Haulage Ltd" }, fen.Where(r => r.Id.StartsWith("relationship/")).Select(r => r.ContactName).OrderBy(n => n));
            Assert.Contains(_app.Desktop.Opened, u => u.StartsWith("https://acme.quotevineapp.com/qvine/f?p=246:90000") && u.EndsWith(",h501"));
            Assert.Equal(new[] { "Drivers/d1", "Notes/n1", "Opportunities/o1", "Quotes/q1", "Quotes/q2" }, related.Select(r => r.Id).OrderBy(i => i));
        }

        // A saved private individual is created as a relationship and found by its name; the saved record that comes back is that
        // relationship, so it can be shown.
        [Fact]
        public async Task SavesAPrivateIndividualAndFindsIt_AndShowsTheSavedRecord()
        {
            var addin = await Load("qv-key-1");
            var last = "Oakes" + System.Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("Private Individual");
            record.FirstName = "Tilly";
            record.LastName = last;

            var saved = await addin.Save(record);
            await addin.DoAction(addin.GetActions(saved).Single(a => a.Action == "ShowRecord"));

            var found = (await addin.Search(new SearchParametersModel(last).ToSearchParameters(_app.Session.DeviceHub.Area))).Single(r => r.Id.StartsWith("relationship/"));
            Assert.Equal(("Tilly " + last, found.Id), (found.ContactName, saved.Id));
            Assert.Contains(_app.Desktop.Opened, u => u.EndsWith("," + found.Id.Split('/')[1]));
        }

        [Fact]
        public async Task AWrongApiKeyIsRefusedAtLoad()
        {
            var e = await Assert.ThrowsAsync<HttpResponseException>(() => Load("qv-key-old"));

            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, e.StatusCode);
        }
    }
}
