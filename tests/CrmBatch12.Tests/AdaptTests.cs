using System.Collections.Generic;
using System.Linq;
using CrmAddin.Adapt;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmBatch12.Tests
{
    // Adapt (CrmAddin.Adapt) against its stand-in (stubs/StubServers/Crm/Adapt.cs, data stubs/data/adapt.json), set up through its
    // settings page: a candidate found by number (a wildcard pattern) and a contact by number (the forms of the number
    // are tried in turn) with its company's name, contacts by name, screen pop, a candidate's related records, and a wrong
    // password.
    [Collection("App")]
    public class AdaptTests
    {
        private readonly App _app;

        public AdaptTests(App app)
        {
            _app = app;
        }

        private AdaptAddin Loaded(string id, string password = "s3cret")
        {
            var addin = Crm.Create<AdaptAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["URL"] = "https://adapt.acme.example", ["Domain"] = "ACME", ["Username"] = "agent", ["Password"] = password, ["Profile"] = "Recruiter" });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        private static SearchParameters ByNumber(string e164) => new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(e164, AreaProvider.Default.FindAreaById(4420)), Count = 5 };

        [Fact]
        public void FindsCallersByNumberAndContactsByNameAndShowsOne()
        {
            var addin = Loaded("adapt1");

            var candidate = Assert.Single(addin.Search(ByNumber("+447700900456")).Result);
            var contact = Assert.Single(addin.Search(ByNumber("+447700900321")).Result);
            var hoppers = addin.Search(new SearchParameters { Names = new[] { "hopper" }, Count = 5 }).Result;
            addin.DoAction(addin.GetActions(contact).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal("17:1568", candidate.Id);
            Assert.Equal("Ada Lovelace", candidate.ContactName);
            Assert.Equal("Grace Hopper", contact.ContactName);
            Assert.Equal("Harbour Logistics Ltd", contact.CompanyName);
            Assert.Equal(new[] { "Alan Hopper", "Grace Hopper" }, hoppers.Select(r => r.ContactName).OrderBy(n => n));
            Assert.Contains("https://adapt.acme.example/ext_request.html?entityId=5:2201", _app.Desktop.Opened);
        }

        [Fact]
        public void ListsACandidatesRelatedRecords()
        {
            var addin = Loaded("adapt2");
            var ada = addin.Search(new SearchParameters { EmailAddress = "ada@lovelace.example", Count = 5 }).Result.Single();

            var related = addin.GetRelatedData(ada, ada.Type.RelatedDataRecordTypes, 0, 20).Result.Cast<RelatedDataRecord>().ToList();

            Assert.Equal(new[] { "31:90", "41:7", "42:3" }, related.Select(r => r.Id).OrderBy(i => i));
            Assert.Contains(related, r => r.Title == "Analyst" && r.Description == "Six-month contract");
        }

        [Fact]
        public void AWrongPasswordIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Loaded("adapt3", "wrong"));

            Assert.Contains("Invalid login id or password", error.Message);
        }
    }
}
