using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using CrmAddin.Vantagepoint;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch04.Tests
{
    // Deltek Vantagepoint (CrmAddin.Vantagepoint) against its stand-in (stubs/StubServers/Crm/Vantagepoint.cs, data stubs/data/vantagepoint.json).
    [Collection("App")]
    public class VantagepointTests
    {
        private const string Url = "https://acme.deltekfirst.com/vantagepoint";
        private readonly App _app;

        public VantagepointTests(App app)
        {
            _app = app;
        }

        // The settings page as a user fills it: client, URL (lists the databases), database, user, password, "Get token".
        private (VantagepointAddin addin, string state) SignIn(string id, string password = "vp-pass")
        {
            var addin = Crm.Create<VantagepointAddin>(_app, id);
            var storage = Crm.Storage(_app, id);
            var config = addin.CreateConfiguration();
            config.LoadConfig(storage).Wait();
            BaseControl Control(string label) => config.Controls.First(c => c.Label == label);
            Control("Client id").Value = "vp-client";
            Control("Client secret").Value = "vp-secret";
            Control("URL").Value = Url;
            var database = (OptionList)Control("Database");
            Until(() => database.Items.Count == 2);
            database.Text = "ACME_PROD";
            Control("Username").Value = "admin";
            Control("Password").Value = password;
            ((Button)Control("Get token")).OnClick();
            var tip = config.Controls.OfType<Tip>().Single();
            Until(() => tip.Value.StartsWith("Ready") || tip.Value.Contains("Error"));
            config.SaveConfig(storage).Wait();
            addin.Load(storage).Wait();
            return (addin, tip.Value);
        }

        private static void Until(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.Elapsed < TimeSpan.FromSeconds(10))
                Thread.Sleep(50);
        }

        [Fact]
        public void SignsInThenFindsCallerAndSearchesByName()
        {
            var (addin, state) = SignIn("vp1");
            Assert.Equal("Ready. User: Admin User", state);

            var caller = addin.Search(Crm.ByNumber("020 7946 0101", 4420)).Result;
            var graces = addin.Search(Crm.ByName("grace")).Result.Select(r => r.Id).ToArray();
            var firm = addin.Search(Crm.ByName("harbour")).Result;

            Assert.Equal("Contacts:C001", Assert.Single(caller).Id);
            Assert.Contains("Contacts:C001", graces);
            Assert.Contains("Contacts:C003", graces);
            Assert.DoesNotContain("Contacts:C002", graces);
            Assert.Equal("Firms:F001", Assert.Single(firm).Id);
            Assert.Equal("Client", Assert.Single(firm).GetValue<string>(FieldWellKnownName.ContactType));
        }

        [Fact]
        public void ShowsRecordWithSignInNonce()
        {
            var (addin, _) = SignIn("vp2");
            var grace = addin.Search(new IXRIRIX.Common.Core.SearchParameters { Id = "Contacts:C001", Count = 10 }).Result.Single();

            addin.DoAction(addin.GetActions(grace).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal("Grace Hopper", grace.ContactName);
            Assert.Contains(_app.Desktop.Opened, u => u.StartsWith(Url + "/app/#!Contacts/view/0/0/C001/hybrid?nonce="));
        }

        [Fact]
        public void CachedSyncListsEveryRecordThenOnlyChanges()
        {
            var (addin, _) = SignIn("vp3");

            var all = Sync(addin, true);
            var changed = Sync(addin, false);

            Assert.Subset(all.ToHashSet(), new[] { "Firms:F001", "Firms:F002", "Contacts:C001", "Contacts:C002", "Contacts:C003", "Employees:E001", "Employees:E002" }.ToHashSet());
            Assert.Empty(changed);
        }

        private static List<string> Sync(VantagepointAddin addin, bool fromStart)
        {
            var ids = new List<string>();
            var cursor = addin.GetCursor(new CursorParameters { StartFromTheBeginning = fromStart });
            CursorOperation[] batch;
            while ((batch = cursor.MoveNext(CancellationToken.None).Result).Length > 0)
                ids.AddRange(batch.Where(o => o.AddressBookRecord != null).Select(o => o.AddressBookRecord.Id));
            return ids;
        }

        [Fact]
        public void WrongPasswordIsShownOnTheSettingsPage()
        {
            var (_, state) = SignIn("vp4", "wrong");

            Assert.Equal("Error: Invalid username, password or database.", state);
        }
    }
}
