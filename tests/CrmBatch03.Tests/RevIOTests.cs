using System;
using System.Linq;
using CrmAddin.RevIO;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using Xunit;

namespace CrmBatch03.Tests
{
    // Rev.io against its stand-in (stubs/StubServers/Crm/RevIO.cs, data stubs/data/revio.json).
    [Collection("App")]
    public class RevIOTests
    {
        private readonly App _app;

        public RevIOTests(App app)
        {
            _app = app;
        }

        private RevIOAddin Addin(string id, string password = "rev-secret") =>
            Crm.Create<RevIOAddin>(_app, id, ("Username", "api@acme"), ("Password", password));

        [Fact]
        public void FindsTheCallerAndSearchesByName()
        {
            var addin = Addin("revio1");

            var caller = addin.Search(Crm.ByNumber("+1 646 555 0113")).Result;
            var turners = addin.Search(Crm.ByName("turner")).Result;

            Assert.Equal("Kim Osei", caller.Single().ContactName);
            Assert.Equal(new[] { "Customer:501;Contact:11", "Customer:502;Contact:12" }, turners.Select(r => r.Id).OrderBy(o => o));
        }

        [Fact]
        public void FindsARecordAgainByItsId()
        {
            var addin = Addin("revio5");

            var jack = addin.Search(new IXRIRIX.Common.Core.SearchParameters { Id = "Customer:502;Contact:12", Count = 1 }).Result;

            Assert.Equal("Jack Turner", jack.Single().ContactName);
        }

        [Fact]
        public void ShowsTheRecordAndLogsACallNote()
        {
            var addin = Addin("revio2");
            var ivy = addin.Search(Crm.ByName("Ivy")).Result.Single();
            var actions = addin.GetActions(ivy);

            addin.DoAction(actions.Single(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayName = "Ivy Turner", DialString = "3125550111" }, Start = DateTime.Now, Duration = TimeSpan.FromMinutes(2) };
            addin.DoActivityAction(actions.Single(a => a.Action == "CreatePhoneActivityAndShow"), call).Wait();

            Assert.Contains("https://acme.rev.io/Customers/Customer_Profile.aspx?Customer_ID=501", _app.Desktop.Opened);
            Assert.Contains("https://acme.rev.io/Customers/List_Notes.aspx?Customer_ID=501", _app.Desktop.Opened);
        }

        [Fact]
        public void CachedSyncListsEveryContact()
        {
            var addin = Addin("revio3");

            var records = Crm.Sync(addin);

            Assert.Equal(new[] { "Ivy Turner", "Jack Turner", "Kim Osei" }, records.Select(r => r.ContactName).OrderBy(o => o));
        }

        [Fact]
        public void RefusedSignInFailsTheSearch()
        {
            var addin = Addin("revio4", "wrong");

            var e = Crm.Inner(Assert.ThrowsAny<Exception>(() => addin.Search(Crm.ByName("turner")).Wait()));

            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, Assert.IsType<HttpResponseException>(e).StatusCode);
        }
    }
}
