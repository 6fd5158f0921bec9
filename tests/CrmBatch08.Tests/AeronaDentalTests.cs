using System.Collections.Generic;
using System.Linq;
using CrmAddin.AeronaDental;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmBatch08.Tests
{
    // Aerona Dental (CrmAddin.AeronaDental) against its stand-in (stubs/StubServers/Crm/AeronaDental.cs): caller lookup, name search,
    // a refused login.
    [Collection("App")]
    public class AeronaDentalTests
    {
        private readonly App _app;

        public AeronaDentalTests(App app)
        {
            _app = app;
        }

        private AeronaDentalAddin Loaded(string id, string pin)
        {
            var addin = Crm.Create<AeronaDentalAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["API URL"] = "http://127.0.0.1/aerona", ["Username"] = "reception", ["Password"] = "smile-1", ["PIN"] = pin });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsTheCallerAndSearchesByName()
        {
            var addin = Loaded("aerona1", "4321");
            var london = AreaProvider.Default.FindAreaById(4420);

            var caller = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+44 7700 900502", london), Count = 10 }).Result;
            var grants = addin.Search(new SearchParameters { Names = new[] { "Grant" }, Count = 10 }).Result;

            Assert.Equal("502", Assert.Single(caller).Id);
            Assert.Equal("Oscar Grantham", caller[0].FirstName + " " + caller[0].LastName);
            Assert.Equal(new[] { "501", "502" }, grants.Select(r => r.Id));
            Assert.Equal("olive@example.com", grants[0].Email);
        }

        [Fact]
        public void AWrongPinIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Loaded("aerona2", "0000"));
            Assert.Equal("Invalid login details", error.Message);
        }
    }
}
