using System;
using System.Linq;
using CrmAddin.Bitrix24;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch10.Tests
{
    // Bitrix24 (CrmAddin.Bitrix24) against its stand-in (stubs/StubServers/Crm/Bitrix24.cs). The browser sign-in goes through a fixed
    // callback address the harness has not, so the tokens of an earlier sign-in are in the storage (the stale access
    // token is refreshed): cached sync of contacts and companies, show, related activities, a logged call, a new contact.
    [Collection("App")]
    public class Bitrix24Tests
    {
        private readonly App _app;

        public Bitrix24Tests(App app)
        {
            _app = app;
        }

        private Bitrix24Addin Loaded(string id, string refreshToken)
        {
            var addin = Crm.Create<Bitrix24Addin>(_app, id);
            var tokens = new JObject { ["access_token"] = "b24-at-stale", ["refresh_token"] = refreshToken };
            Crm.Storage(_app, id).SetString("config.json", new JObject { ["Version"] = 1, ["Domain"] = "acme.bitrix24.example", ["AppId"] = "local.b24app.1", ["AppSecret"] = "b24-secret-1", ["Tokens"] = tokens.ToString() }.ToString()).Wait();
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void SyncsContactsAndCompaniesAndShowsTheirActivities()
        {
            var addin = Loaded("b24a", "b24-rt-signed-in");

            var synced = Crm.Sync(addin).Select(o => o.AddressBookRecord).ToList();
            var ivan = synced.Single(r => r.LastName == "Petrov");
            addin.DoAction(addin.GetActions(ivan).Single(a => a.Action == "ShowRecord")).Wait();
            var activities = addin.GetRelatedData(ivan, ivan.Type.RelatedDataRecordTypes.Where(t => t.Name == "Activity").ToArray(), 0, 10).Result;

            Assert.Equal(new[] { "Baltic Timber", "Daugava Foods" }, synced.Where(r => r.Type.Name == "Company").Select(r => r.CompanyName).OrderBy(n => n));
            Assert.True(new[] { "Kalnina", "Ozola", "Petrov" }.All(n => synced.Any(r => r.LastName == n)));
            Assert.Contains("https://acme.bitrix24.example/crm/contact/details/11/", _app.Desktop.Opened);
            Assert.Equal("Quote follow-up", ((RelatedDataRecord)activities.Single()).Title);
        }

        [Fact]
        public void LogsACallAndAddsAContact()
        {
            var addin = Loaded("b24b", "b24-rt-signed-in");
            var anna = Crm.Sync(addin).Select(o => o.AddressBookRecord).Single(r => r.LastName == "Ozola");
            var activityTypes = anna.Type.RelatedDataRecordTypes.Where(t => t.Name == "Activity").ToArray();
            var before = addin.GetRelatedData(anna, activityTypes, 0, 50).Result.Length;
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayName = "Anna Ozola", DialString = "+37120000012", DisplayTel = "+371 2000 0012" }, Called = new ActivityContact { DisplayName = "Agent", DisplayTel = "100" }, Start = new DateTime(2024, 5, 6, 10, 30, 0, DateTimeKind.Utc), Duration = TimeSpan.FromSeconds(75), Direction = CallDirection.Incoming };
            addin.DoActivityAction(addin.GetActions(anna).Single(a => a.Action == "CreatePhoneActivity"), call).Wait();
            var after = addin.GetRelatedData(anna, activityTypes, 0, 50).Result;

            var contact = addin.CreateEmptyRecord("crm.contact.list");
            contact.SetValue(FieldWellKnownName.FirstName, "Liga");
            contact.SetValue(FieldWellKnownName.LastName, "Berzina" + new Random().Next(1000, 9999));
            var saved = addin.Save(contact).Result;
            var synced = Crm.Sync(addin).Select(o => o.AddressBookRecord.LastName).ToList();

            Assert.Equal(before + 1, after.Length);
            Assert.StartsWith("crm.contact.list:", saved.Id);
            Assert.Contains(contact.LastName, synced);
        }

        [Fact]
        public void ARevokedSignInFailsTheLoad()
        {
            var error = Crm.Error(() => Loaded("b24c", "b24-rt-revoked"));
            Assert.Equal(System.Net.HttpStatusCode.BadRequest, Assert.IsType<IXRIRIX.Common.Exceptions.HttpResponseException>(error).StatusCode);
        }
    }
}
