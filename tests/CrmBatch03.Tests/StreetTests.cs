using System.Linq;
using System.Net;
using CrmAddin.Street;
using Domain.Tests;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.CrmAddin;
using Xunit;

namespace CrmBatch03.Tests
{
    // Street (CrmAddin.Street) against its stand-in (stubs/StubServers/Crm/Street.cs, data stubs/data/street.json): looking up a
    // caller by number across the searchable types and showing the record, the cached sync of every type, and a refused
    // access token.
    [Collection("App")]
    public class StreetTests
    {
        private readonly App _app;

        public StreetTests(App app)
        {
            _app = app;
        }

        [Fact]
        public void FindsTheCallerByNumberOrEmailAndShowsThem()
        {
            var addin = Crm.Create<StreetAddin>(_app, "street1", ("Access token", "street-token-1"));

            var caller = addin.Search(Crm.ByNumber("020 7123 4567")).Result.Single();
            var byEmail = addin.Search(new IXRIRIX.Common.Core.SearchParameters { EmailAddress = "cara@dent.example", Count = 10 }).Result.Single();
            addin.DoAction(addin.GetActions(caller).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal("Alice Barton", caller.ContactName);
            Assert.Contains("+447700900101", caller.TelephoneNumbers);
            Assert.Equal("Cara Dent", byEmail.ContactName);
            Assert.Contains("https://street.co.uk/agent/people/p-101", _app.Desktop.Opened);
        }

        [Fact]
        public void SyncsEveryEnabledType()
        {
            var addin = Crm.Create<StreetAddin>(_app, "street2", ("Access token", "street-token-1"));

            var records = Crm.Sync(addin);

            Assert.Equal(new[] { "Alice Barton", "Bob Carver", "Cara Dent", "Central Branch" }, records.Select(r => r.ContactName).OrderBy(n => n));
        }

        // A call is logged as a note on the caller.
        [Fact]
        public void LogsACallOnTheCaller()
        {
            var addin = Crm.Create<StreetAddin>(_app, "street4", ("Access token", "street-token-1"));
            var caller = addin.Search(Crm.ByNumber("020 7123 4567")).Result.Single();
            var call = new CallActivityObject { Start = System.DateTime.UtcNow.AddMinutes(-1), Duration = System.TimeSpan.FromMinutes(1), Direction = IXRIRIX.Common.CallDirection.Incoming };

            var note = addin.DoActivityAction(addin.GetActions(caller).Single(a => a.Action == "CreatePhoneActivity"), call).Result;

            Assert.False(string.IsNullOrEmpty(note.Id));
        }

        [Fact]
        public void ARefusedTokenFailsTheSearch()
        {
            var addin = Crm.Create<StreetAddin>(_app, "street3", ("Access token", "wrong"));

            var e = Crm.Inner(Record.Exception(() => addin.Search(Crm.ByNumber("020 7123 4567")).Wait()));

            Assert.Equal(HttpStatusCode.Unauthorized, Assert.IsType<HttpResponseException>(e).StatusCode);
        }
    }
}
