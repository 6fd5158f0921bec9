using System.Collections.Generic;
using System.Linq;
using CrmAddin.Canopy;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Domain.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch01.Tests
{
    // Canopy (CrmAddin.Canopy) against its stand-in (stubs/StubServers/Crm/Canopy.cs). The browser sign-in needs an HTTPS address of the
    // program's web server, which the harness has not, so the tokens of an earlier sign-in are in the storage: the settings
    // page checks them (the stale access token is refreshed), then caller lookup, name search and cached sync.
    [Collection("App")]
    public class CanopyTests
    {
        private readonly App _app;

        public CanopyTests(App app)
        {
            _app = app;
        }

        private CanopyAddin Configured(string id, string refreshToken, out string state)
        {
            var addin = Crm.Create<CanopyAddin>(_app, id);
            var tokens = new JObject { ["access_token"] = "canopy-at-stale", ["refresh_token"] = refreshToken, ["token_type"] = "Bearer" };
            Crm.Storage(_app, id).SetString("config.json", new JObject { ["Version"] = 1, ["ClientId"] = "canopy-app-1", ["ClientSecret"] = "canopy-secret-1", ["OAuthTokens"] = tokens.ToString() }.ToString()).Wait();
            string shown = null;
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Client id"] = "canopy-app-1" }, c =>
            {
                // The page checks the stored sign-in in the background.
                var tip = c.OfType<Tip>().Single();
                if (refreshToken == "canopy-rt-signed-in")
                    App.Until(() => tip.Value == "Connected");
                shown = tip.Value;
            });
            state = shown;
            return addin;
        }

        // A search typed in the address book or a caller's number, in the device's area as the CRM manager asks.
        private SearchParameters Query(string q) => new SearchParametersModel(q).ToSearchParameters(_app.Session.DeviceHub.Area);

        [Fact]
        public void FindsTheCallerAndNamesAndSyncs()
        {
            var addin = Configured("canopy1", "canopy-rt-signed-in", out var state);
            Assert.Equal("Connected", state);
            addin.Load(Crm.Storage(_app, "canopy1")).Wait();

            var caller = addin.Search(Query("020 7946 5102")).Result.Single();
            var whit = addin.Search(Query("Whit")).Result;
            var byMail = addin.Search(Query("hannah@whitlock.example")).Result.Single();
            var synced = Crm.Sync(addin).Select(o => o.AddressBookRecord).ToList();

            Assert.Equal("Whitby Bakery", caller.CompanyName);
            Assert.Equal("Business", caller.Fields.Single(f => f.Descriptor == AddressBookFieldDescriptor.ContactType).Value);
            Assert.Equal(new[] { "Hannah Whitlock", "Samir Whitby" }, whit.Select(r => r.FirstName + " " + r.LastName).OrderBy(n => n));
            Assert.Equal("Leeds", byMail.City);
            Assert.Equal(new[] { "Client/5101", "Client/5102", "Client/5103" }, synced.Select(r => r.Id).OrderBy(i => i));
            Assert.Empty(addin.Search(Query("020 7946 9999")).Result);
        }

        [Fact]
        public void ARevokedSignInShowsNotAuthorizedAndLoadFails()
        {
            var addin = Configured("canopy2", "canopy-rt-revoked", out var state);
            Assert.Equal("Not authorized", state);

            Assert.NotNull(Crm.Error(() => addin.Load(Crm.Storage(_app, "canopy2")).Wait()));
        }
    }
}
