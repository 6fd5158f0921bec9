using System;
using System.Linq;
using Autofac;
using CrmAddin.ZohoCreator;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch03.Tests
{
    // Zoho Creator (CrmAddin.ZohoCreator) against its stand-in (stubs/StubServers/Crm/ZohoCreator.cs, data stubs/data/zohocreator.json):
    // an install whose settings page has signed in and picked application, form and report (as it saves them to the
    // add-in's storage, the access token expired), loaded; caller lookup, name search, show, a new record, cached sync.
    [Collection("App")]
    public class ZohoCreatorTests
    {
        private readonly App _app;

        public ZohoCreatorTests(App app)
        {
            _app = app;
        }

        private ZohoCreatorAddin Addin(string id, string refreshToken)
        {
            var storage = Crm.Storage(_app, id);
            var settings = new JObject
            {
                ["ClientId"] = "1000.ZCCLIENT",
                ["ClientSecret"] = "zc-secret",
                ["OAuthTokens"] = "{\"access_token\":\"zc-at-old\",\"refresh_token\":\"" + refreshToken + "\",\"expires_at\":1}",
                ["BaseUrl"] = "https://creator.zoho.com/api/v2.1/",
                ["AccountOwnerName"] = "acmeops",
                ["AppLinkName"] = "field-contacts",
                ["FormLinkName"] = "Customer",
                ["ReportLinkName"] = "All_Customers",
            };
            storage.SetString("config.json", settings.ToString()).Wait();
            var addin = (ZohoCreatorAddin)_app.Scope.Resolve<ICrmAddinFactory>().CreateCrmAddin(typeof(ZohoCreatorAddin), id);
            addin.Load(storage).Wait();
            return addin;
        }

        [Fact]
        public void FindsTheCallerSearchesByNameAndShowsTheRecord()
        {
            var addin = Addin("zohocreator1", "zc-refresh-1");

            var caller = addin.Search(Crm.ByNumber("020 7946 0103")).Result;
            var blakes = addin.Search(Crm.ByName("blake")).Result;
            addin.DoAction(addin.GetActions(caller.Single()).Single()).Wait();

            Assert.Equal("Priya Shah", caller.Single().ContactName);
            Assert.Equal("Leeds", caller.Single().City);
            Assert.Equal(new[] { "Nora Blake", "Owen Blake" }, blakes.Select(r => r.ContactName).OrderBy(n => n));
            Assert.Empty(addin.Search(Crm.ByNumber("020 7946 0199")).Result);
            Assert.Contains("https://creator.zoho.com/acmeops/field-contacts/#Report:All_Customers?ID=3961000000011003", _app.Desktop.Opened);
        }

        [Fact]
        public void AddsARecordThatTheSyncThenLists()
        {
            var addin = Addin("zohocreator2", "zc-refresh-2");
            var record = addin.CreateEmptyRecord(addin.RecordTypes.Single().Id);
            record.SetValue(FieldWellKnownName.FirstName, "Quinn");
            record.SetValue(FieldWellKnownName.LastName, "Hale");
            record.SetValue(FieldWellKnownName.Email, "quinn@hale.example");

            var saved = addin.Save(record).Result;
            var records = Crm.Sync(addin);

            Assert.Equal("Quinn Hale", saved.ContactName);
            Assert.Contains(records, r => r.ContactName == "Quinn Hale" && r.Id == saved.Id);
            Assert.Contains(records, r => r.ContactName == "Nora Blake");
        }

        [Fact]
        public void ARevokedSignInFailsTheLoad()
        {
            var e = Crm.Inner(Assert.ThrowsAny<Exception>(() => Addin("zohocreator3", "zc-refresh-revoked")));

            Assert.Contains("Authorization Failure", e.Message);
        }
    }
}
