using System;
using System.Linq;
using CrmAddin.UcServerContacts;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmDirectories.Tests
{
    // CrmAddin.UcServerContacts (UcServer's shared contacts), read through Device.UcServer's client, against stubs/StubServers/Crm/UcServerDirectory.cs (on the UC
    // server's packet channel): loaded as the add-in manager loads a permanent add-in, with the signed-in user's credentials.
    [Collection("App")]
    public class UcServerContactsTests
    {
        private readonly App _app;

        public UcServerContactsTests(App app)
        {
            _app = app;
        }

        private UcServerContactsAddin Load(string password)
        {
            var addin = Crm.Create<UcServerContactsAddin>(_app, "ucs-" + password);
            addin.LoadWithCredentials(new LoginCredentials { Username = "alice", Password = password, Server = "ucserver.acme.example" }, "demo").Wait();
            return addin;
        }

        private static void Set(AddressBookRecord r, string label, string value) => r.Fields.Single(f => f.Descriptor.Name == label).Value = value;

        [Fact]
        public void LooksUpCallers_SearchesSharedContacts_AddsEditsAndDeletes()
        {
            var addin = Load("secret");
            try
            {
                var caller = Assert.Single(addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+447700900222", null) }).Result);
                Assert.Equal("Henry Hill", caller.ContactName);
                Assert.Equal("Manchester", caller.City);
                Assert.Equal(new[] { "Grace Green", "Jack Jones" }, addin.Search(new SearchParameters { Query = "Green" }).Result.Select(r => r.ContactName).ToArray());

                var name = "Kim Knox " + Guid.NewGuid().ToString("N").Substring(0, 6);
                var record = addin.CreateEmptyRecord("#UcContact");
                Set(record, "Name", name);
                Set(record, "Phone 1", "+441134960444");
                Set(record, "Town", "Leeds");
                var saved = addin.Save(record).Result;
                Assert.False(string.IsNullOrEmpty(saved.Id));
                Set(saved, "Company", "Knox Knits");
                Set(saved, "Phone 2", "+447700900444");
                addin.Save(saved).Wait();
                var found = Assert.Single(addin.Search(new SearchParameters { Id = saved.Id }).Result);
                Assert.Equal(saved.Id, found.Id);
                Assert.Equal("Knox Knits", found.CompanyName);
                Assert.Equal("+447700900444", found.GetValue<string>(UcServerContactsAddin.Phone2));
                Assert.Equal("Leeds", found.City);

                addin.Delete(found).Wait();
                Assert.Empty(addin.Search(new SearchParameters { Query = name }).Result);
                Assert.All(addin.GetActions(found), a => Assert.Equal(AddinActionKind.ApplicationToPerform, a.SpecialKind));
            }
            finally
            {
                addin.Unload().Wait();
            }
        }

        [Fact]
        public void RefusedPasswordFailsTheSearch_AndAnUnknownRecordTypeIsRefused()
        {
            var addin = Load("wrong");
            Assert.Equal("Invalid user name or password", Crm.Error(() => addin.Search(new SearchParameters { Query = "Green" }).Wait()).Message);
            Assert.Equal("Wrong type #Other", Crm.Error(() => addin.CreateEmptyRecord("#Other")).Message);
        }
    }
}
