using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using CrmAddin.ReallySimpleSystems;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch14.Tests
{
    // Really Simple Systems (CrmAddin.ReallySimpleSystems) against its stand-in (stubs/StubServers/Crm/ReallySimpleSystems.cs): cached sync of
    // accounts and contacts, screen pop, a call logged on a contact's account, a new contact with its new account (the
    // settings page lists the users who may own it), a wrong token.
    [Collection("App")]
    public class ReallySimpleSystemsTests
    {
        private const string Domain = "https://crm.reallysimplesystems.com";
        private readonly App _app;

        public ReallySimpleSystemsTests(App app)
        {
            _app = app;
        }

        private ReallySimpleSystemsAddin Loaded(string id, string token = "rss-token-1", Action<BaseControl[]> more = null)
        {
            var addin = Crm.Create<ReallySimpleSystemsAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Domain"] = Domain, ["Token"] = token }, more);
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void SyncsAccountsAndContactsAndShowsAContact()
        {
            var addin = Loaded("rss1");
            var records = Crm.Sync(addin).Select(o => o.AddressBookRecord).ToList();
            var betty = records.Single(r => r.LastName == "Baker");
            addin.DoAction(addin.GetActions(betty).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Contains(records, r => r.CompanyName == "Bright Bakery Ltd" && r.TelephoneNumbers.Contains("01632 960111"));
            Assert.Equal(new[] { "01632 960112", "07700 900112" }, betty.TelephoneNumbers);
            Assert.Contains(Domain + "/page.asp?p=contact&id=401&action=1", _app.Desktop.Opened);
        }

        [Fact]
        public void LogsACallOnAContactsAccountAndShowsIt()
        {
            var addin = Loaded("rss2");
            var colin = Crm.Sync(addin).Select(o => o.AddressBookRecord).Single(r => r.LastName == "Chain");
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayName = "Colin Chain", DisplayTel = "01632 960223" }, Called = new ActivityContact { DisplayTel = "100" }, Start = DateTime.UtcNow, Duration = TimeSpan.FromSeconds(90), Direction = CallDirection.Incoming };

            var logged = addin.DoActivityAction(addin.GetActions(colin).Single(a => a.Action == "CreatePhoneActivityAndShow"), call).Result;

            Assert.Contains(Domain + "/page.asp?p=activity&id=" + logged.Id + "&action=1", _app.Desktop.Opened);
            Assert.Equal(Domain + "/page.asp?p=activity&id=" + logged.Id + "&action=1", addin.GetActions(logged).Single(a => a.Action == "ShowRecord").Url);
        }

        [Fact]
        public void AddsAContactWithItsNewAccount()
        {
            OptionList users = null;
            var addin = Loaded("rss3", more: controls =>
            {
                users = Crm.Control<OptionList>(controls, "User for new accounts");
                App.Until(() => users.Enabled && users.Items.Count > 0);
                users.Value = "12";
            });
            var record = addin.CreateEmptyRecord("contacts");
            record.SetValue(FieldWellKnownName.FirstName, "Dora");
            record.SetValue(FieldWellKnownName.LastName, "Dairy");
            record.SetValue(FieldWellKnownName.CompanyName, "Delta Dairy");
            record.SetValue(FieldWellKnownName.Phone, "01632 960444");

            var saved = addin.Save(record).Result;
            addin.DoAction(addin.GetActions(saved).Single(a => a.Action == "ShowRecord")).Wait();
            var synced = Crm.Sync(addin).Select(o => o.AddressBookRecord).ToList();

            Assert.Equal(new[] { "Olivia Owner", "Sam Sales" }, users.Items.Select(i => i.Label));
            Assert.Contains(synced, r => r.Id == saved.Id && r.TelephoneNumbers.Contains("01632 960444"));
            Assert.Contains(synced, r => r.CompanyName == "Delta Dairy");
            Assert.Contains(_app.Desktop.Opened, u => u.StartsWith(Domain + "/page.asp?p=contact&id=9"));
        }

        [Fact]
        public void AWrongTokenIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Loaded("rss4", "wrong-token"));
            Assert.Equal(HttpStatusCode.Unauthorized, Assert.IsType<HttpResponseException>(error).StatusCode);
        }
    }
}
