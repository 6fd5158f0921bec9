using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CrmAddin.ActCloud;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch07.Tests
{
    // Act! Premium Cloud (CrmAddin.ActCloud) against its stand-in (stubs/StubServers/Crm/ActCloud.cs, data stubs/data/actcloud.json).
    [Collection("App")]
    public class ActCloudTests
    {
        private readonly App _app;

        public ActCloudTests(App app)
        {
            _app = app;
        }

        private ActCloudAddin Addin(string id, string password = "act-secret")
        {
            var addin = Crm.Create<ActCloudAddin>(_app, id, ("URL", "https://actcloud.example/APFW"), ("Username", "agent"), ("Password", password), ("Database", "AcmeDB"));
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsContactsAndCompaniesByNumberAndNameAndShowsTheRecord()
        {
            var addin = Addin("actcloud1");

            var rhea = addin.Search(Crm.ByNumber("+44 7700 900601")).Result.Single();
            var mosses = addin.Search(Crm.ByName("Moss")).Result;
            addin.DoAction(addin.GetActions(rhea).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal("Rhea Moss", rhea.ContactName);
            Assert.Equal("Moss Joinery", rhea.CompanyName);
            Assert.Equal(new[] { "Carl Moss|Contact", "Moss Joinery|Company", "Rhea Moss|Contact" },
                mosses.Select(r => (r.ContactName ?? r.CompanyName) + "|" + r.Type.Name).OrderBy(n => n));
            Assert.Contains("https://actcloud.example/APFW/contacts/ContactDetail.aspx?id=8f1c0000-0000-4000-8000-000000000001", _app.Desktop.Opened);
        }

        [Fact]
        public void LogsACallAsHistoryThatTheRelatedDataThenShows()
        {
            var addin = Addin("actcloud2");
            var rhea = addin.Search(Crm.ByNumber("+44 113 496 0601")).Result.Single();
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayName = "Rhea Moss", DisplayTel = "0113 496 0601" }, Called = new ActivityContact { DisplayName = "Agent" }, Start = DateTime.UtcNow, Duration = TimeSpan.FromMinutes(2), Direction = CallDirection.Incoming, Completed = true };

            var logged = addin.DoActivityAction(addin.GetActions(rhea).Single(a => a.Action == "CreatePhoneActivity"), call).Result;
            var related = addin.GetRelatedData(rhea, rhea.Type.RelatedDataRecordTypes, 0, 50).Result.Cast<RelatedDataRecord>().ToList();

            Assert.Contains(related, r => r.Type.Id == "history" && r.Id == logged.Id);
            Assert.Contains(related, r => r.Type.Id == "opportunities" && r.Title == "Kitchen refit");
            Assert.Contains(related, r => r.Type.Id == "groups" && r.Title == "Trade customers");
            Assert.DoesNotContain(related, r => r.Title == "Shop fitting");
        }

        [Fact]
        public void SyncsContactsAndCompanies()
        {
            var addin = Addin("actcloud3");
            var cursor = addin.GetCursor(new CursorParameters { StartFromTheBeginning = true, MaxPageSize = 2 });
            var records = new List<AddressBookRecord>();
            using (var cts = new CancellationTokenSource(20000))
            {
                CursorOperation[] page;
                while ((page = cursor.MoveNext(cts.Token).Result).Length > 0)
                    records.AddRange(page.Select(o => o.AddressBookRecord));
            }

            Assert.Contains(new[] { "Rhea Moss", "Carl Moss", "Dina Ford" }, n => records.Any(r => r.ContactName == n));
            Assert.Contains(records, r => r.Type.Name == "Company" && r.CompanyName == "Ford Optics");
        }

        [Fact]
        public void AddsAContactLinkedToItsCompany()
        {
            var addin = Addin("actcloud4");
            var last = "Lark" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("contacts");
            record.SetValue(FieldWellKnownName.FirstName, "Noel");
            record.SetValue(FieldWellKnownName.LastName, last);
            record.CompanyName = "Ford Optics";

            var saved = addin.Save(record).Result;

            var found = addin.Search(Crm.ByName(last)).Result.Single();
            Assert.Equal(saved.Id, found.Id);
            Assert.Equal("Noel " + last, found.ContactName);
            Assert.Equal("Ford Optics", found.CompanyName);
        }

        [Fact]
        public void AContactWithoutLastNameOrAWrongPasswordIsRefused()
        {
            var addin = Addin("actcloud5");
            var record = addin.CreateEmptyRecord("contacts");
            record.SetValue(FieldWellKnownName.FirstName, "Noel");

            Assert.EndsWith("field requires a value.", Assert.IsType<ArgumentException>(Crm.Error(() => addin.Save(record).Wait())).Message);
            Assert.IsType<UserFriendlyException>(Crm.Error(() => Addin("actcloud6", "wrong")));
        }
    }
}
