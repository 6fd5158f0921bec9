using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Freshsales;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch05.Tests
{
    // Freshsales (CrmAddin.Freshsales) against its stand-in (stubs/StubServers/Crm/Freshsales.cs, data stubs/data/freshsales.json):
    // contacts and accounts by number and name, screen pop, call logged (and shown), new contact tied to its account, sync.
    [Collection("App")]
    public class FreshsalesTests
    {
        private readonly App _app;

        public FreshsalesTests(App app)
        {
            _app = app;
        }

        private FreshsalesAddin Addin(string id, string key = "fs-key-1")
        {
            var addin = Crm.Create<FreshsalesAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["API key"] = key, ["Bundle alias"] = "acme" });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsCallerByNumberAndSearchesByName()
        {
            var addin = Addin("freshsales1");

            var caller = addin.Search(Crm.ByNumber("+44 20 7946 0101", 4420)).Result;
            var account = addin.Search(Crm.ByNumber("+44 20 7946 0100", 4420)).Result;
            var holm = addin.Search(Crm.ByName("holm")).Result;

            Assert.Equal("contacts/200", Assert.Single(caller).Id);
            Assert.Equal("Northwind Traders", caller[0].CompanyName);
            Assert.Equal("sales_accounts/100", Assert.Single(account).Id);
            Assert.Equal(new[] { "contacts/200", "contacts/202" }, holm.Select(r => r.Id));
        }

        [Fact]
        public void ShowsRecordAndLogsACall()
        {
            var addin = Addin("freshsales2");
            var anna = addin.Search(Crm.ByName("anna")).Result.Single();

            addin.DoAction(addin.GetActions(anna).First(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-4), Duration = TimeSpan.FromMinutes(4), Direction = IXRIRIX.Common.CallDirection.Outgoing, Completed = true };
            var logged = addin.DoActivityAction(addin.GetActions(anna).First(a => a.Action == "CreatePhoneActivityAndShow"), call).Result;

            Assert.Equal("Contact|contacts/200?tab=conversations", logged.Id);
            Assert.Contains("https://acme.freshsales.io/contacts/200", _app.Desktop.Opened);
            Assert.Contains("https://acme.freshsales.io/contacts/200?tab=conversations", _app.Desktop.Opened);
        }

        [Fact]
        public void AddsContactToItsAccountAndSyncs()
        {
            var addin = Addin("freshsales3");
            var name = "Grant" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("contacts");
            record.SetValue(FieldWellKnownName.FirstName, "Gina");
            record.SetValue(FieldWellKnownName.LastName, name);
            record.SetValue(FieldWellKnownName.CompanyName, "Contoso Ltd");

            var unsavedShow = addin.GetActions(record).Single(a => a.Action == "ShowRecord");
            var saved = addin.Save(record).Result;
            var ids = Crm.Sync(addin).Select(o => o.AddressBookRecord?.Id).ToList();

            Assert.Null(unsavedShow.Url);
            Assert.Equal("Contoso Ltd", saved.CompanyName);
            Assert.Equal(saved.Id, Assert.Single(addin.Search(Crm.ByName(name)).Result).Id);
            Assert.Subset(ids.ToHashSet(), new[] { saved.Id, "contacts/200", "contacts/201", "sales_accounts/100", "sales_accounts/101" }.ToHashSet());
        }

        [Fact]
        public void AWrongApiKeyIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Addin("freshsales4", "wrong"));

            Assert.Equal("Incorrect or expired API key", error.Message);
        }
    }
}
