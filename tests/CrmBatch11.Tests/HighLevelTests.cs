using System;
using System.Linq;
using CrmAddin.HighLevel;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch11.Tests
{
    // HighLevel (CrmAddin.HighLevel) against its stand-in (stubs/StubServers/Crm/HighLevel.cs). The sign-in redirect goes to the
    // program's web server and a browser, so the tokens of an earlier sign-in are in the storage (the stale access token
    // is refreshed): cached sync, search by number and name, show, related tasks/appointments/notes, a logged call, a
    // new contact, and the checks on a contact without phone or e-mail and on a revoked sign-in.
    [Collection("App")]
    public class HighLevelTests
    {
        private readonly App _app;

        public HighLevelTests(App app)
        {
            _app = app;
        }

        private HighLevelAddin Loaded(string id, string refreshToken)
        {
            var addin = Crm.Create<HighLevelAddin>(_app, id);
            var tokens = new JObject { ["access_token"] = "hl-at-stale", ["refresh_token"] = refreshToken };
            Crm.Storage(_app, id).SetString("config.json", new JObject { ["Version"] = 1, ["OAuthTokens"] = tokens.ToString(), ["CompanyId"] = "co-77", ["LocationId"] = "loc-acme" }.ToString()).Wait();
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void SyncsSearchesAndShowsAContactWithItsRelatedData()
        {
            var addin = Loaded("hla", "hl-rt-signed-in");

            var synced = Crm.Sync(addin).Select(o => o.AddressBookRecord).Where(r => r != null).ToList();
            var tom = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+15125550102", null), Count = 10 }).Result.Single();
            var rosa = addin.Search(new SearchParameters { Names = new[] { "Rosa", "Delgado" }, Count = 10 }).Result.Single();
            addin.DoAction(addin.GetActions(rosa).Single(a => a.Action == "ShowRecord")).Wait();
            var related = addin.GetRelatedData(rosa, rosa.Type.RelatedDataRecordTypes, 0, 20).Result.Cast<RelatedDataRecord>().ToList();
            var stored = JObject.Parse(Crm.Storage(_app, "hla").GetString("config.json").Result);

            Assert.Equal(new[] { "becker", "delgado", "ortiz" }, synced.Select(r => r.LastName.ToLowerInvariant()).OrderBy(n => n));
            Assert.Equal("loc-acme/c2", tom.Id);
            Assert.Equal("Delgado Roofing", rosa.CompanyName);
            Assert.Contains("https://app.gohighlevel.com/v2/location/loc-acme/contacts/detail/c1", _app.Desktop.Opened);
            Assert.Equal(new[] { "Send roof quote", "Site visit" }, related.Select(r => r.Title).OrderBy(t => t));
            Assert.NotEqual("hl-rt-signed-in", (string)JObject.Parse((string)stored["OAuthTokens"])["refresh_token"]);
        }

        [Fact]
        public void LogsACallAsANoteAndAddsAContact()
        {
            var addin = Loaded("hlb", "hl-rt-signed-in");
            var tom = addin.Search(new SearchParameters { Names = new[] { "Becker" }, Count = 10 }).Result.Single();
            var notes = tom.Type.RelatedDataRecordTypes.Where(t => t.Name == "Notes").ToArray();
            var before = addin.GetRelatedData(tom, notes, 0, 50).Result.Length;
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayName = "Tom Becker", DialString = "+15125550102", DisplayTel = "+1 512 555 0102" }, Called = new ActivityContact { DisplayName = "Agent", DisplayTel = "100" }, Start = new DateTime(2024, 5, 6, 10, 30, 0, DateTimeKind.Utc), Duration = TimeSpan.FromSeconds(75), Direction = CallDirection.Incoming };
            var logged = addin.DoActivityAction(addin.GetActions(tom).Single(a => a.Action == "CreatePhoneActivity"), call).Result;
            var after = addin.GetRelatedData(tom, notes, 0, 50).Result.Cast<RelatedDataRecord>().ToList();

            var contact = addin.CreateEmptyRecord("Contact");
            var last = "Nguyen" + new Random().Next(1000, 9999);
            contact.SetValue(FieldWellKnownName.FirstName, "Mai");
            contact.SetValue(FieldWellKnownName.LastName, last);
            contact.SetValue(FieldWellKnownName.Email, "mai@nguyen.example");
            var saved = addin.Save(contact).Result;
            var found = addin.Search(new SearchParameters { Names = new[] { "Mai", last }, Count = 10 }).Result.Single();

            Assert.Equal(before + 1, after.Count);
            Assert.Contains(after, n => n.Description == call.Description);
            Assert.Equal("loc-acme/c2", logged.Id);
            Assert.StartsWith("loc-acme/c", saved.Id);
            Assert.Equal(saved.Id, found.Id);
        }

        [Fact]
        public void RefusesAContactWithoutPhoneOrEmailAndARevokedSignIn()
        {
            var addin = Loaded("hlc", "hl-rt-signed-in");
            var contact = addin.CreateEmptyRecord("Contact");
            contact.SetValue(FieldWellKnownName.FirstName, "No");
            contact.SetValue(FieldWellKnownName.LastName, "Reach");

            Assert.Equal("Either the phone or email fields requires a value.", Assert.IsType<ArgumentException>(Crm.Error(() => addin.Save(contact).Wait())).Message);
            Assert.Equal(System.Net.HttpStatusCode.BadRequest, Assert.IsType<IXRIRIX.Common.Exceptions.HttpResponseException>(Crm.Error(() => Loaded("hld", "hl-rt-revoked"))).StatusCode);
        }
    }
}
