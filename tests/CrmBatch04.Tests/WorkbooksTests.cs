using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CrmAddin.Workbooks;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch04.Tests
{
    // Workbooks (CrmAddin.Workbooks) against its stand-in (stubs/StubServers/Crm/Workbooks.cs, data stubs/data/workbooks.json).
    [Collection("App")]
    public class WorkbooksTests
    {
        private readonly App _app;

        public WorkbooksTests(App app)
        {
            _app = app;
        }

        // The settings page: API key, "List record types", then People and Organisations ticked.
        private (WorkbooksAddin addin, string error) Configured(string id, string key = "wb-key-1")
        {
            var addin = Crm.Create<WorkbooksAddin>(_app, id);
            var storage = Crm.Storage(_app, id);
            var config = addin.CreateConfiguration();
            config.LoadConfig(storage).Wait();
            config.Controls.First(c => c.Label == "API key").Value = key;
            var types = (OptionList)config.Controls.First(c => c.Label == "Record types");
            var error = config.Controls.OfType<Tip>().Single();
            var button = (Button)config.Controls.First(c => c.Label == "List record types");
            button.OnClick();
            App.Until(() => button.Enabled);
            if (types.Items.Count == 3)
            {
                types.SelectedValues = new object[] { "People", "Organisations" };
                config.SaveConfig(storage).Wait();
                addin.Load(storage).Wait();
            }
            return (addin, error.Value);
        }

        [Fact]
        public void FindsCallerByNumberAndSearchesByName()
        {
            var (addin, _) = Configured("wb1");

            var caller = addin.Search(Crm.ByNumber("020 7946 0301", 4420)).Result;
            var direct = addin.Search(Crm.ByNumber("020 7946 0399", 4420)).Result;
            var janes = addin.Search(Crm.ByName("jane")).Result;

            Assert.Equal("crm/people|11|https://secure.workbooks.com/crm/people/11", Assert.Single(caller).Id);
            Assert.Equal("Harbour Freight Ltd", caller[0].CompanyName);
            Assert.Equal("crm/people|11|https://secure.workbooks.com/crm/people/11", Assert.Single(direct).Id);
            Assert.Equal(new[] { "crm/organisations|22", "crm/people|11", "crm/people|12" }, janes.Select(r => string.Join("|", r.Id.Split('|').Take(2))).OrderBy(i => i, StringComparer.Ordinal));
        }

        [Fact]
        public void ShowsRelatedDataAndLogsACall()
        {
            var (addin, _) = Configured("wb2");
            var jane = addin.Search(Crm.ByNumber("020 7946 0301", 4420)).Result.Single();

            var related = addin.GetRelatedData(jane, jane.Type.RelatedDataRecordTypes.ToArray(), 0, 20).Result;
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-3), Duration = TimeSpan.FromMinutes(3), Direction = CallDirection.Incoming, Completed = true };
            var task = addin.DoActivityAction(addin.GetActions(jane).Single(a => a.Action == "CreatePhoneActivityAndShow"), call).Result;
            addin.DoAction(addin.GetActions(jane).Single(a => a.Action == "ShowRecord")).Wait();
            var activities = addin.GetRelatedData(jane, jane.Type.RelatedDataRecordTypes.Where(t => t.Id == "activity/activities").ToArray(), 0, 20).Result;

            var keys = related.Select(r => string.Join("|", r.Id.Split('|').Take(2))).ToArray();
            Assert.Contains("abstract_notes|41", keys);
            Assert.Contains("activity/activities|31", keys);
            Assert.DoesNotContain("abstract_notes|42", keys);
            Assert.Contains(activities, a => a.Id == task.Id);
            Assert.Contains(task.Id.Split('|').Last(), _app.Desktop.Opened);
            Assert.Contains("https://secure.workbooks.com/crm/people/11", _app.Desktop.Opened);
        }

        [Fact]
        public void AddsAPersonUnderAnExistingOrganisation()
        {
            var (addin, _) = Configured("wb3");
            var suffix = new string(Guid.NewGuid().ToString("N").Where(char.IsLetter).ToArray());
            var name = "Quinn " + suffix;
            var record = addin.CreateEmptyRecord("crm/people");
            record.SetValue(FieldWellKnownName.ContactName, name);
            record.SetValue(FieldWellKnownName.CompanyName, "Janeway Tools");
            record.SetValue(FieldWellKnownName.Email, "quinn@janeway.example");

            var saved = addin.Save(record).Result;
            var found = addin.Search(Crm.ByName("Quinn", suffix)).Result;

            Assert.StartsWith("crm/people|", saved.Id);
            Assert.Equal(saved.Id, Assert.Single(found).Id);
            Assert.Equal("Janeway Tools", found[0].CompanyName);
        }

        [Fact]
        public void CachedSyncListsLiveAndDeletedPeople()
        {
            var (addin, _) = Configured("wb4");
            var ops = new List<CursorOperation>();
            var cursor = addin.GetCursor(new CursorParameters { StartFromTheBeginning = true });
            CursorOperation[] batch;
            while ((batch = cursor.MoveNext(CancellationToken.None).Result).Length > 0)
                ops.AddRange(batch.Where(o => o.AddressBookRecord != null));
            string Key(CursorOperation o) => string.Join("|", o.AddressBookRecord.Id.Split('|').Take(2));

            Assert.Contains(ops, o => Key(o) == "crm/people|11" && o.OperationType != CursorOperationType.Deleted);
            Assert.Contains(ops, o => Key(o) == "crm/organisations|21" && o.OperationType != CursorOperationType.Deleted);
            Assert.DoesNotContain(ops, o => Key(o) == "crm/people|13" && o.OperationType != CursorOperationType.Deleted);
        }

        [Fact]
        public void AWrongApiKeyIsShownOnTheSettingsPage()
        {
            var (_, error) = Configured("wb5", "wrong-key");

            Assert.Equal("Invalid API key", error);
        }
    }
}
