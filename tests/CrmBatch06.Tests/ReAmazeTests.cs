using System;
using System.Linq;
using CrmAddin.ReAmaze;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch06.Tests
{
    // Re:amaze (CrmAddin.ReAmaze) against its stand-in (stubs/StubServers/Crm/ReAmaze.cs, data stubs/data/reamaze.json): contacts by
    // number (also through their other identities) and name, new contact, sync.
    [Collection("App")]
    public class ReAmazeTests
    {
        private readonly App _app;

        public ReAmazeTests(App app)
        {
            _app = app;
        }

        private ReAmazeAddin Addin(string id, string token = "ra-token-1")
        {
            var addin = Crm.Create<ReAmazeAddin>(_app, id, ("Subdomain", "acme"), ("Login e-mail", "agent@acme.example"), ("API token", token));
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsCallerByNumberAndSearchesByName()
        {
            var addin = Addin("reamaze1");

            var caller = addin.Search(Crm.ByNumber("+44 20 7946 0501")).Result;
            var holm = addin.Search(Crm.ByName("holm")).Result;

            Assert.Equal("Anna Holm", Assert.Single(caller).ContactName);
            Assert.Contains("anna.holm@home.example", caller[0].EmailAddresses);
            Assert.Equal(new[] { "Anna Holm", "Cara Holmes" }, holm.Select(r => r.ContactName));
        }

        [Fact]
        public void AddsContactAndSyncs()
        {
            var addin = Addin("reamaze2");
            var name = "Gina Grant" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("Contact");
            record.SetValue(FieldWellKnownName.ContactName, name);
            record.SetValue(FieldWellKnownName.Phone, "+44 7700 900599");

            var saved = addin.Save(record).Result;
            var names = Crm.Sync(addin).Select(o => o.AddressBookRecord?.ContactName).ToList();

            Assert.Equal(name, saved.ContactName);
            Assert.Subset(names.ToHashSet(), new[] { name, "Anna Holm", "Ben Carter", "Cara Holmes" }.ToHashSet());
        }

        [Fact]
        public void AWrongTokenIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Addin("reamaze3", "wrong"));

            Assert.Equal("Please check the api token you have configured.", error.Message);
        }
    }
}
