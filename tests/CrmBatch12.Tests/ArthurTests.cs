using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Arthur;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch12.Tests
{
    // Arthur Online (CrmAddin.Arthur) against its stand-in (stubs/StubServers/Crm/Arthur.cs, data stubs/data/arthur.json). The
    // sign-in goes through a browser, so the tokens of an earlier sign-in are in the storage (the stale access token is
    // renewed); the settings page takes the app's id and secret and the company: cached sync of every list, a caller
    // found by number and by name, screen pop, related notes and viewings, a call logged as a note, a new applicant and
    // a wrong secret.
    [Collection("App")]
    public class ArthurTests
    {
        private readonly App _app;

        public ArthurTests(App app)
        {
            _app = app;
        }

        private ArthurAddin Loaded(string id, string secret = "arthur-secret-1")
        {
            var addin = Crm.Create<ArthurAddin>(_app, id);
            var tokens = new JObject { ["access_token"] = "ar-at-stale", ["refresh_token"] = "ar-rt-signed-in" };
            Crm.Storage(_app, id).SetString("config.json", new JObject { ["OAuthTokens"] = tokens.ToString() }.ToString()).Wait();
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Client Id"] = "arthur-client-1", ["Client Secret"] = secret, ["Companies"] = "7=acme-lettings" });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        private static List<AddressBookRecord> Synced(ArthurAddin addin) => Crm.Sync(addin).Select(o => o.AddressBookRecord).ToList();

        [Fact]
        public void SyncsFindsAndShowsAnApplicantWithItsRelatedData()
        {
            var addin = Loaded("arthur1");
            var records = Synced(addin);
            var caller = records.Single(r => r.TelephoneNumbers.Contains("07700 900456"));
            var ben = records.Single(r => r.ContactName == "Ben Browser");
            addin.DoAction(addin.GetActions(caller).Single(a => a.Action == "ShowRecord")).Wait();
            var related = addin.GetRelatedData(caller, caller.Type.RelatedDataRecordTypes, 0, 20).Result.Cast<RelatedDataRecord>().ToList();

            Assert.Equal(new[] { "Applicant/7/1007", "Applicant/7/1008", "ApplicantManager/7/61", "Entity/7/301", "EntityContact/7/3011", "Tenant/7/42" }, records.Select(r => r.Id).OrderBy(i => i));
            Assert.Equal("Alice Applicant", caller.ContactName);
            Assert.Equal("ben@browser.example", ben.Email);
            Assert.Contains("https://system.arthuronline.co.uk//acme-lettings/applicants/view/1007", _app.Desktop.Opened);
            Assert.Equal(new[] { "Conversation/7/811", "Note/7/801", "Tags/7/831", "Viewing/7/821" }, related.Select(r => r.Id).OrderBy(i => i));
            Assert.Contains(related, r => r.Title == "Sam Agent" && r.Description == "Wants a two-bed flat");
        }

        [Fact]
        public void LogsACallAsANoteAndAddsAnApplicant()
        {
            var addin = Loaded("arthur2");
            var ben = Synced(addin).Single(r => r.Id == "Applicant/7/1008");
            var notes = ben.Type.RelatedDataRecordTypes.Where(t => t.Name == "Note").ToArray();
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayName = "Ben Browser", DisplayTel = "07700 900789" }, Called = new ActivityContact { DisplayTel = "100" }, Start = DateTime.UtcNow, Duration = TimeSpan.FromSeconds(40), Direction = CallDirection.Incoming };
            addin.DoActivityAction(addin.GetActions(ben).Single(a => a.Action == "CreatePhoneActivity"), call).Wait();
            var logged = addin.GetRelatedData(ben, notes, 0, 20).Result.Cast<RelatedDataRecord>().Single();

            var applicant = addin.CreateEmptyRecord("Applicant");
            var name = "Nina New" + new Random().Next(1000, 9999);
            applicant.SetValue(FieldWellKnownName.ContactName, name);
            applicant.SetValue(FieldWellKnownName.Email, "nina@new.example");
            var saved = addin.Save(applicant).Result;

            Assert.Equal(call.Description, logged.Description);
            Assert.StartsWith("Applicant/7/", saved.Id);
            Assert.Contains(Synced(addin), r => r.Id == saved.Id && r.ContactName == name);
            Assert.DoesNotContain(addin.GetActions(Synced(addin).Single(r => r.Id == "Tenant/7/42")), a => a.Action == "CreatePhoneActivity");
        }

        [Fact]
        public void AWrongSecretIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Loaded("arthur3", "wrong-secret"));

            Assert.Contains("invalid_client", error.Message);
        }
    }
}
