using System;
using System.Linq;
using CrmAddin.ZohoRecruit;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch08.Tests
{
    // Zoho Recruit (CrmAddin.ZohoRecruit) against its stand-in (stubs/StubServers/Crm/ZohoRecruit.cs, data stubs/data/zohorecruit.json) and
    // Zoho's sign-in stand-in (ZohoCrm.cs). The storage holds what an earlier sign-in left (EU account, client, refresh token,
    // a lapsed access token), so Load refreshes the token; then search, screen pop, related data, call logging, new candidate, sync.
    [Collection("App")]
    public class ZohoRecruitTests
    {
        private readonly App _app;

        public ZohoRecruitTests(App app)
        {
            _app = app;
        }

        private ZohoRecruitAddin Loaded(string id)
        {
            var addin = Crm.Create<ZohoRecruitAddin>(_app, id);
            var tokens = new JObject
            {
                ["access_token"] = "lapsed", ["refresh_token"] = "zoho-refresh-1", ["api_domain"] = "https://www.zohoapis.eu",
                ["token_type"] = "Bearer", ["expires_at"] = DateTimeOffset.UtcNow.AddHours(-1).ToUnixTimeSeconds()
            };
            var config = new JObject
            {
                ["Version"] = 2, ["Location"] = "eu", ["ClientId"] = "zoho-client-1", ["ClientSecret"] = "zoho-secret-1", ["Tokens"] = tokens.ToString(),
                ["EnabledModuleNames"] = new JArray("Candidates", "Contacts", "Clients")
            };
            Crm.Storage(_app, id).SetString("config.json", config.ToString()).Wait();
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        private static SearchParameters ByNumber(string tel) =>
            new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(tel, AreaProvider.Default.FindAreaById(4420)), Count = 20 };

        private static SearchParameters ByWord(string word) => new SearchParameters { Others = new[] { word }, Count = 20 };

        [Fact]
        public void FindsCallerByNumberAndSearchesByWord()
        {
            var addin = Loaded("zrecruit1");

            var caller = addin.Search(ByNumber("+44 7700 900123")).Result;
            var client = addin.Search(ByNumber("+44 161 496 0300")).Result;
            var harbour = addin.Search(ByWord("harbour")).Result;

            Assert.Equal("7000000011001", Assert.Single(caller).Id);
            Assert.Equal("Fjord Logistics", caller[0].CompanyName);
            Assert.Equal("Clients", Assert.Single(client).Type.Id);
            Assert.Equal(new[] { "Clients", "Contacts" }, harbour.Select(r => r.Type.Id).ToArray());
            Assert.Equal("Harbour Hiring", harbour[1].CompanyName);
        }

        [Fact]
        public void ShowsCandidateWithItsNotesAndLogsACall()
        {
            var addin = Loaded("zrecruit2");
            var nora = addin.Search(ByWord("nora")).Result.Single();
            var types = nora.Type.RelatedDataRecordTypes.Where(t => t.Id == "Notes" || t.Id == "To_Dos").ToArray();

            addin.DoAction(addin.GetActions(nora).First(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-2), Duration = TimeSpan.FromSeconds(125), Direction = IXRIRIX.Common.CallDirection.Incoming };
            var logged = addin.DoActivityAction(addin.GetActions(nora).First(a => a.Action == "CreatePhoneActivity"), call).Result;
            var related = addin.GetRelatedData(nora, types, 0, 20).Result;

            Assert.Contains(_app.Desktop.Opened, u => u == "https://recruit.zoho.eu/recruit/org80004321/EntityInfo.do?module=Candidates&id=7000000011001");
            Assert.Contains(related, r => r.Id == "7000000014001");
            Assert.Contains(related, r => r.Id.Contains("id=" + logged.Id + "&module=Calls"));
        }

        [Fact]
        public void AddsCandidateAndSyncs()
        {
            var addin = Loaded("zrecruit3");
            var last = "Grant" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("Candidates");
            record.SetValue(FieldWellKnownName.ContactName, "Paula " + last);

            var saved = addin.Save(record).Result;
            var ids = Crm.Sync(addin).Select(o => o.AddressBookRecord?.Id).ToList();

            Assert.Equal(saved.Id, Assert.Single(addin.Search(ByWord(last)).Result).Id);
            Assert.Subset(ids.ToHashSet(), new[] { saved.Id, "7000000011002", "7000000012001", "7000000013001" }.ToHashSet());
        }

        [Fact]
        public void ACandidateWithoutANameIsNotSent()
        {
            var addin = Loaded("zrecruit4");
            var record = addin.CreateEmptyRecord("Candidates");
            record.SetValue(FieldWellKnownName.Email, "nameless@example.com");

            var error = Crm.Error(() => addin.Save(record).Wait());

            Assert.Equal("Last name is required", Assert.IsType<ArgumentException>(error).Message);
        }
    }
}
