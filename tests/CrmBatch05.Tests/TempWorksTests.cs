using System.Collections.Generic;
using System.Linq;
using CrmAddin.TempWorks;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch05.Tests
{
    // TempWorks (090) against its stand-in (stubs/StubServers/Crm/TempWorks.cs): universal search by name and number, screen pop.
    [Collection("App")]
    public class TempWorksTests
    {
        private readonly App _app;

        public TempWorksTests(App app)
        {
            _app = app;
        }

        private TempWorksAddin Loaded(string id, string token)
        {
            var addin = Crm.Create<TempWorksAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Account SID"] = "AC100", ["Auth Token"] = token, ["Subdomain"] = "acme" },
                c => Crm.Control<OptionList>(c, "Live Search Method").Value = "Universal");
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void SearchesByNameAndNumberAndShowsARecord()
        {
            var addin = Loaded("tempworks1", "tw-token-1");

            var byName = addin.Search(new SearchParameters { Query = "smith", Count = 10 }).Result;
            var byNumber = addin.Search(new SearchParameters { Query = "9525550901", Count = 10 }).Result;
            var carla = byName.Single(r => r.Type.Id == "Contact");
            addin.DoAction(addin.GetActions(carla).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal(new[] { "Contact", "Customer" }, byName.Select(r => r.Type.Id).OrderBy(t => t));
            Assert.Equal("Carla", carla.FirstName);
            Assert.Equal("Walker", byNumber.Single().LastName);
            Assert.Contains("https://acme.ontempworks.com/contact/" + carla.Id, _app.Desktop.Opened);
        }

        [Fact]
        public void AWrongTokenIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Loaded("tempworks2", "wrong"));
            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, Assert.IsType<HttpResponseException>(error).StatusCode);
        }
    }
}
