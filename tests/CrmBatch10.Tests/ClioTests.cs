using System;
using System.Linq;
using CrmAddin.Clio;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch10.Tests
{
    // Clio (CrmAddin.Clio) against its stand-in (stubs/StubServers/Crm/Clio.cs). The sign-in redirect goes to the program's web
    // server and a browser, so the tokens of an earlier sign-in are in the storage (the stale access token is refreshed):
    // cached sync, search by number, show, related matters/communications/bills, a logged call, a new contact, a user
    // without API access.
    [Collection("App")]
    public class ClioTests
    {
        private readonly App _app;

        public ClioTests(App app)
        {
            _app = app;
        }

        private ClioAddin Loaded(string id, string refreshToken, params string[] types)
        {
            var addin = Crm.Create<ClioAddin>(_app, id);
            var tokens = new JObject { ["access_token"] = "clio-at-stale", ["refresh_token"] = refreshToken };
            Crm.Storage(_app, id).SetString("config.json", new JObject { ["Version"] = 1, ["Url"] = "https://app.clio.com", ["ClientId"] = "clio-client-1", ["ClientSecret"] = "clio-secret-1", ["Tokens"] = tokens.ToString(), ["TelSearchStyle"] = "E.164", ["EnabledEntityTypeNames"] = new JArray(types.Length > 0 ? types : new[] { "People", "Companies" }) }.ToString()).Wait();
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void SyncsSearchesAndShowsAContactWithItsRelatedData()
        {
            var addin = Loaded("clioa", "clio-rt-signed-in");

            var synced = Crm.Sync(addin).Select(o => o.AddressBookRecord).ToList();
            var hugo = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+15035550111", null), Count = 10 }).Result.Single();
            addin.DoAction(addin.GetActions(hugo).Single(a => a.Action == "ShowRecord")).Wait();
            var related = addin.GetRelatedData(hugo, hugo.Type.RelatedDataRecordTypes, 0, 20).Result.Cast<RelatedDataRecord>().ToList();

            Assert.Equal(new[] { "Brandt & Weiss LLP", "Hale Builders" }, synced.Where(r => r.Type.Id == "Company").Select(r => r.CompanyName).OrderBy(n => n));
            Assert.True(new[] { "Hugo Brandt", "Nora Fisk", "Owen Hale" }.All(n => synced.Any(r => r.ContactName == n)));
            Assert.Equal("Brandt & Weiss LLP", hugo.CompanyName);
            Assert.Contains("https://app.clio.com/nc/#/contacts/11", _app.Desktop.Opened);
            Assert.Equal(new[] { "Bill", "Communication", "Matter" }, related.Select(r => r.Type.Name).OrderBy(n => n));
        }

        [Fact]
        public void SyncsOnlyThePeopleWhenCompaniesAreOff()
        {
            var addin = Loaded("clioc", "clio-rt-signed-in", "People");

            var synced = Crm.Sync(addin).Select(o => o.AddressBookRecord).ToList();

            Assert.Contains(synced, r => r.ContactName == "Hugo Brandt");
            Assert.All(synced, r => Assert.Equal("Person", r.Type.Id));
        }

        [Fact]
        public void LogsACallAndAddsAContactAtAKnownCompany()
        {
            var addin = Loaded("cliob", "clio-rt-signed-in");
            var nora = addin.Search(new SearchParameters { Names = new[] { "Nora Fisk" }, Count = 10 }).Result.Single();
            var types = nora.Type.RelatedDataRecordTypes.Where(t => t.Name == "Communication").ToArray();
            var before = addin.GetRelatedData(nora, types, 0, 50).Result.Length;
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayName = "Nora Fisk", DialString = "+15035550122" }, Called = new ActivityContact { DisplayName = "Agent", DisplayTel = "100" }, Start = new DateTime(2024, 5, 6, 10, 30, 0, DateTimeKind.Utc), Duration = TimeSpan.FromSeconds(90), Direction = CallDirection.Incoming };
            addin.DoActivityAction(addin.GetActions(nora).Single(a => a.Action == "CreatePhoneActivity"), call).Wait();
            var after = addin.GetRelatedData(nora, types, 0, 50).Result.Cast<RelatedDataRecord>().ToList();

            var contact = addin.CreateEmptyRecord("Person");
            var name = "Mia Lorne" + new Random().Next(1000, 9999);
            contact.SetValue(FieldWellKnownName.ContactName, name);
            contact.SetValue(FieldWellKnownName.CompanyName, "Hale Builders");
            var saved = addin.Save(contact).Result;
            var found = addin.Search(new SearchParameters { Names = new[] { name }, Count = 10 }).Result.Single();

            Assert.Equal(before + 1, after.Count);
            Assert.Contains(after, r => r.Title == "Call from Nora Fisk to Agent");
            Assert.Equal(saved.Id, found.Id);
            Assert.Equal("Hale Builders", found.CompanyName);
            Assert.Equal("Company", addin.Search(new SearchParameters { Names = new[] { "Hale Builders" }, Count = 10 }).Result.Single().Type.Id);
        }

        [Fact]
        public void AUserWithoutApiAccessFailsTheLoadWithClioMessage()
        {
            var error = Crm.Error(() => Loaded("clioc", "clio-rt-no-api-access"));
            Assert.Equal("You are not permitted to access the API.", Assert.IsType<CrmAddin.Clio.Api.ClioForbiddenException>(error).Message);
        }
    }
}
