using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.ZohoDesk;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch08.Tests
{
    // Zoho Desk (CrmAddin.ZohoDesk) against its stand-in (stubs/StubServers/Crm/ZohoDesk.cs, data stubs/data/zohodesk.json) and Zoho's
    // sign-in stand-in (ZohoCrm.cs). The storage holds what an earlier sign-in left (EU account, a lapsed access token);
    // the settings page takes the client and the call-log department, then Load refreshes the token.
    [Collection("App")]
    public class ZohoDeskTests
    {
        private readonly App _app;

        public ZohoDeskTests(App app)
        {
            _app = app;
        }

        private ZohoDeskAddin Loaded(string id, string secret = "zoho-secret-1")
        {
            var addin = Crm.Create<ZohoDeskAddin>(_app, id);
            var tokens = new JObject { ["access_token"] = "lapsed", ["refresh_token"] = "zoho-refresh-1", ["token_type"] = "Bearer", ["expires_at"] = DateTimeOffset.UtcNow.AddHours(-1).ToUnixTimeSeconds() };
            Crm.Storage(_app, id).SetString("config.json", new JObject { ["Location"] = "eu", ["Tokens"] = tokens.ToString() }.ToString()).Wait();
            Crm.Configure(_app, addin, new Dictionary<string, string>
            {
                ["Client id"] = "zoho-client-1", ["Client secret"] = secret, ["Department id for automatic call logs"] = "9100000000002"
            });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        private static SearchParameters ByNumber(string tel) =>
            new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(tel, AreaProvider.Default.FindAreaById(4420)), Count = 20 };

        [Fact]
        public void FindsCallerByNumberAndSearchesByName()
        {
            var addin = Loaded("zdesk1");

            var mobile = addin.Search(ByNumber("+44 7700 900811")).Result;
            var account = addin.Search(ByNumber("+44 161 496 0800")).Result;
            var harbour = addin.Search(new SearchParameters { Names = new[] { "harbour" }, Count = 20 }).Result;

            Assert.Equal("Holt", Assert.Single(mobile).LastName);
            Assert.Equal("Fjord Trade", mobile[0].CompanyName);
            Assert.Equal("accounts", Assert.Single(account).Type.Id);
            Assert.Equal(new[] { "accounts|9300000000002", "contacts|9200000000003" }, harbour.Select(r => string.Join("|", r.Id.Split('|').Take(2))).ToArray());
        }

        [Fact]
        public void ShowsContactWithItsTicketsAndLogsACall()
        {
            var addin = Loaded("zdesk2");
            var maren = addin.Search(new SearchParameters { EmailAddress = "maren.holt@fjordtrade.example", Count = 5 }).Result.Single();

            addin.DoAction(addin.GetActions(maren).First(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-3), Duration = TimeSpan.FromSeconds(95), Direction = IXRIRIX.Common.CallDirection.Outgoing, Completed = true };
            var logged = addin.DoActivityAction(addin.GetActions(maren).First(a => a.Action == "CreatePhoneActivity"), call).Result;
            var related = addin.GetRelatedData(maren, maren.Type.RelatedDataRecordTypes.ToArray(), 0, 20).Result;

            Assert.Contains(_app.Desktop.Opened, u => u == "https://desk.zoho.eu/support/acme/ShowHomePage.do#Contacts/dv/9200000000001");
            Assert.StartsWith("calls|97", logged.Id);
            Assert.Contains(related, r => r.Id.EndsWith("#Cases/dv/9400000000001"));
            Assert.Contains(related, r => r.Id == "9600000000001");
        }

        [Fact]
        public void AddsContactWithNewAccountAndSyncs()
        {
            var addin = Loaded("zdesk3");
            var last = "Berg" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("contacts");
            record.SetValue(FieldWellKnownName.FirstName, "Siri");
            record.SetValue(FieldWellKnownName.LastName, last);
            record.SetValue(FieldWellKnownName.CompanyName, last + " Shipping");

            var saved = addin.Save(record).Result;
            var ids = Crm.Sync(addin).Select(o => o.AddressBookRecord.Id).ToList();

            Assert.Equal(last + " Shipping", Assert.Single(addin.Search(new SearchParameters { Names = new[] { last }, Count = 5 }).Result, r => r.Type.Id == "contacts").CompanyName);
            Assert.Contains(saved.Id, ids);
            Assert.Contains(ids, i => i.StartsWith("accounts|9300000000001|"));
        }

        [Fact]
        public void AWrongClientSecretStopsLoad()
        {
            var error = Crm.Error(() => Loaded("zdesk4", "wrong"));

            Assert.Equal("The OAuth Token you provided is invalid.", Assert.IsType<CrmAddin.ZohoDesk.Api.ZohoDeskException>(error).Message);
        }
    }
}
