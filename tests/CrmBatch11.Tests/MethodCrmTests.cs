using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.MethodCrm;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmBatch11.Tests
{
    // Method:CRM (CrmAddin.MethodCrm) against its stand-in (stubs/StubServers/Crm/MethodCrm.cs): cached sync, caller lookup and name
    // search, a call activity for the chosen user, a new customer (found afterwards as a contact), a wrong key on the
    // settings page.
    [Collection("App")]
    public class MethodCrmTests
    {
        private readonly App _app;

        public MethodCrmTests(App app)
        {
            _app = app;
        }

        private MethodCrmAddin Configured(string id, string key, Action<BaseControl[]> more)
        {
            var addin = Crm.Create<MethodCrmAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["API key"] = key }, c =>
            {
                Crm.Control<Button>(c, "Populate options").OnClick();
                more(c);
            });
            return addin;
        }

        private MethodCrmAddin Loaded(string id, DateTime? lastSyncUtc = null)
        {
            var addin = Configured(id, "method-key-1", c =>
            {
                var users = Crm.Control<OptionList>(c, "Assigned User for new Activities");
                App.Until(() => users.Items.Count == 2);
                users.Value = "8";
            });
            if (lastSyncUtc != null)
            {
                // The stored settings as an earlier sync left them: its start time, after a cache reset today.
                var config = Newtonsoft.Json.Linq.JObject.Parse(Crm.Storage(_app, id).GetString("config.json").Result);
                config["LastCacheUtc"] = lastSyncUtc.Value;
                config["LastCacheResetUtc"] = DateTime.UtcNow;
                Crm.Storage(_app, id).SetString("config.json", config.ToString()).Wait();
            }
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void SyncsFindsTheCallerAndSearchesByName()
        {
            var addin = Loaded("method1");
            var synced = Crm.Sync(addin).Select(o => o.AddressBookRecord).ToList();
            var caller = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+1 416 555 0102", AreaProvider.Default.FindAreaById(4420)), Count = 10 }).Result;
            var methods = addin.Search(new SearchParameters { Names = new[] { "method" }, Count = 10 }).Result;

            Assert.Subset(synced.Select(r => r.FirstName + " " + r.LastName).ToHashSet(), new[] { "Carl Contact", "Mary Method", "Mona Method" }.ToHashSet());
            Assert.Equal("Contact Cars", Assert.Single(caller).CompanyName);
            Assert.Equal(new[] { "Mary", "Mona" }, methods.Select(r => r.FirstName).OrderBy(n => n));
        }

        // Mona was created before the last sync and edited after it; Carl has not changed since.
        [Fact]
        public void ASyncFromTheLastOneBringsAContactEditedSince()
        {
            var addin = Loaded("method4", new DateTime(2024, 6, 1, 0, 0, 0, DateTimeKind.Utc));

            var synced = Crm.Sync(addin, false);

            Assert.Equal(CursorOperationType.Changed, Assert.Single(synced, o => o.AddressBookRecord.FirstName == "Mona").OperationType);
            Assert.DoesNotContain(synced, o => o.AddressBookRecord.FirstName == "Carl");
        }

        [Fact]
        public void LogsACallActivityAndAddsACustomer()
        {
            var addin = Loaded("method2");
            var mona = addin.Search(new SearchParameters { Names = new[] { "mona" }, Count = 10 }).Result.Single();
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayTel = "+1 416 555 0101" }, Start = DateTime.Now, Direction = CallDirection.Incoming };
            var tag = new Random().Next(2000000, 10000000).ToString();
            var record = addin.CreateEmptyRecord("Contact");
            record.SetValue(FieldWellKnownName.FirstName, "Nina");
            record.SetValue(FieldWellKnownName.LastName, "Nash" + tag);
            record.SetValue(FieldWellKnownName.Phone, "+1613" + tag);

            var activity = addin.DoActivityAction(addin.GetActions(mona).Single(a => a.Action == "CreatePhoneActivity"), call).Result;
            var saved = addin.Save(record).Result;
            // The new customer is found afterwards as a contact, by number and by name.
            var byNumber = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+1 613 " + tag, AreaProvider.Default.FindAreaById(4420)), Count = 10 }).Result;
            var byName = addin.Search(new SearchParameters { Names = new[] { "Nash" + tag }, Count = 10 }).Result;

            Assert.Matches(@"^Activity/1\d{3}$", activity.Id);
            Assert.Matches(@"^1\d{3}$", saved.Id);
            Assert.Equal("Nina", saved.FirstName);
            Assert.Equal("Nash" + tag, Assert.Single(byNumber).LastName);
            Assert.Equal("+1613" + tag, Assert.Single(byName).GetValue<string>(FieldWellKnownName.Phone));
        }

        [Fact]
        public void AWrongKeyShowsAnErrorOnTheSettingsPage()
        {
            Configured("method3", "wrong", c =>
            {
                App.Until(() => c.OfType<Tip>().Any(t => t.Value == "Invalid API key"));
            });
        }
    }
}
