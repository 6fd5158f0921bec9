using System;
using System.Linq;
using CrmAddin.NsContacts;
using Device.VelnoRel;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using Xunit;

namespace CrmDirectories.Tests
{
    // CrmAddin.NsContacts (VelnoRel contacts), read through Device.VelnoRel's client, against stubs/StubServers/Crm/VelnoRelDirectory.cs: the user signs in through
    // VelnoRelProvider (which keeps the tokens), then the add-in is loaded as the add-in manager loads a permanent add-in.
    [Collection("App")]
    public class NsContactsTests
    {
        private static readonly LoginCredentials Creds = new LoginCredentials { Server = "https://velnorel.example/", Username = "alice@acme", Password = "alice-pw" };
        private readonly App _app;

        public NsContactsTests(App app)
        {
            _app = app;
            Directories.Brand();
        }

        private NsContactsAddin Load()
        {
            new VelnoRelProvider().GetUserProfile(Creds).Wait();
            var addin = Crm.Create<NsContactsAddin>(_app, "ns-contacts");
            addin.LoadWithCredentials(Creds, "demo").Wait();
            return addin;
        }

        private static void Set(AddressBookRecord r, string label, string value) => r.Fields.Single(f => f.Descriptor.Name == label).Value = value;

        [Fact]
        public void SyncsTheUsersContacts_AddsEditsAndDeletes()
        {
            var addin = Load();
            var all = Crm.Sync(addin);
            Assert.All(all, o => Assert.Equal(CursorOperationType.Changed, o.OperationType));
            var grace = all.Select(o => o.AddressBookRecord).Single(r => r.FirstName == "Grace");
            Assert.Equal("#Ns_Personal", grace.Type.Id);
            Assert.Contains("+442079460131", grace.TelephoneNumbers);
            Assert.Contains(all, o => o.AddressBookRecord.LastName == "Hill");
            Assert.DoesNotContain(all, o => o.AddressBookRecord.LastName == "Ivy");

            var last = "Knox" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("#Ns_Personal");
            Set(record, "First name", "Kim");
            Set(record, "Last name", last);
            Set(record, "Work number", "+441134960444");
            var saved = addin.Save(record).Result;
            Assert.False(string.IsNullOrEmpty(saved.Id));
            Set(saved, "Mobile number", "+447700900444");
            addin.Save(saved).Wait();
            var kim = Crm.Sync(addin).Select(o => o.AddressBookRecord).Single(r => r.LastName == last);
            Assert.Equal(saved.Id, kim.Id);
            Assert.Contains("+447700900444", kim.TelephoneNumbers);

            addin.Delete(kim).Wait();
            Assert.DoesNotContain(Crm.Sync(addin), o => o.AddressBookRecord.LastName == last);
            Assert.All(addin.GetActions(kim), a => Assert.Equal(AddinActionKind.ApplicationToPerform, a.SpecialKind));
        }

        [Fact]
        public void AContactWithNoLastNameOrAMalformedNumberIsRefusedBeforeAnythingIsSent()
        {
            var addin = Load();
            var record = addin.CreateEmptyRecord("#Ns_Personal");
            Set(record, "First name", "Kim");
            Assert.Equal("Please enter all mandatory fields", Assert.IsType<UserFriendlyException>(Crm.Error(() => addin.Save(record).Wait())).Message);
            Set(record, "Last name", "Knox");
            Set(record, "Work number", "call me maybe");
            Assert.Equal("Telephone number is in wrong format", Assert.IsType<UserFriendlyException>(Crm.Error(() => addin.Save(record).Wait())).Message);
        }
    }
}
