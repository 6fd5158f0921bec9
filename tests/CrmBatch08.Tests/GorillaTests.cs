using System.Linq;
using CrmAddin.Gorilla;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch08.Tests
{
    // Gorilla (CrmAddin.Gorilla) against its stand-in (stubs/StubServers/Crm/Gorilla.cs): cached sync of leads, companies and each
    // company's contacts; a wrong API token refused at load. It has no settings page, so its settings are written as saved.
    [Collection("App")]
    public class GorillaTests
    {
        private readonly App _app;

        public GorillaTests(App app)
        {
            _app = app;
        }

        private GorillaAddin Created(string id, string token)
        {
            var addin = Crm.Create<GorillaAddin>(_app, id);
            Crm.Storage(_app, id).SetString("config.json", new JObject { ["Version"] = 1, ["Subdomain"] = "demo", ["ApiToken"] = token }.ToString()).Wait();
            return addin;
        }

        [Fact]
        public void SyncsLeadsCompaniesAndTheirContacts()
        {
            var addin = Created("gorillaa", "gorilla-token-7");
            addin.Load(Crm.Storage(_app, "gorillaa")).Wait();

            var ops = Crm.Sync(addin);

            Assert.All(ops, o => Assert.Equal(IXRIRIX.Common.CursorOperationType.Added, o.OperationType));
            var records = ops.Select(o => o.AddressBookRecord).ToList();
            Assert.Equal(new[] { "Bluebell Builders", "Fernhill Bakery", "Northwind Traders", "Orchard Vets" },
                records.Where(r => r.Type.Id != "CompanyContact").Select(r => r.CompanyName).OrderBy(n => n));
            Assert.Equal("Leeds", records.Single(r => r.CompanyName == "Fernhill Bakery").City);
            var maya = records.Single(r => r.LastName == "Patel");
            Assert.Equal("CompanyContact/41/301", maya.Id);
            Assert.Equal("Maya", maya.FirstName);
            Assert.Equal("CompanyContact/43/302", records.Single(r => r.LastName == "Lowe").Id);
            Assert.Equal(3, records.Count(r => r.Type.Id == "CompanyContact"));
        }

        [Fact]
        public void AWrongTokenIsRefusedAtLoad()
        {
            var addin = Created("gorillab", "not-the-token");

            var e = Crm.Error(() => addin.Load(Crm.Storage(_app, "gorillab")).Wait());

            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, Assert.IsType<HttpResponseException>(e).StatusCode);
        }
    }
}
