using System;
using System.Linq;
using CrmAddin.X2Contacts;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmDirectories.Tests
{
    // CrmAddin.X2Contacts, the CalneTo phone system's shared address book, against stubs/StubServers/Crm/CalneToDirectory.cs: loaded as the
    // add-in manager loads a permanent add-in, with the signed-in user's credentials (the API key and the CalneTo server).
    [Collection("App")]
    public class X2ContactsTests
    {
        private readonly App _app;

        public X2ContactsTests(App app)
        {
            _app = app;
        }

        private X2ContactsAddin Load(string apiKey)
        {
            var addin = Crm.Create<X2ContactsAddin>(_app, "x2-" + apiKey);
            addin.LoadWithCredentials(new LoginCredentials { Username = "alice", Password = apiKey, Server = "calneto.acme.example" }, "demo").Wait();
            return addin;
        }

        private static void Set(AddressBookRecord r, string label, string value) => r.Fields.Single(f => f.Descriptor.Name == label).Value = value;

        [Fact]
        public void LooksUpCallers_SearchesTheAddressBook_AddsEditsAndDeletes()
        {
            var addin = Load("key-alice");
            var caller = Assert.Single(addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+442079460111", null), Count = 10 }).Result);
            Assert.Equal("Grace", caller.FirstName);
            Assert.Equal("Green Gardens", caller.CompanyName);
            Assert.Equal("London", caller.City);
            Assert.Equal(new[] { "Grace", "Jack" }, addin.Search(new SearchParameters { Query = "Green Gardens", Count = 10 }).Result.Select(r => r.FirstName).OrderBy(n => n).ToArray());
            Assert.Single(addin.Search(new SearchParameters { Query = "Green Gardens", Offset = 1, Count = 10 }).Result);

            var last = "Knox" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("#X2_Contact");
            Set(record, "First name", "Kim");
            Set(record, "Last name", last);
            Set(record, "Phone (work)", "+441134960444");
            Set(record, "E-mail (work)", "kim@knox.example");
            Set(record, "Town", "Leeds");
            var saved = addin.Save(record).Result;
            Assert.False(string.IsNullOrEmpty(saved.Id));

            Set(saved, "Phone (work)", "+441134960555");
            Set(saved, "Phone (mobile)", "+447700900555");
            Set(saved, "E-mail (work)", null);
            addin.Save(saved).Wait();
            var found = Assert.Single(addin.Search(new SearchParameters { Query = last, Count = 10 }).Result);
            Assert.Equal(saved.Id, found.Id);
            Assert.Equal(new[] { "+441134960555", "+447700900555" }, found.TelephoneNumbers.Where(t => !string.IsNullOrEmpty(t)).ToArray());
            Assert.True(string.IsNullOrEmpty(found.Email));
            Assert.Equal("Leeds", found.City);

            addin.Delete(found).Wait();
            Assert.Empty(addin.Search(new SearchParameters { Query = last, Count = 10 }).Result);
        }

        // A contact read back and saved keeps its private e-mail; clearing its work number while changing its mobile
        // one changes the right entries, though the work number's removal moves the mobile one up the list.
        [Fact]
        public void ClearingOneNumberWhileChangingALaterOne_KeepsTheRestOfTheContact()
        {
            var addin = Load("key-alice");
            var last = "Lund" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("#X2_Contact");
            Set(record, "Last name", last);
            Set(record, "Phone (work)", "+441134960666");
            Set(record, "Phone (mobile)", "+447700900666");
            Set(record, "E-mail (private)", "lund@home.example");
            addin.Save(record).Wait();

            var found = Assert.Single(addin.Search(new SearchParameters { Query = last, Count = 10 }).Result);
            Set(found, "Phone (work)", null);
            Set(found, "Phone (mobile)", "+447700900777");
            addin.Save(found).Wait();
            found = Assert.Single(addin.Search(new SearchParameters { Query = last, Count = 10 }).Result);
            Assert.Equal(new[] { "+447700900777" }, found.TelephoneNumbers.Where(t => !string.IsNullOrEmpty(t)).ToArray());
            Assert.Equal("lund@home.example", found.Fields.Single(f => f.Descriptor.Name == "E-mail (private)").Value);
            addin.Delete(found).Wait();
        }

        [Fact]
        public void RefusedApiKeyFailsTheLoad_AndAContactWithNoNameIsRefusedWithTheServerMessage()
        {
            Assert.Equal("Invalid API key", Crm.Error(() => Load("key-wrong")).Message);
            var addin = Load("key-bob");
            var record = addin.CreateEmptyRecord("#X2_Contact");
            Set(record, "Company", "Nameless Ltd");
            var e = Assert.IsType<UserFriendlyException>(Crm.Error(() => addin.Save(record).Wait()));
            Assert.Equal("A first name, last name or display name is required", e.Message);
        }
    }
}
