using System;
using System.Linq;
using CrmAddin.Surefire;
using Domain.Tests;
using IXRIRIX.Common.Core;
using Xunit;

namespace CrmBatch03.Tests
{
    // Surefire against its stand-in (stubs/StubServers/Crm/Surefire.cs, data stubs/data/surefire.json).
    [Collection("App")]
    public class SurefireTests
    {
        private readonly App _app;

        public SurefireTests(App app)
        {
            _app = app;
        }

        private SurefireAddin Addin(string id, string key = "sf-key-1") =>
            Crm.Create<SurefireAddin>(_app, id, ("Api Key", key), ("Tenant Id", "galnotec-1"));

        [Fact]
        public void FindsTheCallerSearchesAndShowsTheRecord()
        {
            var addin = Addin("surefire1");

            var caller = addin.Search(Crm.ByNumber("0161 496 0103")).Result;
            var brooks = addin.Search(Crm.ByName("Brooks")).Result;
            addin.DoAction(addin.GetActions(caller.Single()).Single()).Wait();

            Assert.Equal("Dina Shah", caller.Single().ContactName);
            Assert.Equal(new[] { "Anna", "Carl" }, brooks.Select(r => r.FirstName).OrderBy(o => o));
            Assert.Contains("https://crm-live.example/Galnotec/Contact/103", _app.Desktop.Opened);
        }

        [Fact]
        public void WrongKeyIsRefusedAndEmptySearchAsksNothing()
        {
            var addin = Addin("surefire2", "not-the-key");

            Assert.Empty(addin.Search(new SearchParameters { Count = 50 }).Result);
            var e = Crm.Inner(Assert.ThrowsAny<Exception>(() => addin.Search(Crm.ByName("Brooks")).Wait()));

            Assert.Contains("401", e.Message);
        }
    }
}
