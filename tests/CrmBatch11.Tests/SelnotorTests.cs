using System.Collections.Generic;
using System.Linq;
using CrmAddin.Selnotor;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmBatch11.Tests
{
    // selnoTor (CrmAddin.Selnotor) against its stand-in (stubs/StubServers/Crm/Selnotor.cs) at http://127.0.0.1/selnotor: caller lookup,
    // name search, screen pop, a refused login.
    [Collection("App")]
    public class SelnotorTests
    {
        private readonly App _app;

        public SelnotorTests(App app)
        {
            _app = app;
        }

        private SelnotorAddin Configured(string id, string password)
        {
            var addin = Crm.Create<SelnotorAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["URL"] = "http://127.0.0.1/selnotor", ["Username"] = "agent", ["Password"] = password, ["Extension"] = "21" });
            return addin;
        }

        [Fact]
        public void FindsTheCallerSearchesByNameAndShowsARecord()
        {
            var addin = Configured("selnotor1", "secret");
            addin.Load(Crm.Storage(_app, "selnotor1")).Wait();
            var london = AreaProvider.Default.FindAreaById(4420);

            var caller = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+49 421 123456", london), Count = 10 }).Result;
            var stahl = addin.Search(new SearchParameters { Names = new[] { "stahl" }, Count = 10 }).Result;
            addin.DoAction(addin.GetActions(caller.Single()).Single()).Wait();
            addin.Unload().Wait();

            Assert.Equal("A100", caller.Single().Id);
            Assert.Equal("Bäckerei Korn", caller[0].CompanyName);
            Assert.Equal(new[] { "A101" }, stahl.Select(r => r.Id));
            Assert.Contains("http://127.0.0.1/selnotor/start/open/addressesandcontacts/index/_/view/A100", _app.Desktop.Opened);
        }

        [Fact]
        public void AWrongPasswordIsRefusedAtLoad()
        {
            var addin = Configured("selnotor2", "wrong");
            var error = Crm.Error(() => addin.Load(Crm.Storage(_app, "selnotor2")).Wait());
            Assert.IsType<UserFriendlyException>(error);
            Assert.Equal("Authentication failed. Check your URL, username, and password.", error.Message);
        }
    }
}
