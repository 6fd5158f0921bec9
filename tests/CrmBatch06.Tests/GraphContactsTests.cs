using System;
using System.Linq;
using System.Text;
using System.Threading;
using Autofac;
using CrmAddin.GraphContacts;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Storage;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch06.Tests
{
    // Microsoft Outlook People (CrmAddin.GraphContacts) against the Graph stand-in (stubs/StubServers/Crm/GraphContacts.cs, data
    // stubs/data/graph.json). The Microsoft sign-in is the MSAL token cache that the add-in keeps in its settings: the
    // test puts a signed-in account there, then the user ticks the contact folder on the settings page and saves.
    [Collection("App")]
    public class GraphContactsTests
    {
        private const string ClientId = "0c1d2e3f-4a5b-4c6d-8e7f-901a2b3c4d5e";
        private readonly App _app;

        public GraphContactsTests(App app)
        {
            _app = app;
        }

        // Signs in (token cache in the settings), opens the settings page, waits for its sign-in check, ticks the
        // Contacts folder, saves; returns the add-in and what the page said.
        private (GraphContactsAddin Addin, string State) Addin(string id, string token = "graph-alice")
        {
            var factory = _app.Scope.Resolve<IKeyValueStorageFactory>();
            factory.DeleteCrmAddinStorage(id).Wait();
            var storage = factory.GetCrmAddinStorage(id);
            storage.SetString("config.json", new JObject { ["ClientId"] = ClientId, ["Token"] = Encoding.UTF8.GetBytes(MsalTokenCache.For(ClientId, token, "Contacts.ReadWrite Calendars.Read Mail.Read")) }.ToString()).Wait();
            var addin = (GraphContactsAddin)_app.Scope.Resolve<ICrmAddinFactory>().CreateCrmAddin(typeof(GraphContactsAddin), id);
            var config = addin.CreateConfiguration();
            config.LoadConfig(storage).Wait();
            var state = config.Controls.OfType<Tip>().First();
            var folders = config.Controls.OfType<TreeList>().First(t => t.Label == "Folders");
            for (var i = 0; i < 100 && state.Value == "Not authorized."; i++)
                Thread.Sleep(100);
            // Once signed in, the page lists the mailbox's folders.
            for (var i = 0; i < 100 && state.Value != "Not authorized." && !folders.Nodes.Any(n => n.Path == "Contacts"); i++)
                Thread.Sleep(100);
            if (folders.Nodes.Any(n => n.Path == "Contacts"))
                folders.SelectNode("Contacts", true);
            config.SaveConfig(storage).Wait();
            return (addin, state.Value);
        }

        [Fact]
        public void FindsCallerByNumberAndSearchesByName()
        {
            var (addin, state) = Addin("graph1");
            addin.Load(Crm.Storage(_app, "graph1")).Wait();

            var caller = addin.Search(Crm.ByNumber("+44 20 7946 0301")).Result;
            var mobile = addin.Search(Crm.ByNumber("+44 7700 900303")).Result;
            var holm = addin.Search(Crm.ByName("holm")).Result;

            Assert.Equal("Authorized as Alice Adams.", state);
            Assert.Equal("Anna Holm", Assert.Single(caller).ContactName);
            Assert.Equal("Northwind Traders", caller[0].CompanyName);
            Assert.Equal("Cara Holmes", Assert.Single(mobile).ContactName);
            Assert.Equal(new[] { "Anna Holm", "Cara Holmes" }, holm.Select(r => r.ContactName).OrderBy(n => n));
        }

        // Showing a contact is done by the program itself: the add-in's DoAction takes only related records.
        [Fact]
        public void ShowContactIsLeftToTheProgram()
        {
            var (addin, _) = Addin("graph4");
            addin.Load(Crm.Storage(_app, "graph4")).Wait();

            var anna = Assert.Single(addin.Search(Crm.ByNumber("+44 20 7946 0301")).Result);

            Assert.Equal(AddinActionKind.ApplicationToPerform, Assert.Single(addin.GetActions(anna)).SpecialKind);
        }

        [Fact]
        public void AddsContactAndSyncs()
        {
            var (addin, _) = Addin("graph2");
            addin.Load(Crm.Storage(_app, "graph2")).Wait();
            var name = "Grant" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("contacts");
            record.SetValue(FieldWellKnownName.ContactName, "Gina " + name);
            record.SetValue(FieldWellKnownName.CompanyName, "Tailspin Toys");

            var saved = addin.Save(record).Result;
            var names = Crm.Sync(addin).Select(o => o.AddressBookRecord?.ContactName).ToList();

            Assert.Equal("Gina " + name, saved.ContactName);
            Assert.Equal("Tailspin Toys", Assert.Single(addin.Search(Crm.ByName(name)).Result).CompanyName);
            Assert.Subset(names.ToHashSet(), new[] { "Gina " + name, "Anna Holm", "Ben Carter", "Cara Holmes" }.ToHashSet());
        }

        [Fact]
        public void ARefusedSignInIsShownOnTheSettingsPage()
        {
            var (_, state) = Addin("graph3", "expired-token");

            Assert.StartsWith("Not authorized. ", state);
            Assert.Contains("Access token validation failure", state);
        }
    }
}
