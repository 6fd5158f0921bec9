using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.QuickBooksOnline;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.OAuth;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch09.Tests
{
    // QuickBooks Online (CrmAddin.QuickBooksOnline) against its stand-in (stubs/StubServers/Crm/QuickBooksOnline.cs). The sign-in goes through
    // Intuit's page and a fixed callback, so the tokens of an earlier sign-in are in the storage (the stale access token is
    // refreshed): cached sync of customers and vendors, show, a new customer, a refused duplicate name. The sign-in on the
    // settings page runs with a stand-in for the browser on Intuit's page.
    [Collection("App")]
    public class QuickBooksOnlineTests
    {
        private readonly App _app;

        public QuickBooksOnlineTests(App app)
        {
            _app = app;
        }

        private QuickBooksOnlineAddin Loaded(string id)
        {
            var addin = Crm.Create<QuickBooksOnlineAddin>(_app, id);
            var tokens = new JObject { ["access_token"] = "qbo-at-stale", ["refresh_token"] = "qbo-rt-signed-in" };
            Crm.Storage(_app, id).SetString("config.json", new JObject { ["Version"] = 1, ["Sandbox"] = false, ["CompanyId"] = "9130350000001", ["OAuthTokens"] = tokens.ToString() }.ToString()).Wait();
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        // The browser on Intuit's sign-in page: notes each page it is sent to and, as Intuit does once the user agrees, comes
        // back to the redirect address with a code, the state that the page was asked with and the company's realm id.
        private class IntuitSignInPage : DefaultOAuthProvider
        {
            public readonly List<string[]> States = new List<string[]>();

            protected override Task<OAuthFormWithFormResult> InnerPerformOAuthWithForm(string addinName, ImageSet addinIcon, string uri, string redirectUri)
            {
                var states = new Uri(uri).Query.TrimStart('?').Split('&').Where(p => p.StartsWith("state=")).Select(p => Uri.UnescapeDataString(p.Substring(6))).ToArray();
                States.Add(states);
                return Task.FromResult(new OAuthFormWithFormResult(new Uri(redirectUri + "?code=qbo-code-1&state=" + Uri.EscapeDataString(states.First()) + "&realmId=9130350000001")));
            }
        }

        [Fact]
        public void SignsInTwiceOnTheSettingsPageEachTimeWithAStateOfItsOwn()
        {
            var addin = Crm.Create<QuickBooksOnlineAddin>(_app, "qboc");
            var config = addin.CreateConfiguration();
            config.LoadConfig(Crm.Storage(_app, "qboc")).Wait();
            var tip = config.Controls.OfType<Tip>().Single();
            var page = new IntuitSignInPage();
            var browser = OAuthProvider.Default;
            var shown = new List<string>();
            OAuthProvider.Initialize(page);
            try
            {
                for (var i = 0; i < 2; i++)
                {
                    tip.Value = "";
                    config.Controls.OfType<Button>().Single(b => b.Label == "Authorize...").OnClick();
                    App.Until(() => !string.IsNullOrEmpty(tip.Value) && tip.Value != "Not authorized");
                    shown.Add(tip.Value);
                }
            }
            finally
            {
                OAuthProvider.Initialize(browser);
            }

            Assert.Equal(new[] { "Authorized", "Authorized" }, shown);
            Assert.All(page.States, s => Assert.Single(s));
            Assert.NotEqual(page.States[0][0], page.States[1][0]);
        }

        [Fact]
        public void SyncsCustomersAndVendorsAndShowsOne()
        {
            var addin = Loaded("qboa");

            var synced = Crm.Sync(addin).Select(o => o.AddressBookRecord).ToList();
            var norton = synced.Single(r => r.ContactName == "Norton Lumber and Building Materials");
            addin.DoAction(addin.GetActions(norton).Single(a => a.Action == "ShowRecord")).Wait();
            var amy = synced.Single(r => r.ContactName == "Amy's Bird Sanctuary");

            Assert.True(new[] { "Amy's Bird Sanctuary", "Bill's Windsurf Shop", "Cool Cars" }.All(n => synced.Any(r => r.Type.Id == "Customer" && r.ContactName == n)));
            Assert.Equal(2, synced.Count(r => r.Type.Id == "Vendor"));
            Assert.Equal("Bayshore", amy.City);
            Assert.Equal("(650) 555-3311", amy.GetValue<string>(AddressBookFieldDescriptor.Phone));
            Assert.Contains("https://qbo.intuit.com/app/vendordetail?nameId=57", _app.Desktop.Opened);
        }

        [Fact]
        public void AddsACustomerAndRefusesADuplicateName()
        {
            var addin = Loaded("qbob");
            var customer = addin.CreateEmptyRecord("Customer");
            var name = "Dukes Basketball Camp " + new Random().Next(1000, 9999);
            customer.SetValue(FieldWellKnownName.ContactName, name);
            customer.SetValue(FieldWellKnownName.City, "Sunnyvale");
            var saved = addin.Save(customer).Result;
            var synced = Crm.Sync(addin).Select(o => o.AddressBookRecord).ToList();

            var again = addin.CreateEmptyRecord("Customer");
            again.SetValue(FieldWellKnownName.ContactName, "Cool Cars");
            var error = Crm.Error(() => addin.Save(again).Wait());

            Assert.StartsWith("Customer/", saved.Id);
            Assert.Equal("Sunnyvale", synced.Single(r => r.ContactName == name).City);
            Assert.Equal("Duplicate Name Exists Error", error.Message);
        }
    }
}
