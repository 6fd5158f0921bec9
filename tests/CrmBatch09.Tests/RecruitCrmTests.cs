using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.RecruitCrm;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmBatch09.Tests
{
    // Recruit CRM (CrmAddin.RecruitCrm) against its stand-in (stubs/StubServers/Crm/RecruitCrm.cs): the user chosen on the settings page,
    // caller lookup, name search, a call log, a new candidate, cached sync; a wrong API token.
    [Collection("App")]
    public class RecruitCrmTests
    {
        private readonly App _app;

        public RecruitCrmTests(App app)
        {
            _app = app;
        }

        private (RecruitCrmAddin, string) Configured(string id, string token)
        {
            var addin = Crm.Create<RecruitCrmAddin>(_app, id);
            string tip = null;
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["API token"] = token }, c =>
            {
                var users = Crm.Control<OptionList>(c, "User");
                Crm.Control<Button>(c, "List users").OnClick();
                App.Until(() => users.Items.Count == 2 || c.OfType<Tip>().Any(t => t.Value?.StartsWith("Failed") == true));
                tip = c.OfType<Tip>().Select(t => t.Value).FirstOrDefault(v => v?.StartsWith("Failed") == true);
                users.Items.FirstOrDefault(i => i.Label == "Rosa Recruiter")?.Let(i => i.Selected = true);
            });
            return (addin, tip);
        }

        [Fact]
        public void FindsTheCallerSearchesLogsACallAddsACandidateAndSyncs()
        {
            var (addin, _) = Configured("recruit1", "recruit-token-1");
            addin.Load(Crm.Storage(_app, "recruit1")).Wait();

            var caller = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+447700900202", AreaProvider.Default.FindAreaById(4420)), Count = 10 }).Result;
            var coders = addin.Search(new SearchParameters { Names = new[] { "C", "Coder" }, Count = 10 }).Result;
            var log = addin.GetActions(Assert.Single(caller)).Single(a => a.Action == "CreatePhoneActivity");
            addin.DoActivityAction(log, new CallActivityObject { Caller = new ActivityContact { DisplayTel = "+44 7700 900202" }, Start = DateTime.UtcNow, Direction = CallDirection.Incoming }).Wait();
            var record = addin.CreateEmptyRecord("candidates");
            record.SetValue(FieldWellKnownName.FirstName, "Nell");
            record.SetValue(FieldWellKnownName.LastName, "Newhire");
            record.SetValue(FieldWellKnownName.Phone, "+44 7700 900299");
            var saved = addin.Save(record).Result;
            var synced = Crm.Sync(addin).Where(o => o.AddressBookRecord != null).Select(o => o.AddressBookRecord).ToList();

            Assert.Equal("Colin", caller[0].FirstName);
            Assert.Equal(new[] { "candidates:cand-1", "candidates:cand-2" }, coders.Select(r => r.Id).OrderBy(i => i));
            Assert.Equal("Newhire", saved.LastName);
            Assert.Contains(synced, r => r.Id == saved.Id);
            Assert.Contains(synced, r => r.Id == "contacts:cont-1" && r.CompanyName == "Byte Ltd");
        }

        // A contact found live shows its company's name, as the synced one does.
        [Fact]
        public void AContactFoundByNumberShowsItsCompanyName()
        {
            var (addin, _) = Configured("recruit3", "recruit-token-1");
            addin.Load(Crm.Storage(_app, "recruit3")).Wait();

            var found = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+441134960301", AreaProvider.Default.FindAreaById(4420)), Count = 10 }).Result;

            Assert.Equal("Byte Ltd", Assert.Single(found, r => r.Id == "contacts:cont-1").CompanyName);
        }

        [Fact]
        public void AWrongTokenIsReportedOnTheSettingsPage()
        {
            var (_, tip) = Configured("recruit2", "wrong");
            Assert.Equal("Failed to get user list. Check your API token and try again.", tip);
        }
    }

    internal static class LetExtension
    {
        public static void Let<T>(this T value, Action<T> action) => action(value);
    }
}
