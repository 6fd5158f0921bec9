using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using CrmAddin.JobAdder;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch07.Tests
{
    // JobAdder (CrmAddin.JobAdder) against its stand-in (stubs/StubServers/Crm/JobAdder.cs). The browser sign-in goes through a fixed
    // callback address the harness has not, so the tokens of an earlier sign-in are in the storage (the stale access token
    // is renewed): caller lookup, name search, show, related notes and jobs, a call note, a new contact, cached sync, and a
    // refused renewal.
    [Collection("App")]
    public class JobAdderTests
    {
        private readonly App _app;

        public JobAdderTests(App app)
        {
            _app = app;
        }

        private JobAdderAddin Loaded(string id, string refreshToken)
        {
            var addin = Crm.Create<JobAdderAddin>(_app, id);
            var tokens = new JObject { ["access_token"] = "ja-at-stale", ["refresh_token"] = refreshToken };
            var settings = new JObject { ["Version"] = 1, ["EnabledRecordTypeNames"] = new JArray("Candidates", "Companies", "Contacts"), ["OAuthTokens"] = tokens.ToString() };
            Crm.Storage(_app, id).SetString("config.json", settings.ToString()).Wait();
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        // Reads a whole cached sync through the add-in's cursor.
        private static List<CursorOperation> Sync(ICursorFeature addin)
        {
            var cursor = addin.GetCursor(new CursorParameters { StartFromTheBeginning = true });
            var all = new List<CursorOperation>();
            using (var cts = new CancellationTokenSource(20000))
            {
                CursorOperation[] page;
                while ((page = cursor.MoveNext(cts.Token).Result).Length > 0)
                    all.AddRange(page);
            }
            return all;
        }

        private static SearchParameters Number(string n) => new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(n, null), Count = 10 };

        [Fact]
        public void FindsCandidatesContactsAndCompaniesAndShowsThem()
        {
            var addin = Loaded("jad1", "ja-rt-signed-in");

            var olivia = addin.Search(Number("+61412000101")).Result.Single();
            var harts = addin.Search(new SearchParameters { Names = new[] { "Hart" }, Count = 10 }).Result;
            var liam = addin.Search(new SearchParameters { Id = "contacts/202", Count = 1 }).Result.Single();
            addin.DoAction(addin.GetActions(olivia).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal("Olivia Hart", olivia.ContactName);
            Assert.Equal("Candidate", olivia.Type.Name);
            Assert.Equal(new[] { "Grace Hart", "Olivia Hart" }, harts.Select(r => r.ContactName).OrderBy(n => n));
            Assert.Equal("Outback Mining", liam.CompanyName);
            Assert.Contains("https://acme.jobadder.com/candidates/101", _app.Desktop.Opened);
        }

        [Fact]
        public void ShowsRelatedDataAndLogsACallNote()
        {
            var addin = Loaded("jad2", "ja-rt-signed-in");
            var grace = addin.Search(Number("+61290003003")).Result.Single();
            var jobs = addin.GetRelatedData(grace, grace.Type.RelatedDataRecordTypes.Where(t => t.Name == "Jobs").ToArray(), 0, 10).Result;
            var call = new CallActivityObject
            {
                CallId = Guid.NewGuid().ToString("N"),
                Caller = new ActivityContact { DisplayName = "Grace", DialString = "+61290003003", DisplayTel = "+61290003003" },
                Called = new ActivityContact { DisplayName = "Agent", DialString = "+61290009999", DisplayTel = "+61290009999" },
                Start = new DateTime(2024, 5, 6, 9, 0, 0, DateTimeKind.Utc),
                Duration = TimeSpan.FromSeconds(65),
                Direction = CallDirection.Incoming,
                Completed = true,
            };
            var logged = addin.DoActivityAction(addin.GetActions(grace).Single(a => a.Action == "CreatePhoneActivity"), call).Result;
            var notes = addin.GetRelatedData(grace, grace.Type.RelatedDataRecordTypes.Where(t => t.Name == "Notes").ToArray(), 0, 50).Result.Cast<RelatedDataRecord>().ToList();

            Assert.Equal("Site Manager", ((RelatedDataRecord)jobs.Single()).Title);
            Assert.Equal("contacts/201/note", logged.Id);
            Assert.Equal(call.Description, notes.First().Title);
            Assert.Contains(notes, n => n.Title == "Met at the expo");
        }

        [Fact]
        public void AddsAContactAndSyncsEveryKind()
        {
            var addin = Loaded("jad3", "ja-rt-signed-in");
            var contact = addin.CreateEmptyRecord("contacts");
            var last = "Quinn" + new Random().Next(1000, 9999);
            contact.SetValue(FieldWellKnownName.FirstName, "Ava");
            contact.SetValue(FieldWellKnownName.LastName, last);
            contact.SetValue(FieldWellKnownName.ContactName, "Ava " + last);
            contact.SetValue(FieldWellKnownName.Email, "ava@quinn.example");
            var saved = addin.Save(contact).Result;
            var found = addin.Search(new SearchParameters { Names = new[] { last }, Count = 10 }).Result.Single();
            var synced = Sync(addin).Where(o => o.AddressBookRecord != null).Select(o => o.AddressBookRecord).ToList();

            Assert.StartsWith("contacts/", saved.Id);
            Assert.Equal(saved.Id, found.Id);
            Assert.Equal("ava@quinn.example", found.Email);
            Assert.True(new[] { "Olivia Hart", "Noah Reid", "Grace Hart", "Liam Brooks", "Harbour Build", "Outback Mining", "Ava " + last }
                .All(n => synced.Any(r => r.ContactName == n)));
        }

        // The renewed sign-in's instance is stored, so the links of a later start keep their host.
        [Fact]
        public void StoresTheInstanceOfTheRenewedSignIn()
        {
            Loaded("jad5", "ja-rt-signed-in");

            App.Until(() => (string)JObject.Parse(Crm.Storage(_app, "jad5").GetString("config.json").Result)["Instance"] == "acme");
        }

        [Fact]
        public void ARefusedRenewalFailsTheLoad()
        {
            var error = Crm.Error(() => Loaded("jad4", "ja-rt-revoked"));
            Assert.Equal(HttpStatusCode.BadRequest, Assert.IsType<HttpResponseException>(error).StatusCode);
        }
    }
}
