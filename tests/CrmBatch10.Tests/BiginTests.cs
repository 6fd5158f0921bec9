using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Bigin;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch10.Tests
{
    // Bigin (CrmAddin.Bigin) against its stand-in (stubs/StubServers/Crm/Bigin.cs, data stubs/data/bigin.json) and Zoho's sign-in
    // stand-in (ZohoCrm.cs). The storage holds what an earlier sign-in left (EU account, a lapsed access token); the
    // settings page takes the client, and Load refreshes the token.
    [Collection("App")]
    public class BiginTests
    {
        private readonly App _app;

        public BiginTests(App app)
        {
            _app = app;
        }

        private BiginAddin Loaded(string id)
        {
            var addin = Crm.Create<BiginAddin>(_app, id);
            var tokens = new JObject
            {
                ["access_token"] = "lapsed", ["refresh_token"] = "zoho-refresh-1", ["api_domain"] = "https://www.zohoapis.eu",
                ["token_type"] = "Bearer", ["expires_at"] = DateTimeOffset.UtcNow.AddHours(-1).ToUnixTimeSeconds()
            };
            // As after a sign-in on the settings page, which stores the client with the tokens (the page checks them in the background).
            Crm.Storage(_app, id).SetString("config.json", new JObject { ["Location"] = "eu", ["ClientId"] = "zoho-client-1", ["ClientSecret"] = "zoho-secret-1", ["Tokens"] = tokens.ToString() }.ToString()).Wait();
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Client id"] = "zoho-client-1", ["Client secret"] = "zoho-secret-1" });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        private static SearchParameters ByNumber(string tel) =>
            new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(tel, AreaProvider.Default.FindAreaById(4420)), Count = 20 };

        [Fact]
        public void FindsCallersByNumberAndSearchesByName()
        {
            var addin = Loaded("bigin1");

            var lena = addin.Search(ByNumber("07700 900511")).Result;
            var company = addin.Search(ByNumber("+44 161 496 0500")).Result;
            var skarv = addin.Search(new SearchParameters { Names = new[] { "Skarv" }, Count = 20 }).Result;

            Assert.Equal("Contacts:4150868000001001", Assert.Single(lena).Id);
            Assert.Equal("Skarv Timber", lena[0].CompanyName);
            Assert.Equal("Accounts:4150868000002002", Assert.Single(company).Id);
            Assert.Equal(new[] { "Contacts:4150868000001001", "Contacts:4150868000001003", "Accounts:4150868000002001" }, skarv.Select(r => r.Id).ToArray());
        }

        [Fact]
        public void LogsACallAndShowsItWithNotesAndTasks()
        {
            var addin = Loaded("bigin2");
            var lena = addin.Search(new SearchParameters { EmailAddress = "lena@skarvtimber.example", Count = 5 }).Result.Single();

            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-3), Duration = TimeSpan.FromSeconds(130), Direction = IXRIRIX.Common.CallDirection.Outgoing, Completed = true };
            var logged = addin.DoActivityAction(addin.GetActions(lena).Single(a => a.Action == "CreatePhoneActivity"), call).Result;
            var related = addin.GetRelatedData(lena, lena.Type.RelatedDataRecordTypes.ToArray(), 0, 20).Result.Cast<RelatedDataRecord>().ToList();

            Assert.Contains(related, r => r.Id == logged.Id && r.Title == "Outbound Call on " + call.Start.ToString("g"));
            Assert.Contains(related, r => r.Id == "notes:4150868000003001" && r.Title == "Delivery window");
            Assert.Contains(related, r => r.Id == "tasks:4150868000003101" && r.Title == "Send oak sample");
        }

        [Fact]
        public void AddsContactAtItsCompanyAndSyncs()
        {
            var addin = Loaded("bigin3");
            var last = "Moen" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("Contacts");
            record.SetValue(FieldWellKnownName.FirstName, "Tove");
            record.SetValue(FieldWellKnownName.LastName, last);
            record.SetValue(FieldWellKnownName.CompanyName, "Dyfi Boats");
            record.SetValue(FieldWellKnownName.Email, last + "@example.com");

            var saved = addin.Save(record).Result;
            var ops = Crm.Sync(addin);

            Assert.Equal("Dyfi Boats", saved.CompanyName);
            Assert.Equal(saved.Id, Assert.Single(addin.Search(new SearchParameters { EmailAddress = last + "@example.com", Count = 5 }).Result).Id);
            Assert.Equal(IXRIRIX.Common.CursorOperationType.Reset, ops[0].OperationType);
            Assert.Subset(ops.Skip(1).Select(o => o.AddressBookRecord.Id).ToHashSet(), new[] { saved.Id, "Contacts:4150868000001002", "Accounts:4150868000002001" }.ToHashSet());
        }

        [Fact]
        public void AContactWithoutALastNameIsNotSent()
        {
            var addin = Loaded("bigin4");
            var record = addin.CreateEmptyRecord("Contacts");
            record.SetValue(FieldWellKnownName.FirstName, "Nameless");

            Assert.Equal("A value for 'LastName' is required.", Assert.IsType<ArgumentException>(Crm.Error(() => addin.Save(record).Wait())).Message);
        }
    }
}
