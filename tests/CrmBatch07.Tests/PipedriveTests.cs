using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CrmAddin.Pipedrive;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch07.Tests
{
    // Pipedrive (CrmAddin.Pipedrive) against its stand-in (stubs/StubServers/Crm/Pipedrive.cs, data stubs/data/pipedrive.json).
    [Collection("App")]
    public class PipedriveTests
    {
        private readonly App _app;

        public PipedriveTests(App app)
        {
            _app = app;
        }

        private PipedriveAddin Addin(string id, string key = "pd-token-1")
        {
            var addin = Crm.Create<PipedriveAddin>(_app, id, ("API key", key));
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsPersonsByNumberAndNameAndShowsTheRecord()
        {
            var addin = Addin("pipedrive1");

            var iris = addin.Search(Crm.ByNumber("+44 7700 900401")).Result.Single();
            var vales = addin.Search(Crm.ByName("Vale")).Result;
            addin.DoAction(addin.GetActions(iris).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal("Iris Vale", iris.ContactName);
            Assert.Equal("Vale Bakery", iris.CompanyName);
            Assert.Equal(new[] { "Iris Vale", "Tom Vale" }, vales.Select(r => r.ContactName).OrderBy(n => n));
            Assert.Contains("https://acme.pipedrive.com/person/401", _app.Desktop.Opened);
        }

        [Fact]
        public void LogsACallThatTheRelatedDataThenShows()
        {
            var addin = Addin("pipedrive2");
            var iris = addin.Search(new IXRIRIX.Common.Core.SearchParameters { Id = "401", Count = 1 }).Result.Single();
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayName = "Iris Vale", DisplayTel = "07700 900401" }, Called = new ActivityContact { DisplayName = "Agent" }, Start = DateTime.UtcNow, Duration = TimeSpan.FromMinutes(4), Direction = CallDirection.Incoming, Completed = true };

            var logged = addin.DoActivityAction(addin.GetActions(iris).Single(a => a.Action == "CreatePhoneActivity"), call).Result;
            var related = addin.GetRelatedData(iris, iris.Type.RelatedDataRecordTypes, 0, 50).Result.Cast<RelatedDataRecord>().ToList();

            Assert.Contains(related, r => r.Type.Id == "activities" && r.Id == logged.Id && r.Title == call.Subject);
            Assert.Contains(related, r => r.Type.Id == "deals" && r.Title == "Bread ovens");
            Assert.Contains(related, r => r.Type.Id == "notes" && r.Description == "Prefers calls after 10");
            Assert.Contains(related, r => r.Type.Id == "leads" && r.Title == "Second shop");
            Assert.DoesNotContain(related, r => r.Title == "Flour supply");
        }

        [Fact]
        public void SyncsEveryPersonPageByPage()
        {
            var addin = Addin("pipedrive3");
            var cursor = addin.GetCursor(new CursorParameters { StartFromTheBeginning = true, MaxPageSize = 2 });
            var records = new List<AddressBookRecord>();
            using (var cts = new CancellationTokenSource(20000))
            {
                CursorOperation[] page;
                while ((page = cursor.MoveNext(cts.Token).Result).Length > 0)
                    records.AddRange(page.Select(o => o.AddressBookRecord));
            }

            Assert.Contains(new[] { "Iris Vale", "Tom Vale", "Ada Harbour" }, n => records.Any(r => r.ContactName == n));
            Assert.Equal("Harbour Tools", records.Single(r => r.ContactName == "Ada Harbour").CompanyName);
        }

        [Fact]
        public void AddsAPersonWithANewOrganisation()
        {
            var addin = Addin("pipedrive4");
            var tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord(addin.RecordTypes.Single().Id);
            record.SetValue(FieldWellKnownName.ContactName, "Mina Lowe" + tag);
            record.SetValue(FieldWellKnownName.Phone, "+44 20 7946 0777");
            record.CompanyName = "Lowe Glass " + tag;

            var saved = addin.Save(record).Result;

            var found = addin.Search(Crm.ByName("Mina", "Lowe" + tag)).Result.Single();
            Assert.Equal(saved.Id, found.Id);
            Assert.Equal("Lowe Glass " + tag, found.CompanyName);
            Assert.Contains("+44 20 7946 0777", found.TelephoneNumbers);
        }

        [Fact]
        public void AWrongApiKeyIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Addin("pipedrive5", "wrong"));
            Assert.Equal("unauthorized access", Assert.IsType<UserFriendlyException>(error).Message);
        }
    }
}
