using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CrmAddin.WebCrm;
using CrmAddin.WebCrm.Api;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch04.Tests
{
    // webCRM (CrmAddin.WebCrm) against its stand-in (stubs/StubServers/Crm/WebCrm.cs, data stubs/data/webcrm.json), which answers the
    // add-in's SQL-like queries.
    [Collection("App")]
    public class WebCrmTests
    {
        private readonly App _app;

        public WebCrmTests(App app)
        {
            _app = app;
        }

        private WebCrmAddin Addin(string id, string token = "webcrm-app-token-1") => Crm.Loaded<WebCrmAddin>(_app, id, ("App token", token));

        [Fact]
        public void FindsCallerByNumberAndSearchesByName()
        {
            var addin = Addin("webcrm1");

            var mobile = addin.Search(Crm.ByNumber("07700 900411", 4420)).Result;
            var company = addin.Search(Crm.ByNumber("0161 496 0402", 4420)).Result;
            var holms = addin.Search(Crm.ByName("holm")).Result;

            Assert.Equal("Person:601:501", Assert.Single(mobile).Id);
            Assert.Equal("Nordic Sails ApS", mobile[0].CompanyName);
            Assert.Equal("Organisation:502", Assert.Single(company).Id);
            Assert.Equal(new[] { "Person:601:501", "Person:602:502" }, holms.Select(r => r.Id).OrderBy(i => i));
        }

        [Fact]
        public void ShowsRecordAndLogsACall()
        {
            var addin = Addin("webcrm2");
            var mette = addin.Search(new IXRIRIX.Common.Core.SearchParameters { Id = "Person:601:501", Count = 10 }).Result.Single();

            addin.DoAction(addin.GetActions(mette).Single(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-2), Duration = TimeSpan.FromMinutes(2), Direction = CallDirection.Outgoing, Completed = true };
            var activity = addin.DoActivityAction(addin.GetActions(mette).Single(a => a.Action == "CreatePhoneActivityAndShow"), call).Result;

            Assert.Equal("Mette Holm", mette.ContactName);
            Assert.Contains("https://app.webcrm.com/MainMenu/Persons/PersonView.aspx?ActionType=view&eId=601", _app.Desktop.Opened);
            Assert.StartsWith("Activity:", activity.Id);
            Assert.Contains(_app.Desktop.Opened, u => u == "https://app.webcrm.com/MainMenu/Activities/ActivityView.aspx?ActionType=view&eId=" + activity.Id.Split(':')[1]);
        }

        [Fact]
        public void AddsAPersonToAnExistingOrganisationAndANewOne()
        {
            var addin = Addin("webcrm3");
            var last = "Berg" + Guid.NewGuid().ToString("N").Substring(0, 6);
            AddressBookRecord Person(string first, string company)
            {
                var record = addin.CreateEmptyRecord("Person");
                record.SetValue(FieldWellKnownName.FirstName, first);
                record.SetValue(FieldWellKnownName.LastName, last);
                record.SetValue(FieldWellKnownName.CompanyName, company);
                return addin.Save(record).Result;
            }

            var ida = Person("Ida", "Fjord Fisk A/S");
            var emil = Person("Emil", last + " Design");
            var found = addin.Search(Crm.ByName(last)).Result;

            Assert.EndsWith(":502", ida.Id);
            Assert.DoesNotContain(new[] { ":501", ":502" }, s => emil.Id.EndsWith(s));
            Assert.Equal(new[] { "Emil " + last, "Ida " + last, }, found.Where(r => r.Type.Id == "Person").Select(r => r.ContactName).OrderBy(n => n));
            Assert.Contains(found, r => r.Type.Id == "Organisation" && r.CompanyName == last + " Design");
        }

        [Fact]
        public void CachedSyncListsEveryPersonAndOrganisation()
        {
            var addin = Addin("webcrm4");
            var ids = new List<string>();
            var cursor = addin.GetCursor(new CursorParameters { StartFromTheBeginning = true });
            CursorOperation[] batch;
            while ((batch = cursor.MoveNext(CancellationToken.None).Result).Length > 0)
                ids.AddRange(batch.Where(o => o.AddressBookRecord != null).Select(o => o.AddressBookRecord.Id));

            Assert.Subset(ids.ToHashSet(), new[] { "Organisation:501", "Organisation:502", "Person:601:501", "Person:602:502", "Person:603:501" }.ToHashSet());
        }

        [Fact]
        public void ARefusedAppTokenGivesItsMessage()
        {
            var refused = Crm.Failure(() => Addin("webcrm5", "wrong-token"));

            Assert.Equal("The app token is not valid.", Assert.IsType<WebCrmException>(refused).Message);
        }
    }
}
