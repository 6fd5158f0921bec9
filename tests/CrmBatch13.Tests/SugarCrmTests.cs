using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.SugarCrm;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch13.Tests
{
    // SugarCRM (CrmAddin.SugarCrm) against its stand-in (stubs/StubServers/Crm/SugarCrm.cs, data stubs/data/sugarcrm.json): the settings
    // page signs in with the user's password and lists the modules the user may see, then caller lookup by number, search
    // by name and screen pop, a call logged and listed with the caller, a new contact, the cached sync and a wrong password.
    [Collection("App")]
    public class SugarCrmTests
    {
        private const string Site = "https://acme.sugarondemand.com";
        private readonly App _app;

        public SugarCrmTests(App app)
        {
            _app = app;
        }

        // Fills the settings page and presses Authorize; returns what the page then says about the sign-in.
        private string Configure(SugarCrmAddin addin, string password)
        {
            var said = "";
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Site url"] = Site + "/", ["Username"] = "alice", ["Password"] = password }, c =>
            {
                var tips = c.OfType<Tip>().ToArray();
                var modules = Crm.Control<OptionList>(c, "Modules");
                Crm.Control<Button>(c, "Authorize").OnClick();
                // The server's list replaces the four default modules: Leads are denied to this user.
                App.Until(() => tips[0].Value.StartsWith("Authorization") || (tips[0].Value == "Authorized" && tips[1].Value == "" && modules.Items.Count == 3));
                said = tips[0].Value;
            });
            return said;
        }

        private SugarCrmAddin Loaded(string id)
        {
            var addin = Crm.Create<SugarCrmAddin>(_app, id);
            Assert.Equal("Authorized", Configure(addin, "sugar-pass-1"));
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsTheCallerByNumberOrNameAndShowsThem()
        {
            var addin = Loaded("sugar1");

            var caller = addin.Search(Lookup.ByNumber("07700 900111")).Result.Single();
            var account = addin.Search(Lookup.ByNumber("020 7946 0100")).Result.Single();
            var noras = addin.Search(Lookup.ByName("Nora")).Result;
            addin.DoAction(addin.GetActions(caller).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal("c-100", caller.Id);
            Assert.Equal("Ms. Nora Quinn", caller.GetValue<string>(FieldWellKnownName.ContactName));
            Assert.Equal("Harbour Freight Ltd", caller.CompanyName);
            Assert.Contains("nora.quinn@harbourfreight.example", caller.EmailsIndex);
            Assert.Equal("Accounts", account.Type.Id);
            Assert.Equal(new[] { "c-100", "c-200" }, noras.Select(r => r.Id));
            Assert.Empty(addin.Search(Lookup.ByNumber("020 7946 0999")).Result);
            Assert.Contains(Site + "/#Contacts/c-100", _app.Desktop.Opened);
        }

        [Fact]
        public void LogsACallThatIsListedWithTheCaller()
        {
            var addin = Loaded("sugar2");
            var caller = addin.Search(Lookup.ByNumber("0161 496 0222")).Result.Single();
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayName = "Nora Sutton", DisplayTel = "0161 496 0222" }, Direction = CallDirection.Incoming, Start = DateTime.UtcNow.AddMinutes(-5), Duration = TimeSpan.FromSeconds(150), Completed = true };

            var logged = addin.DoActivityAction(addin.GetActions(caller).Single(a => a.Action == "CreatePhoneActivityAndShow"), call).Result;
            var calls = addin.GetRelatedData(caller, caller.Type.RelatedDataRecordTypes.Where(t => t.Id == "Calls").ToArray(), 0, 10).Result.Cast<RelatedDataRecord>().ToArray();

            Assert.Equal(new[] { "Quote follow-up", call.Subject }, calls.OrderBy(c => c.DateTimeUtc).Select(c => c.Title));
            Assert.Equal("Inbound", calls.Single(c => c.Id == logged.Id).Fields["direction"]?.ToString());
            Assert.Contains(Site + "/#Calls/" + logged.Id, _app.Desktop.Opened);
        }

        [Fact]
        public void AddsAContactFromAFullName()
        {
            var addin = Loaded("sugar3");
            var last = "Lowe" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("Contacts");
            record.SetValue(FieldWellKnownName.ContactName, "Dr. Ida " + last);
            record.SetValue(FieldWellKnownName.Email, "ida@example.com");

            var saved = addin.Save(record).Result;
            var found = addin.Search(Lookup.ByName(last)).Result.Single();

            Assert.Equal(saved.Id, found.Id);
            Assert.Equal("Dr. Ida " + last, found.GetValue<string>(FieldWellKnownName.ContactName));
            Assert.Contains("ida@example.com", found.EmailsIndex);
            Assert.False(addin.RecordTypes.Single(t => t.Id == "Accounts").CanCreate);
        }

        [Fact]
        public void SyncsEveryModuleTheUserMaySee()
        {
            var addin = Loaded("sugar4");

            var names = Crm.Sync(addin).Select(o => o.AddressBookRecord.GetValue<string>(FieldWellKnownName.ContactName) ?? o.AddressBookRecord.CompanyName).ToList();

            Assert.Subset(names.ToHashSet(), new[] { "Harbour Freight Ltd", "Kestrel & Sons", "Ms. Nora Quinn", "Nora Sutton", "Mr. Ian Tate", "Alice Admin" }.ToHashSet());
            Assert.DoesNotContain("Lena Lead", names);
        }

        [Fact]
        public void AWrongPasswordIsRefusedOnTheSettingsPage()
        {
            var addin = Crm.Create<SugarCrmAddin>(_app, "sugar5");

            Assert.Equal("Authorization error: You must specify a valid username and password.", Configure(addin, "wrong"));
        }
    }
}
