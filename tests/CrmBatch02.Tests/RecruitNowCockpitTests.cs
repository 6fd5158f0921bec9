using System;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.RecruitNowCockpit;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Domain.Models;
using Xunit;

namespace CrmBatch02.Tests
{
    // RecruitNow Cockpit (CrmAddin.RecruitNowCockpit) against its stand-in (stubs/StubServers/Crm/RecruitNowCockpit.cs): settings page with owner and
    // department from the server, caller lookup and name search over contacts, companies and candidates, show, a call logged
    // as a contact moment, a contact added under its company, cached sync.
    [Collection("App")]
    public class RecruitNowCockpitTests
    {
        private const string Url = "http://127.0.0.1/rnc-acme";
        private readonly App _app;

        public RecruitNowCockpitTests(App app)
        {
            _app = app;
        }

        private Task<RecruitNowCockpitAddin> Load() => Addins.Create<RecruitNowCockpitAddin>(_app, c =>
        {
            c.Set("URL", Url);
            c.Set("API key", "rnc-key-1");
            c.OfType<Button>().Single(b => b.Label == "Get options").OnClick();
            var owners = c.OfType<OptionList>().Single(o => o.Label == "Owner");
            var departments = c.OfType<OptionList>().Single(o => o.Label == "Department");
            App.Until(() => owners.Items.Count == 2);
            owners.Text = "Anouk de Vries";
            App.Until(() => departments.Items.Count == 2);
            departments.Text = "Rotterdam";
        });

        private SearchParameters Search(string q) => new SearchParametersModel(q).ToSearchParameters(_app.Session.DeviceHub.Area);

        private SearchParameters Caller(string tel) => new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(tel, _app.Session.DeviceHub.Area), Count = 10 };

        [Fact]
        public async Task FindsTheCallerAndNamesShowsAndLogsACall()
        {
            var addin = await Load();

            var eva = (await addin.Search(Caller("+31 30 234 5110"))).Single();
            var jansen = await addin.Search(Search("Jansen"));
            var actions = addin.GetActions(eva);
            await addin.DoAction(actions.First(a => a.Action == "ShowRecord"));
            var call = new CallActivityObject { CallId = "rnc-1", Caller = new ActivityContact { DisplayName = "Eva Jansen", DisplayTel = "+31302345110" }, Called = new ActivityContact { DisplayName = "Desk" }, Start = DateTime.UtcNow, Duration = TimeSpan.FromSeconds(75), Direction = CallDirection.Incoming };
            var moment = await addin.DoActivityAction(actions.Single(a => a.Action == "CreatePhoneActivity"), call);

            Assert.Equal("Companies/c100/CompanyContacts/p110", eva.Id);
            Assert.Equal("Bakkerij Jansen", eva.CompanyName);
            Assert.Equal("Belt liever 's ochtends", eva.Fields.Single(f => f.Descriptor == AddressBookFieldDescriptor.Notes).Value);
            Assert.Equal(new[] { "Bakkerij Jansen", "Eva Jansen", "Sanne Jansen-Bos" }, jansen.Select(r => r.ContactName).OrderBy(n => n));
            Assert.Empty(await addin.Search(Caller("+31 30 234 5999")));
            Assert.Contains(Url + "/contacts/p110", _app.Desktop.Opened);
            Assert.StartsWith("cm-", moment.Id);
        }

        [Fact]
        public async Task AddsAContactUnderItsCompanyThatTheSyncThenHolds()
        {
            var addin = await Load();
            var email = "tim." + Guid.NewGuid().ToString("N").Substring(0, 6) + "@visser-logistiek.example";
            var record = addin.CreateEmptyRecord("CompanyContacts");
            record.SetValue(FieldWellKnownName.FirstName, "Tim");
            record.SetValue(FieldWellKnownName.LastName, "de Boer");
            record.SetValue(FieldWellKnownName.Email, email);
            record.SetValue(FieldWellKnownName.CompanyName, "Visser Logistiek");
            record.SetValue(FieldWellKnownName.JobTitle, "Chauffeur");

            var saved = await addin.Save(record);
            var synced = Addins.Sync(addin).Select(o => o.AddressBookRecord).ToList();

            Assert.StartsWith("Companies/c200/CompanyContacts/", saved.Id);
            Assert.Contains(synced, r => r.Id == saved.Id && r.Email == email);
            Assert.Contains(synced, r => r.Id == "Candidates/k300" && r.Fields.Any(f => f.Descriptor == AddressBookFieldDescriptor.Building && (string)f.Value == "Toren B"));
            Assert.Contains(synced, r => r.Id == "Companies/c100");
        }

        [Fact]
        public async Task ATakenEmailAddressAndAWrongKeyGiveTheirMessages()
        {
            var addin = await Load();
            var record = addin.CreateEmptyRecord("CompanyContacts");
            record.SetValue(FieldWellKnownName.FirstName, "Eva");
            record.SetValue(FieldWellKnownName.LastName, "Jansen");
            record.SetValue(FieldWellKnownName.Email, "eva@bakkerij-jansen.example");
            record.SetValue(FieldWellKnownName.CompanyName, "Bakkerij Jansen");
            record.SetValue(FieldWellKnownName.JobTitle, "Eigenaar");

            var taken = await Assert.ThrowsAsync<UserFriendlyException>(() => addin.Save(record));
            var config = addin.CreateConfiguration();
            await config.LoadConfig(null);
            config.Controls.Set("URL", Url);
            config.Controls.Set("API key", "rnc-key-old");
            config.Controls.OfType<Button>().Single(b => b.Label == "Get options").OnClick();
            var tip = config.Controls.OfType<Tip>().First();
            App.Until(() => !string.IsNullOrEmpty(tip.Value));

            // (under mono the add-in's "\r\n" line ends stay "\n", so only the start is compared)
            Assert.StartsWith("The email address entered is not unique.", taken.Message);
            Assert.Equal("The API key is not valid.", tip.Value);
        }
    }
}
