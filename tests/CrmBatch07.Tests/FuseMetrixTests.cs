using System.Linq;
using CrmAddin.FuseMetrix;
using Domain.Tests;
using IXRIRIX.Common.Exceptions;
using Xunit;

namespace CrmBatch07.Tests
{
    // FuseMetrix (CrmAddin.FuseMetrix) against its stand-in (stubs/StubServers/Crm/FuseMetrix.cs, data stubs/data/fusemetrix.json).
    [Collection("App")]
    public class FuseMetrixTests
    {
        private readonly App _app;

        public FuseMetrixTests(App app)
        {
            _app = app;
        }

        private FuseMetrixAddin Addin(string id, string password = "fm-secret")
        {
            var addin = Crm.Create<FuseMetrixAddin>(_app, id, ("Subdomain", "acme"), ("Username", "agent"), ("Password", password));
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsCallersAndContactsByNameAndShowsTheRecord()
        {
            var addin = Addin("fusemetrix1");

            var george = addin.Search(Crm.ByNumber("+441179460102")).Result.Single();
            var none = addin.Search(Crm.ByNumber("+441179460199")).Result;
            var marshes = addin.Search(Crm.ByName("Marsh")).Result;
            addin.DoAction(addin.GetActions(george).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal(new[] { "George", "Hale", "Hale Golf Club" }, new[] { george.FirstName, george.LastName, george.CompanyName });
            Assert.Empty(none);
            Assert.Equal(new[] { "Fiona", "Gina" }, marshes.Select(r => r.FirstName).OrderBy(n => n));
            Assert.Contains("https://acme.fusemetrix.com/contacts/view/102", _app.Desktop.Opened);
        }

        [Fact]
        public void ARefusedLoginFailsTheSearch()
        {
            var addin = Addin("fusemetrix2", "wrong");
            var error = Crm.Error(() => addin.Search(Crm.ByName("Marsh")).Wait());
            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, Assert.IsType<HttpResponseException>(error).StatusCode);
        }
    }
}
