using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using CrmAddin.LeadSquared;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Exceptions;
using Xunit;

namespace CrmBatch10.Tests
{
    // LeadSquared (CrmAddin.LeadSquared) against its stand-in (stubs/StubServers/Crm/LeadSquared.cs): lookups, show, related activities,
    // call activity, new lead, cached sync, refused keys.
    [Collection("App")]
    public class LeadSquaredTests
    {
        private readonly App _app;

        public LeadSquaredTests(App app)
        {
            _app = app;
        }

        private LeadSquaredAddin Loaded(string id, string secret)
        {
            var addin = Crm.Create<LeadSquaredAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Access key"] = "lsq-access-1", ["Secret key"] = secret });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsLeadsShowsThemAndListsTheirActivities()
        {
            var addin = Loaded("lsq1", "lsq-secret-1");

            var byNumber = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+44 161 496 0299", null), Count = 10 }).Result;
            var byName = addin.Search(new SearchParameters { Names = new[] { "Baker" }, Count = 10 }).Result;
            var byEmail = addin.Search(new SearchParameters { EmailAddress = "priya@patel.example", Count = 10 }).Result;
            var tom = byNumber.Single();
            addin.DoAction(addin.GetActions(tom).Single(a => a.Action == "ShowRecord")).Wait();
            var activityType = tom.Type.RelatedDataRecordTypes.Single(t => t.Name == "Activity");
            var related = addin.GetRelatedData(tom, new[] { activityType }, 0, 10).Result.Cast<RelatedDataRecord>().ToList();

            Assert.Equal("Lead/a2", tom.Id);
            Assert.Equal("Tom Baker", tom.FirstName + " " + tom.LastName);
            Assert.Equal("Baker Ltd", tom.CompanyName);
            Assert.Equal(new[] { "Tara", "Tom" }, byName.Select(r => r.FirstName).OrderBy(n => n));
            Assert.Equal("Patel", byEmail.Single().LastName);
            Assert.Contains("https://run.leadsquared.com/LeadManagement/LeadDetails?LeadID=a2&pageNumber=1", _app.Desktop.Opened);
            Assert.Equal(2, related.Count);
        }

        [Fact]
        public void LogsACallAddsALeadAndSyncs()
        {
            var addin = Loaded("lsq2", "lsq-secret-1");
            var priya = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+442079460101", null), Count = 10 }).Result.Single();
            var activityTypes = priya.Type.RelatedDataRecordTypes.Where(t => t.Name == "Activity").ToArray();
            var before = addin.GetRelatedData(priya, activityTypes, 0, 100).Result.Length;
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayName = "Priya Patel", DialString = "+442079460101" }, Start = new DateTime(2024, 5, 6, 10, 30, 0, DateTimeKind.Utc), Duration = TimeSpan.FromSeconds(75), Direction = CallDirection.Incoming };
            var logged = addin.DoActivityAction(addin.GetActions(priya).Single(a => a.Action == "CreatePhoneActivity"), call).Result;
            var after = addin.GetRelatedData(priya, activityTypes, 0, 100).Result.Length;

            var lead = addin.CreateEmptyRecord("Lead");
            lead.SetValue(FieldWellKnownName.FirstName, "Nina");
            lead.SetValue(FieldWellKnownName.LastName, "Novak");
            var number = "+4411749" + new Random().Next(10000, 99999);
            lead.SetValue(FieldWellKnownName.Phone, number);
            var saved = addin.Save(lead).Result;
            var found = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(number, null), Count = 10 }).Result;
            var synced = Crm.Sync(addin).Where(o => o.AddressBookRecord != null).Select(o => o.AddressBookRecord.LastName).ToList();

            Assert.False(string.IsNullOrEmpty(logged.Id));
            Assert.Equal(before + 1, after);
            Assert.StartsWith("Lead/", saved.Id);
            Assert.Equal(saved.Id, found.Single().Id);
            Assert.Contains("Novak", synced);
            Assert.Contains("Patel", synced);
            Assert.True(synced.Count >= 4);
        }

        [Fact]
        public void WrongKeysAreRefusedAtLoad()
        {
            var addin = Crm.Create<LeadSquaredAddin>(_app, "lsq3");
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Access key"] = "lsq-access-1", ["Secret key"] = "wrong" });
            var error = Crm.Error(() => addin.Load(Crm.Storage(_app, "lsq3")).Wait());
            Assert.Equal(HttpStatusCode.Unauthorized, Assert.IsType<HttpResponseException>(error).StatusCode);
        }
    }
}
