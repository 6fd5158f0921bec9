using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CrmAddin.ExactOnline;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch04.Tests
{
    // Exact Online (CrmAddin.ExactOnline) against its stand-in (stubs/StubServers/Crm/ExactOnline.cs, data stubs/data/exactonline.json).
    // The sign-in is stored (an expired access token and a refresh token); the settings page renews it and lists divisions.
    [Collection("App")]
    public class ExactOnlineTests
    {
        private const string Tulip = "a0000000-0000-0000-0000-000000000001";
        private readonly App _app;

        public ExactOnlineTests(App app)
        {
            _app = app;
        }

        private (ExactOnlineAddin addin, string state) SignedIn(string id, string refreshToken = "exact-rt-1")
        {
            var storage = Crm.Storage(_app, id);
            var tokens = new JObject { ["access_token"] = "exact-at-stale", ["refresh_token"] = refreshToken, ["token_type"] = "bearer" };
            storage.SetString("config.json", new JObject { ["Version"] = 2, ["Server"] = "https://start.exactonline.nl", ["ClientId"] = "exact-client-1", ["ClientSecret"] = "exact-secret-1", ["Tokens"] = tokens.ToString() }.ToString()).Wait();
            var addin = Crm.Create<ExactOnlineAddin>(_app, id);
            var config = addin.CreateConfiguration();
            config.LoadConfig(storage).Wait();
            var state = config.Controls.OfType<Tip>().Single();
            var division = config.Controls.OfType<OptionList>().Single(c => c.Label == "Division");
            // A refused sign-in leaves the page at "Not authorized", so that case is read after a few seconds.
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!(state.Value.StartsWith("Connected") && division.SelectedValues.Length > 0) && watch.Elapsed < TimeSpan.FromSeconds(4))
                Thread.Sleep(50);
            if (state.Value.StartsWith("Connected"))
            {
                config.SaveConfig(storage).Wait();
                addin.Load(storage).Wait();
            }
            return (addin, state.Value);
        }

        private static List<CursorOperation> Sync(ExactOnlineAddin addin, bool fromStart)
        {
            var ops = new List<CursorOperation>();
            var cursor = addin.GetCursor(new CursorParameters { StartFromTheBeginning = fromStart });
            CursorOperation[] batch;
            while ((batch = cursor.MoveNext(CancellationToken.None).Result).Length > 0)
                ops.AddRange(batch.Where(o => o.AddressBookRecord != null));
            return ops;
        }

        [Fact]
        public void SignsInAndSyncsTheDivisionsAccountsContactsAndDeletions()
        {
            var (addin, state) = SignedIn("exact1");

            var ops = Sync(addin, true);
            string TypeOf(string recordId) => ops.Single(o => o.AddressBookRecord.Id == recordId && o.OperationType != CursorOperationType.Deleted).AddressBookRecord.Type.Id;

            Assert.Equal("Connected to customer: Acme BV (current division = 1001)", state);
            Assert.Equal("Customers", TypeOf(Tulip));
            Assert.Equal("Prospects", TypeOf("a0000000-0000-0000-0000-000000000002"));
            Assert.Equal("Suppliers", TypeOf("a0000000-0000-0000-0000-000000000003"));
            Assert.Equal("Contacts", TypeOf("c0000000-0000-0000-0000-000000000001"));
            Assert.Equal("Tulip Trading", ops.First(o => o.AddressBookRecord.Id == "c0000000-0000-0000-0000-000000000003").AddressBookRecord.CompanyName);
            Assert.Contains(ops, o => o.OperationType == CursorOperationType.Deleted && o.AddressBookRecord.Id == "c0000000-0000-0000-0000-000000000099");
            Assert.DoesNotContain(ops, o => o.AddressBookRecord.Id == "a0000000-0000-0000-0000-000000000009");
            // A contact whose end date has passed leaves the address book; one whose end date lies ahead stays in it.
            Assert.Equal(CursorOperationType.Deleted, ops.Single(o => o.AddressBookRecord.Id == "c0000000-0000-0000-0000-000000000004").OperationType);
            Assert.Equal("Contacts", TypeOf("c0000000-0000-0000-0000-000000000005"));
        }

        // The last page of contacts holds only contacts that start in the future: the sync still ends, without them.
        [Fact]
        public void ASyncEndsWhenTheLastContactsStartInTheFuture()
        {
            var (addin, _) = SignedIn("exact6");

            var sync = System.Threading.Tasks.Task.Run(() => Sync(addin, true));

            Assert.True(sync.Wait(TimeSpan.FromSeconds(60)), "sync still running");
            Assert.DoesNotContain(sync.Result, o => o.AddressBookRecord.Id == "c0000000-0000-0000-0000-000000000006" || o.AddressBookRecord.Id == "c0000000-0000-0000-0000-000000000007");
        }

        [Fact]
        public void ShowsRelatedDataAndLogsACommunicationNote()
        {
            var (addin, _) = SignedIn("exact2");
            var tulip = Sync(addin, true).First(o => o.AddressBookRecord.Id == Tulip).AddressBookRecord;

            var related = addin.GetRelatedData(tulip, tulip.Type.RelatedDataRecordTypes.ToArray(), 0, 50).Result;
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-4), Duration = TimeSpan.FromMinutes(4), Direction = CallDirection.Incoming };
            var note = addin.DoActivityAction(addin.GetActions(tulip).Single(a => a.Action == "CreatePhoneActivityAndEdit"), call).Result;
            addin.DoAction(addin.GetActions(tulip).Single(a => a.Action == "ShowRecord")).Wait();
            var notes = addin.GetRelatedData(tulip, tulip.Type.RelatedDataRecordTypes.Where(t => t.Name == "Communication Note").ToArray(), 0, 50).Result;

            Assert.Subset(related.Select(r => r.Id.Substring(0, 1)).ToHashSet(), new[] { "n", "t", "q", "c" }.ToHashSet());
            Assert.Equal(new[] { "c0000000-0000-0000-0000-000000000001", "c0000000-0000-0000-0000-000000000003" }, related.Where(r => r.Id.StartsWith("c")).Select(r => r.Id).OrderBy(i => i));
            Assert.DoesNotContain(related, r => r.Id.StartsWith("o"));
            Assert.Contains(notes, r => r.Id == note.Id);
            Assert.Contains(_app.Desktop.Opened, u => new Uri(u) == new Uri("https://start.exactonline.nl/docs/WflRequest.aspx?_Division_=1001&ID=" + note.Id));
            Assert.Contains(_app.Desktop.Opened, u => new Uri(u) == new Uri("https://start.exactonline.nl/docs/CrmAccountCard.aspx?_Division_=1001&AccountID=" + Tulip));
        }

        [Fact]
        public void AddsContactsUnderOneNewAccountThatTheNextSyncBrings()
        {
            var (addin, _) = SignedIn("exact3");
            Sync(addin, true);
            var name = "Bakker" + Guid.NewGuid().ToString("N").Substring(0, 6);
            AddressBookRecord Contact(string first)
            {
                var record = addin.CreateEmptyRecord("Contacts");
                record.SetValue(FieldWellKnownName.ContactName, first + " " + name);
                record.SetValue(FieldWellKnownName.CompanyName, name + " BV");
                return addin.Save(record).Result;
            }

            var mila = Contact("Mila");
            var finn = Contact("Finn");
            var changes = Sync(addin, false).Select(o => o.AddressBookRecord).ToArray();
            object AccountOf(AddressBookRecord saved) => changes.Single(r => r.Id == saved.Id).Fields.Single(f => f.Descriptor.Name == "Account").Value;

            Assert.Equal(new[] { "Finn " + name, "Mila " + name }, changes.Where(r => r.Type.Id == "Contacts").Select(r => r.ContactName).OrderBy(n => n));
            Assert.All(changes.Where(r => r.Type.Id == "Contacts"), r => Assert.Equal(name + " BV", r.CompanyName));
            Assert.Equal(AccountOf(mila), AccountOf(finn));
            Assert.DoesNotContain(changes, r => r.Id == Tulip);
        }

        [Fact]
        public void RevokedSignInAndContactWithoutCompanyAreRefused()
        {
            var (_, state) = SignedIn("exact4", "exact-rt-revoked");
            var (addin, _) = SignedIn("exact5");
            var record = addin.CreateEmptyRecord("Contacts");
            record.SetValue(FieldWellKnownName.ContactName, "Nameless Company");

            var missing = Crm.Failure(() => addin.Save(record).Wait());

            Assert.Equal("Not authorized", state);
            Assert.Equal("Account name is required", Assert.IsType<ArgumentException>(missing).Message);
        }
    }
}
