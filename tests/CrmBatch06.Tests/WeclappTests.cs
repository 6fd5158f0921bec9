using System;
using System.Linq;
using CrmAddin.Weclapp;
using CrmAddin.Weclapp.Api;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch06.Tests
{
    // weclapp (CrmAddin.Weclapp) against its stand-in (stubs/StubServers/Crm/Weclapp.cs, data stubs/data/weclapp.json): party search by
    // number and name, screen pop, call logged as a CRM event, new contact, cached sync of parties and users.
    [Collection("App")]
    public class WeclappTests
    {
        private readonly App _app;

        public WeclappTests(App app)
        {
            _app = app;
        }

        private WeclappAddin Addin(string id, string token = "wc-token-1")
        {
            var addin = Crm.Create<WeclappAddin>(_app, id, ("Tenant", "acme"), ("API Token", token));
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsCallerByNumberAndSearchesByName()
        {
            var addin = Addin("weclapp1");

            var caller = addin.Search(Crm.ByNumber("+49 30 5550101")).Result;
            var holm = addin.Search(Crm.ByName("holm")).Result;

            Assert.Equal("PERSON|party/id/3102", Assert.Single(caller).Id);
            Assert.Equal("Anna", caller[0].FirstName);
            Assert.Equal("Lars", Assert.Single(holm).FirstName);
        }

        [Fact]
        public void ShowsPartyAndLogsACallAsEvent()
        {
            var addin = Addin("weclapp2");
            var anna = addin.Search(Crm.ByName("anna")).Result.Single();

            addin.DoAction(addin.GetActions(anna).Single(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-2), Duration = TimeSpan.FromMinutes(2), Direction = IXRIRIX.Common.CallDirection.Incoming, Completed = true };
            var ev = addin.DoActivityAction(addin.GetActions(anna).Single(a => a.Action == "CreatePhoneActivityAndShow"), call).Result;

            Assert.Contains("https://acme.weclapp.com/webapp/view/party/PartyDetail.page?entityId=3102", _app.Desktop.Opened);
            Assert.Matches(@"^\|crmEvent/id/\d+$", ev.Id);
            Assert.Contains("https://acme.weclapp.com/webapp/view/crm/eventOverview.page", _app.Desktop.Opened);
        }

        [Fact]
        public void AddsContactAndSyncsPartiesAndUsers()
        {
            var addin = Addin("weclapp3");
            var last = "Grant" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("party");
            record.SetValue(FieldWellKnownName.FirstName, "Paula");
            record.SetValue(FieldWellKnownName.LastName, last);
            record.SetValue(FieldWellKnownName.CompanyName, "Grant Ltd");

            var saved = addin.Save(record).Result;
            var ids = Crm.Sync(addin).Select(o => o.AddressBookRecord?.Id).ToList();

            Assert.StartsWith("PERSON|party/id/", saved.Id);
            Assert.Equal(saved.Id, Assert.Single(addin.Search(Crm.ByName(last)).Result).Id);
            Assert.Subset(ids.ToHashSet(), new[] { saved.Id, "ORGANIZATION|party/id/3101", "PERSON|party/id/3103", "|user/id/11" }.ToHashSet());
            Assert.DoesNotContain("PERSON|party/id/3104", ids);
        }

        // A saved contact's phone goes to weclapp's phone (not the mobile), and the number lookup asks the mobiles too.
        [Fact]
        public void FindsASavedContactsPhoneAndASeedMobileByNumber()
        {
            var addin = Addin("weclapp5");
            var record = addin.CreateEmptyRecord("party");
            record.SetValue(FieldWellKnownName.LastName, "Grant" + Guid.NewGuid().ToString("N").Substring(0, 6));
            record.SetValue(FieldWellKnownName.Phone, "+49 40 5550177");

            var saved = addin.Save(record).Result;

            Assert.Equal("+49 40 5550177", saved.GetValue<string>(AddressBookFieldDescriptor.Phone));
            Assert.Equal(saved.Id, Assert.Single(addin.Search(Crm.ByNumber("+49 40 5550177")).Result).Id);
            Assert.Equal("PERSON|party/id/3102", Assert.Single(addin.Search(Crm.ByNumber("+49 170 5550199")).Result).Id);
        }

        // A record is found again by the id that a search gave it, party type prefix and all.
        [Fact]
        public void FindsAPartyByItsId()
        {
            var addin = Addin("weclapp6");

            var found = addin.Search(new IXRIRIX.Common.Core.SearchParameters { Id = "PERSON|party/id/3103", Count = 1 }).Result;

            Assert.Equal("Lars", Assert.Single(found).FirstName);
        }

        // A user whose thumbnail download fails (the stand-in keeps no images) is synced without a picture, and the sync ends.
        [Fact]
        public void SyncsAUserWhoseThumbnailFailsWithoutAPicture()
        {
            var addin = Addin("weclapp7");

            var mia = Crm.Sync(addin).Single(o => o.AddressBookRecord?.Id == "|user/id/12").AddressBookRecord;

            Assert.Equal("Stone", mia.LastName);
            Assert.Null(mia.GetValue<object>(AddressBookFieldDescriptor.Picture));
        }

        [Fact]
        public void AWrongTokenIsRefused()
        {
            var addin = Addin("weclapp4", "wrong");

            var error = Crm.Error(() => addin.Search(Crm.ByName("anna")).Wait());

            Assert.Equal("Error 401: Not authorized.", Assert.IsType<WeclappApiException>(error).Message);
        }
    }
}
