using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.CloudContacts;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmDirectories.Tests
{
    // CrmAddin.CloudContacts against stubs/StubServers/Crm/CloudContacts.cs: set up through its settings page, then Load signs in.
    [Collection("App")]
    public class CloudContactsTests
    {
        private readonly App _app;

        public CloudContactsTests(App app)
        {
            _app = app;
            Directories.Brand();
        }

        private CloudContactsAddin Load(string password)
        {
            var addin = Crm.Create<CloudContactsAddin>(_app, "cloud-" + password);
            Crm.Configure(_app, addin, new Dictionary<string, string> { { "Username", "alice" }, { "Password", password }, { "Partner", "Demo " } });
            addin.Load(Crm.Storage(_app, addin.Id)).Wait();
            return addin;
        }

        [Fact]
        public void LooksUpCallers_SearchesSharedAndOwnContacts_AddsEditsAndDeletes()
        {
            var addin = Load("cloud-pass-1");
            var caller = Assert.Single(addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+442079460101", null) }).Result);
            Assert.Equal("Grace Green", caller.ContactName);
            Assert.Equal("#CloudContacts_Shared", caller.Type.Id);

            // Shared contacts of the partner and alice's own; bob's personal contact is not hers to see.
            var green = addin.Search(new SearchParameters { Names = new[] { "green" }, Count = 10 }).Result;
            Assert.Equal(new[] { "Grace Green", "Jack Jones" }, green.Select(r => r.ContactName).OrderBy(n => n).ToArray());
            Assert.Equal("#CloudContacts_Personal", Assert.Single(addin.Search(new SearchParameters { Places = new[] { "Manchester" } }).Result).Type.Id);
            Assert.Empty(addin.Search(new SearchParameters { Names = new[] { "Irene" } }).Result);

            var name = "Kim Knox " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("#CloudContacts_Personal");
            record.ContactName = name;
            record.SetValue(FieldWellKnownName.Phone, "+44 113 496 0505");
            var saved = addin.Save(record).Result;
            Assert.False(string.IsNullOrEmpty(saved.Id));
            saved.CompanyName = "Knox Knits";
            addin.Save(saved).Wait();
            var found = Assert.Single(addin.Search(new SearchParameters { Id = saved.Id }).Result);
            Assert.Equal(name, found.ContactName);
            Assert.Equal("Knox Knits", found.CompanyName);
            Assert.Equal("+44 113 496 0505", found.GetValue<string>(CloudContactsAddin.Phone1));
            addin.Delete(found).Wait();
            Assert.Empty(addin.Search(new SearchParameters { Names = new[] { name } }).Result);
            Assert.All(addin.GetActions(found), a => Assert.Equal(AddinActionKind.ApplicationToPerform, a.SpecialKind));
        }

        [Fact]
        public void RefusedSignInFailsTheLoad_AndAContactWithNoNameIsRefusedWithTheServiceMessage()
        {
            Assert.Contains("Invalid username, password or partner", Crm.Error(() => Load("wrong")).Message);
            var addin = Load("cloud-pass-1");
            var record = addin.CreateEmptyRecord("#CloudContacts_Shared");
            record.SetValue(FieldWellKnownName.Phone, "+44 113 496 0606");
            var e = Assert.IsType<UserFriendlyException>(Crm.Error(() => addin.Save(record).Wait()));
            Assert.Equal("Name : The name is required", e.Message);
        }
    }
}
