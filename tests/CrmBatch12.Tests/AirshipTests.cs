using System.Collections.Generic;
using System.Linq;
using CrmAddin.Airship;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch12.Tests
{
    // Airship (CrmAddin.Airship) against its stand-in (stubs/StubServers/Crm/Airship.cs, data stubs/data/airship.json): a caller by
    // number and contacts by name within the token's account, screen pop, a new contact in the configured unit (found by
    // e-mail and in the cached sync), and a wrong token.
    [Collection("App")]
    public class AirshipTests
    {
        private readonly App _app;

        public AirshipTests(App app)
        {
            _app = app;
        }

        private AirshipAddin Loaded(string id, string token = "airship-token-1")
        {
            var addin = Crm.Create<AirshipAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Token"] = token, ["Account Id"] = "acc-1", ["Unit Id"] = "unit-11", ["Group Name"] = "Phone enquiries" });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsACallerByNumberAndContactsByNameAndShowsOne()
        {
            var addin = Loaded("airship1");

            var caller = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+447700900123", null), Count = 5 }).Result;
            var bennetts = addin.Search(new SearchParameters { Names = new[] { "bennett" }, Count = 5 }).Result;
            addin.DoAction(addin.GetActions(Assert.Single(caller)).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal("501", caller.Single().Id);
            Assert.Equal("Olivia", caller.Single().FirstName);
            Assert.Equal(new[] { "Harry", "Olivia" }, bennetts.Select(r => r.FirstName).OrderBy(n => n));
            Assert.Contains("https://www.airship.co.uk/ContactManager/EditContact/__default.html?contact_id=501", _app.Desktop.Opened);
        }

        [Fact]
        public void AddsAContactThatTheSearchAndTheSyncFind()
        {
            var addin = Loaded("airship2");
            var record = addin.CreateEmptyRecord("contacts");
            record.SetValue(FieldWellKnownName.FirstName, "Isla");
            record.SetValue(FieldWellKnownName.LastName, "Newcombe");
            var email = "isla" + System.Guid.NewGuid().ToString("N").Substring(0, 6) + "@newcombe.example";
            record.SetValue(FieldWellKnownName.Email, email);

            var saved = addin.Save(record).Result;

            Assert.Equal(saved.Id, Assert.Single(addin.Search(new SearchParameters { EmailAddress = email, Count = 5 }).Result).Id);
            Assert.Contains(Crm.Sync(addin), o => o.AddressBookRecord.Id == saved.Id && o.AddressBookRecord.LastName == "Newcombe");
            Assert.Contains(Crm.Sync(addin), o => o.AddressBookRecord.Id == "503");
        }

        [Fact]
        public void AWrongTokenIsRefused()
        {
            var addin = Loaded("airship3", "wrong-token");

            var error = Crm.Error(() => addin.Search(new SearchParameters { Names = new[] { "bennett" }, Count = 5 }).Wait());

            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, Assert.IsType<HttpResponseException>(error).StatusCode);
        }
    }
}
