using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.BusinessCentral;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch13.Tests
{
    // Business Central (CrmAddin.BusinessCentral) on premises against its stand-in (stubs/StubServers/Crm/BusinessCentral.cs, data
    // stubs/data/businesscentral.json): the settings page lists the companies with the user's access key, then caller
    // lookup by number, search by name and a record link, a customer's sales orders, a new customer, the cached sync and
    // a wrong access key (refused on the settings page too).
    [Collection("App")]
    public class BusinessCentralTests
    {
        private const string Server = "https://bc.acme.example/BC";
        private readonly App _app;

        public BusinessCentralTests(App app)
        {
            _app = app;
        }

        // The settings page on premises with the given access key: "List tenants" is clicked, then the companies list is read.
        private BusinessCentralAddin Configured(string id, string key, Action<OptionList> companies)
        {
            var addin = Crm.Create<BusinessCentralAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Username"] = "ADMIN", ["Access key / password"] = key, ["API URL"] = Server }, c =>
            {
                Crm.Control<OptionButton>(c, "On-premises (network credentials)").Selected = true;
                c.OfType<TextBox>().Last(t => t.Label == "App URL").Value = Server;
                Crm.Control<Button>(c, "List tenants").OnClick();
                companies(Crm.Control<OptionList>(c, "Companies"));
            });
            return addin;
        }

        private BusinessCentralAddin Loaded(string id)
        {
            var addin = Configured(id, "bc-key-1", companies =>
            {
                App.Until(() => companies.Items.Count == 1);
                companies.SelectedIndices = new[] { 0 };
            });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsTheCallerByNumberOrNameAndLinksToTheRecord()
        {
            var addin = Loaded("bc1");

            var caller = addin.Search(Lookup.ByNumber("07700 900111")).Result.Single();
            var customer = addin.Search(Lookup.ByNumber("020 7946 0100")).Result.Single();
            var noras = addin.Search(Lookup.ByName("Nora")).Result;
            addin.DoAction(addin.GetActions(caller).Single()).Wait();

            Assert.Equal("contacts/CT100/c3000000-0000-4000-8000-000000000100", caller.Id);
            Assert.Equal("Harbour Freight Ltd", caller.CompanyName);
            Assert.Equal("customers/10000/a1000000-0000-4000-8000-000000010000", customer.Id);
            Assert.Equal(new[] { "Nora Quinn", "Nora Sutton" }, noras.Select(r => r.GetValue<string>(FieldWellKnownName.ContactName)).OrderBy(n => n));
            Assert.Empty(addin.Search(Lookup.ByNumber("020 7946 0999")).Result);
            Assert.Contains(Server + "?company=CRONUS%20UK%20Ltd.&page=5050&dc=0&bookmark=5050%3BuhMAAAJ7BUMAVAAxADAAMAA%3D", _app.Desktop.Opened);
        }

        [Fact]
        public void ListsACustomersSalesOrders()
        {
            var addin = Loaded("bc2");
            var customer = addin.Search(Lookup.ByName("Harbour")).Result.Single(r => r.Type.Id == "customers");

            var orders = addin.GetRelatedData(customer, customer.Type.RelatedDataRecordTypes, 0, 10).Result.Cast<RelatedDataRecord>().ToArray();

            Assert.Equal(new[] { new DateTime(2026, 11, 2), new DateTime(2026, 11, 20) }, orders.Select(o => o.DateTimeUtc).OrderBy(d => d));
            Assert.All(orders, o => Assert.Equal("Harbour Freight Ltd", o.Title));
        }

        [Fact]
        public void AddsACustomerWhenItHasAName()
        {
            var addin = Loaded("bc3");
            var name = "Lowe Logistics " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("customers");
            record.SetValue(FieldWellKnownName.Phone, "0113 496 0777");
            var nameless = Crm.Error(() => addin.Save(record).Wait());
            record.SetValue(FieldWellKnownName.CompanyName, name);

            var saved = addin.Save(record).Result;

            Assert.Equal("The Company field requires a value.", nameless.Message);
            Assert.StartsWith("customers/", saved.Id);
            Assert.Equal(saved.Id, addin.Search(Lookup.ByName(name)).Result.Single().Id);
        }

        [Fact]
        public void SyncsCustomersVendorsAndContacts()
        {
            var addin = Loaded("bc4");

            var names = Crm.Sync(addin).Select(o => o.AddressBookRecord.GetValue<string>(FieldWellKnownName.ContactName) ?? o.AddressBookRecord.CompanyName).ToList();

            Assert.Subset(names.ToHashSet(), new[] { "Harbour Freight Ltd", "Kestrel & Sons", "Northwind Paper Co", "Nora Quinn", "Nora Sutton" }.ToHashSet());
        }

        [Fact]
        public void AWrongAccessKeyIsRefused()
        {
            var addin = Crm.Create<BusinessCentralAddin>(_app, "bc5");
            var settings = new JObject
            {
                ["OnPremiseAuth"] = true, ["Username"] = "ADMIN", ["AccessKey"] = "wrong", ["OnPremiseBaseUrl"] = Server, ["OnPremiseBaseApiUrl"] = Server,
                ["CompanyId"] = "7c1a2b3c-0000-4000-8000-000000000001", ["CompanyName"] = "CRONUS UK Ltd.", ["Version"] = 1, ["EnabledRecordTypeNames"] = new JArray("Contacts", "Customers", "Vendors"),
            };
            Crm.Storage(_app, "bc5").SetString("config.json", settings.ToString()).Wait();
            addin.Load(Crm.Storage(_app, "bc5")).Wait();

            var error = Crm.Error(() => addin.Search(Lookup.ByName("Nora")).Wait());

            Assert.Contains("rejected the client credentials", error.Message);
        }

        [Fact]
        public void ARefusedKeyIsShownInTheCompanyList()
        {
            Configured("bc6", "wrong", companies =>
            {
                App.Until(() => companies.Text != null);
                Assert.StartsWith("Failed to get companies", companies.Text);
            });
        }
    }
}
