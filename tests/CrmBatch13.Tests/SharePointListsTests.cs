using System.Collections.Generic;
using System.Linq;
using System.Text;
using CrmAddin.SharePointLists;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch13.Tests
{
    // Microsoft Lists (CrmAddin.SharePointLists) against the Graph stand-in (stubs/StubServers/Crm/SharePointLists.cs, data
    // stubs/data/sharepointlists.json). The Microsoft sign-in is the MSAL token cache in the settings, as for CrmAddin.GraphContacts: the
    // settings page then lists the sites, the site's lists and the list's columns, and the user maps the columns to fields.
    [Collection("App")]
    public class SharePointListsTests
    {
        private const string ClientId = "7e8f9a0b-1c2d-4e3f-8a4b-5c6d7e8f9a0b";
        private const string ListUrl = "https://contoso.sharepoint.com/sites/sales/Lists/Customers";
        private readonly App _app;

        public SharePointListsTests(App app)
        {
            _app = app;
        }

        // Signs in, waits for the page to list the Customers list's columns, maps them and saves; returns what the page said.
        private string Configure(SharePointListsAddin addin, string token)
        {
            Crm.Storage(_app, addin.Id).SetString("config.json", new JObject
            {
                ["ClientId"] = ClientId, ["OAuthTokens"] = Encoding.UTF8.GetBytes(MsalTokenCache.For(ClientId, token, "sites.read.all"))
            }.ToString()).Wait();
            var said = "";
            Crm.Configure(_app, addin, new Dictionary<string, string>(), c =>
            {
                var state = c.OfType<Tip>().Single();
                var map = c.OfType<FieldMap>().Single();
                App.Until(() => map.DatabaseColumns.Contains("Business Phone") && map.Enabled || state.Value.StartsWith("Could not") || state.Value.StartsWith("Error"));
                foreach (var (field, column) in new[] { ("Contact Name", "Full name"), ("Company Name", "Company"), ("Phone", "Business Phone"), ("Email", "Email"), ("City", "City"), ("Notes", "Notes") })
                    map.Mappings.Single(m => m.DescriptorName == field).ColumnName = column;
                said = state.Value;
            });
            return said;
        }

        private SharePointListsAddin Loaded(string id)
        {
            var addin = Crm.Create<SharePointListsAddin>(_app, id);
            Assert.Equal("Authorized as alice@contoso.example.", Configure(addin, "graph-alice"));
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void SyncsTheListItemsAndShowsOne()
        {
            var addin = Loaded("splists1");

            var records = Crm.Sync(addin).Select(o => o.AddressBookRecord).ToList();
            var nora = records.Single(r => r.TelephoneNumbers.Contains("020 7946 0111"));
            addin.DoAction(addin.GetActions(nora).Single(a => a.Action == "ShowRecordInEditMode")).Wait();

            Assert.Equal(new[] { "Ian Tate", "Nora Quinn", "Olga Berg" }, records.Select(r => r.ContactName).OrderBy(n => n));
            Assert.Equal("Harbour Freight Ltd", nora.CompanyName);
            Assert.Equal("London", nora.City);
            Assert.Equal("Prefers email before noon", nora.Notes.Trim());
            Assert.Contains(ListUrl + "/EditForm.aspx?ID=1&env=WebViewList", _app.Desktop.Opened);
        }

        [Fact]
        public void SyncsEverythingAgainWhenAskedFromTheBeginning()
        {
            var addin = Loaded("splists2");

            var first = Crm.Sync(addin).Count;
            var again = Crm.Sync(addin).Count;

            Assert.Equal(3, first);
            Assert.Equal(3, again);
        }

        [Fact]
        public void ASignInTheServerRefusesIsShownOnTheSettingsPage()
        {
            var addin = Crm.Create<SharePointListsAddin>(_app, "splists3");

            Assert.StartsWith("Could not retrieve sites:", Configure(addin, "graph-lapsed"));
        }
    }
}
