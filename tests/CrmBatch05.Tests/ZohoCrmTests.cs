using System;
using System.Linq;
using CrmAddin.ZohoCrm;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch05.Tests
{
    // Zoho CRM (CrmAddin.ZohoCrm) against its stand-ins (stubs/StubServers/Crm/ZohoCrm.cs, data stubs/data/zohocrm.json). The add-in's
    // storage holds what an earlier sign-in left (EU account, client, refresh token, a lapsed access token), so Load refreshes the
    // token at the sign-in stand-in; then search, screen pop, related data, call logging, new contact, cached sync.
    [Collection("App")]
    public class ZohoCrmTests
    {
        private readonly App _app;

        public ZohoCrmTests(App app)
        {
            _app = app;
        }

        private ZohoCrmAddin Loaded(string id, string secret = "zoho-secret-1")
        {
            var addin = Crm.Create<ZohoCrmAddin>(_app, id);
            var tokens = new JObject
            {
                ["access_token"] = "lapsed", ["refresh_token"] = "zoho-refresh-1", ["api_domain"] = "https://www.zohoapis.eu",
                ["token_type"] = "Bearer", ["expires_at"] = DateTimeOffset.UtcNow.AddHours(-1).ToUnixTimeSeconds()
            };
            var config = new JObject { ["Version"] = 2, ["Location"] = "eu", ["ClientId"] = "zoho-client-1", ["ClientSecret"] = secret, ["Tokens"] = tokens.ToString() };
            Crm.Storage(_app, id).SetString("config.json", config.ToString()).Wait();
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsCallerByNumberAndSearchesByName()
        {
            var addin = Loaded("zoho1");

            var caller = addin.Search(Crm.ByNumber("+1 212 555 0199", 1212)).Result;
            var holm = addin.Search(Crm.ByName("holm")).Result;
            var lopez = addin.Search(Crm.ByName("lopez")).Result;

            Assert.Equal("5725767000000012001", Assert.Single(caller).Id);
            Assert.Equal("Northwind Traders", caller[0].CompanyName);
            Assert.Equal("Lars Holm", Assert.Single(holm).ContactName);
            Assert.Equal("Leads", Assert.Single(lopez).Type.Id);
        }

        [Fact]
        public void ShowsContactWithItsNotesAndLogsACall()
        {
            var addin = Loaded("zoho2");
            var anna = addin.Search(Crm.ByName("anna")).Result.Single();
            var types = anna.Type.RelatedDataRecordTypes.Where(t => t.Id == "Notes" || t.Id == "Activities_History").ToArray();

            addin.DoAction(addin.GetActions(anna).First(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-2), Duration = TimeSpan.FromMinutes(2), Direction = IXRIRIX.Common.CallDirection.Incoming };
            var logged = addin.DoActivityAction(addin.GetActions(anna).First(a => a.Action == "CreatePhoneActivity"), call).Result;
            var related = addin.GetRelatedData(anna, types, 0, 20).Result;

            Assert.Contains(_app.Desktop.Opened, u => u.StartsWith("https://crm.zoho.eu/crm/org70001234/") && u.Contains("5725767000000012001"));
            Assert.Contains(related, r => r.Id.EndsWith("5725767000000014001"));
            Assert.Contains(related, r => r.Id.EndsWith(logged.Id));
        }

        [Fact]
        public void AddsContactAndSyncs()
        {
            var addin = Loaded("zoho3");
            var last = "Grant" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("Contacts");
            record.SetValue(FieldWellKnownName.ContactName, "Paula " + last);

            var saved = addin.Save(record).Result;
            var ids = Crm.Sync(addin).Select(o => o.AddressBookRecord?.Id).ToList();

            Assert.Equal(saved.Id, Assert.Single(addin.Search(Crm.ByName(last)).Result).Id);
            Assert.Subset(ids.ToHashSet(), new[] { saved.Id, "5725767000000011001", "5725767000000012002", "5725767000000013001" }.ToHashSet());
        }

        [Fact]
        public void ARefusedClientFailsTheLoad()
        {
            var error = Crm.Error(() => Loaded("zoho4", "wrong"));

            Assert.Contains("401", Assert.IsType<System.Net.Http.HttpRequestException>(error).Message);
        }
    }
}
