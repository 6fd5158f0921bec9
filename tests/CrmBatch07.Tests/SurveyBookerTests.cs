using System;
using System.Linq;
using System.Net.Http;
using CrmAddin.SurveyBooker;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch07.Tests
{
    // Survey Booker (CrmAddin.SurveyBooker) against its stand-in (stubs/StubServers/Crm/SurveyBooker.cs, data stubs/data/surveybooker.json).
    [Collection("App")]
    public class SurveyBookerTests
    {
        private readonly App _app;

        public SurveyBookerTests(App app)
        {
            _app = app;
        }

        private SurveyBookerAddin Addin(string id, string key = "sb-key-1")
        {
            var addin = Crm.Create<SurveyBookerAddin>(_app, id, ("Host", "acme.surveybooker.co.uk"), ("API key", key));
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsCallersListsTheirJobsShowsAndLogsTheCall()
        {
            var addin = Addin("surveybooker1");

            var sally = addin.Search(Crm.ByNumber("+44 161 496 0042")).Result.Single();
            var bookers = addin.Search(Crm.ByName("Booker")).Result;
            var jobs = addin.GetRelatedData(sally, sally.Type.RelatedDataRecordTypes, 0, 10).Result;
            addin.DoAction(addin.GetActions(sally).Single(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { CallId = "c-1", Caller = new ActivityContact { DisplayName = "Sally Booker", DisplayTel = "0161 496 0042" },
                Called = new ActivityContact { DisplayName = "Agent" }, CausesActivity = CausesActivityContact.Caller, Completed = true,
                Start = DateTime.Now, Duration = TimeSpan.FromSeconds(30), Direction = CallDirection.Incoming };
            addin.DoActivityAction(addin.GetActions(jobs[1]).Single(a => a.Action == "CreatePhoneActivity"), call).Wait();

            Assert.Equal(new[] { "Sally Booker", "Contact" }, new[] { sally.ContactName, sally.ContactType });
            Assert.Equal(new[] { "Booker Surveys Ltd|Company", "Sally Booker|Contact" },
                bookers.Select(r => (r.ContactName ?? r.CompanyName) + "|" + r.ContactType).OrderBy(n => n));
            Assert.Equal(new[] { "Job 987", "Job 988" }, jobs.Cast<RelatedDataRecord>().Select(j => j.Title));
            Assert.Contains(_app.Desktop.Opened, u => u.StartsWith("https://acme.surveybooker.co.uk/#/contact-detail/42"));
            var get = new HttpRequestMessage(HttpMethod.Get, "https://api.surveybooker.co.uk/api/callSoftware/calls");
            get.Headers.Host = "acme.surveybooker.co.uk";
            var sent = JArray.Parse(new HttpClient().SendAsync(get).Result.Content.ReadAsStringAsync().Result).Last;
            Assert.Equal(new[] { "988", "contact", "42", "disconnect", "inBound" },
                new[] { (string)sent["jobId"], (string)sent["contactType"], (string)sent["contactId"], (string)sent["status"], (string)sent["direction"] });
        }

        [Fact]
        public void AddsAContact()
        {
            var addin = Addin("surveybooker2");
            var record = addin.CreateEmptyRecord(addin.RecordTypes.First().Id);
            record.FirstName = "Nina";
            record.LastName = "New";
            record.Phone = "+44 161 496 0077";

            var saved = addin.Save(record).Result;

            Assert.StartsWith("contact/", saved.Id);
            Assert.Contains(addin.Search(Crm.ByNumber("+44 161 496 0077")).Result, r => r.ContactName == "Nina New");
        }

        // A first save that leaves the host box empty still keeps the other settings.
        [Fact]
        public void SavesASetupWithoutAHost()
        {
            var addin = Crm.Create<SurveyBookerAddin>(_app, "surveybooker4", ("API key", "sb-key-1"));
            var config = addin.CreateConfiguration();
            config.LoadConfig(Crm.Storage(_app, "surveybooker4")).Wait();

            Assert.Equal("sb-key-1", config.Controls.First(c => c.Label == "API key").Value);
        }

        [Fact]
        public void AWrongApiKeyFailsTheLoadWithItsMessage()
        {
            Assert.Equal("Invalid API key", Crm.Error(() => Addin("surveybooker3", "wrong")).Message);
        }
    }
}
