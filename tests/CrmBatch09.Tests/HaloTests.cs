using System;
using System.Linq;
using CrmAddin.Halo;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Localization;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch09.Tests
{
    // Halo (CrmAddin.Halo: HaloITSM, HaloPSA and HaloCRM on one base) against its stand-in (stubs/StubServers/Crm/Halo.cs, data
    // stubs/data/halo.json). The storage holds what an earlier sign-in left (servers, client, refresh token, a lapsed access
    // token), so Load refreshes the token first; then caller lookup, name search, a user's tickets and notes shown in the
    // portal, cached sync.
    [Collection("App")]
    public class HaloTests
    {
        private readonly App _app;

        public HaloTests(App app)
        {
            _app = app;
        }

        private T Loaded<T>(string id, string refresh = "halo-refresh-1") where T : HaloAddinBase
        {
            var addin = Crm.Create<T>(_app, id);
            var tokens = new JObject { ["access_token"] = "lapsed", ["refresh_token"] = refresh, ["token_type"] = "Bearer", ["expires_at"] = DateTimeOffset.UtcNow.AddHours(-1).ToUnixTimeSeconds() };
            var config = new JObject
            {
                ["Version"] = 1, ["AuthServer"] = "https://acme.halopsa.com/auth", ["ResourceServer"] = "https://acme.halopsa.com/api",
                ["ClientId"] = "halo-client-1", ["Tenant"] = "acme", ["Tokens"] = tokens.ToString()
            };
            Crm.Storage(_app, id).SetString("config.json", config.ToString()).Wait();
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsCallerByNumberAndSearchesByName()
        {
            var addin = Loaded<HaloPsaAddin>("halo1");

            var caller = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+44 7700 900311", AreaProvider.Default.FindAreaById(4420)), Count = 20 }).Result;
            var ravi = addin.Search(new SearchParameters { Names = new[] { "ravi" }, Count = 20 }).Result;

            Assert.Equal("User/11", Assert.Single(caller).Id);
            Assert.Equal("Bright Dental/Main Office", caller[0].CompanyName);
            Assert.Equal("User/12", Assert.Single(ravi).Id);
        }

        [Fact]
        public void ShowsAUsersTicketsAndNotesInThePortal()
        {
            var addin = Loaded<HaloAddin>("halo2");
            var olivia = addin.Search(new SearchParameters { Id = "User/11", Count = 1 }).Result.Single();

            var related = addin.GetRelatedData(olivia, olivia.Type.RelatedDataRecordTypes, 0, 20).Result;
            var ticket = related.Single(r => r.Id == "/ticket?id=501");
            addin.DoAction(addin.GetActions(ticket).Single()).Wait();

            Assert.Equal(2, related.Length);
            Assert.Contains("https://acme.halopsa.com/ticket?id=501", _app.Desktop.Opened);
        }

        [Fact]
        public void SyncsEveryEnabledEntity()
        {
            var addin = Loaded<HaloCrmAddin>("halo3");

            var ids = Crm.Sync(addin).Select(o => o.AddressBookRecord.Id).ToList();

            Assert.Subset(ids.ToHashSet(), new[] { "User/11", "User/12", "User/13", "31", "Site/21", "Supplier/41" }.ToHashSet());
        }

        [Fact]
        public void ANameSearchEndsWhenTheServerMatchesMoreThanTheNames()
        {
            var addin = Loaded<HaloPsaAddin>("halo5");

            // Every user's e-mail address holds "example", which the server matches and the name match doesn't.
            var search = addin.Search(new SearchParameters { Names = new[] { "example" }, Count = 1 });

            Assert.True(search.Wait(TimeSpan.FromSeconds(30)), "search still running");
        }

        [Fact]
        public void AnUnknownRefreshTokenFailsTheLoad()
        {
            var error = Crm.Error(() => Loaded<HaloPsaAddin>("halo4", "stale"));

            Assert.Contains("invalid_grant", error.ToString());
        }
    }
}
