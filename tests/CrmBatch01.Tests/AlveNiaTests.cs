using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.AlveNia;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmBatch01.Tests
{
    // AlveNia (CrmAddin.AlveNia) against its stand-in (stubs/StubServers/Crm/AlveNia.cs): lookups, show, call activity, new contact, sync.
    [Collection("App")]
    public class AlveNiaTests
    {
        private readonly App _app;
        private readonly AlveNiaAddin _addin;

        public AlveNiaTests(App app)
        {
            _app = app;
            _addin = Crm.Create<AlveNiaAddin>(_app, "alvenia1");
            Crm.Configure(_app, _addin, new Dictionary<string, string> { ["API URL"] = "http://127.0.0.1/alvenia/api", ["API token"] = "alvenia-token-1" });
            _addin.Load(Crm.Storage(_app, "alvenia1")).Wait();
        }

        private AddressBookRecord[] Search(SearchParameters p)
        {
            p.Count = 10;
            return _addin.Search(p).Result;
        }

        [Fact]
        public void FindsByNumberAndNameShowsAndLogsACall()
        {
            var byNumber = Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("01632 960502", null) });
            // The name is asked alone and joined; the two answers may both land (the add-in checks for repeats while both run).
            var byName = Search(new SearchParameters { Names = new[] { "Nowak" } });
            var jonas = Assert.Single(byNumber);
            var actions = _addin.GetActions(jonas);
            _addin.DoAction(actions.Single(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { CallId = "c-77", Caller = new ActivityContact { DisplayName = "Jonas Berg", DisplayTel = "01632 960502" }, Called = new ActivityContact { DisplayName = "Desk" }, Start = DateTime.UtcNow, Duration = TimeSpan.FromSeconds(90.7), Direction = CallDirection.Incoming };
            var activity = _addin.DoActivityAction(actions.Single(a => a.Action == "CreatePhoneActivityAndShow"), call).Result;

            Assert.Equal("Jonas Berg", jonas.ContactName);
            Assert.Equal(new[] { "Marta Nowak", "Martin Nowakowski" }, byName.Select(r => r.ContactName).Distinct().OrderBy(n => n));
            Assert.Contains("https://app.alvenia.example/contacts/502", _app.Desktop.Opened);
            Assert.StartsWith("Activity|", activity.Id);
            Assert.Contains(activity.Id.Split('|')[2], _app.Desktop.Opened);
            Assert.Equal(jonas.Id, Assert.Single(Search(new SearchParameters { Id = jonas.Id })).Id);
        }

        [Fact]
        public void AddsAContactThatTheSyncThenHolds()
        {
            var name = "Nina " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var tel = "0163296" + new Random().Next(1000, 9999);
            var record = _addin.CreateEmptyRecord("Contact");
            record.SetValue(FieldWellKnownName.ContactName, name);
            record.SetValue(FieldWellKnownName.Phone, tel);

            var saved = _addin.Save(record).Result;
            var synced = Crm.Sync(_addin).Select(o => o.AddressBookRecord).ToList();

            Assert.Equal(name, saved.ContactName);
            Assert.Contains(synced, r => r.Id == saved.Id && r.ContactName == name);
            Assert.Contains(synced, r => r.ContactName == "Marta Nowak");
            Assert.True(synced.Count >= 4);
        }

        [Fact]
        public void ANumberAlreadyTakenGivesTheServersMessage()
        {
            var record = _addin.CreateEmptyRecord("Contact");
            record.SetValue(FieldWellKnownName.ContactName, "Marta Again");
            record.SetValue(FieldWellKnownName.Phone, "01632 960501");

            var error = Crm.Error(() => _addin.Save(record).Wait());

            Assert.IsType<UserFriendlyException>(error);
            Assert.Equal("A contact with this telephone number already exists.", error.Message);
        }
    }
}
