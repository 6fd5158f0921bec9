using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CrmAddin.Otys;
using CrmAddin.Otys.JsonRpc;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch04.Tests
{
    // OTYS (CrmAddin.Otys) against its JSON-RPC stand-in (stubs/StubServers/Crm/Otys.cs, data stubs/data/otys.json).
    [Collection("App")]
    public class OtysTests
    {
        private readonly App _app;

        public OtysTests(App app)
        {
            _app = app;
        }

        private OtysAddin Addin(string id, string key = "otys-test-key") =>
            Crm.Loaded<OtysAddin>(_app, id, ("Subdomain", "acme"), ("API Key", key));

        [Fact]
        public void FindsCallerByNumberAndSearchesByName()
        {
            var addin = Addin("otys1");

            var candidate = addin.Search(Crm.ByNumber("+31 6 12345002", 4420)).Result;
            var company = addin.Search(Crm.ByNumber("+31 20 1234567", 4420)).Result;
            var annas = addin.Search(Crm.ByName("anna")).Result;
            var bakkers = addin.Search(Crm.ByName("bakker")).Result;

            Assert.Equal("Pieter", Assert.Single(candidate).FirstName);
            Assert.Equal("Bakker Bouw BV", Assert.Single(company).CompanyName);
            Assert.Equal(new[] { "Bakker", "de Vries" }, annas.Select(r => r.LastName).OrderBy(n => n));
            Assert.Equal(new[] { "c3", "r1", "rc1" }, bakkers.Select(r => r.Id).OrderBy(i => i));
        }

        [Fact]
        public void ShowsRecordAndLogsCall()
        {
            var addin = Addin("otys2");
            var anna = addin.Search(new SearchParameters { Id = "Candidate/c1", Count = 10 }).Result.Single(r => r.Type.Id == "Candidate");

            addin.DoAction(addin.GetActions(anna).First(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { Start = DateTime.Now.AddMinutes(-2), Duration = TimeSpan.FromMinutes(2), Direction = CallDirection.Incoming };
            var activity = addin.DoActivityAction(addin.GetActions(anna).First(a => a.Action == "CreatePhoneActivityAndShow"), call).Result;

            Assert.Contains("https://acme.otysapp.com/nl/modular.html#/candidates/c1", _app.Desktop.Opened);
            Assert.StartsWith("a", activity.Id);
            Assert.Contains("https://acme.otysapp.com/nl/modular.html#/activities/" + activity.Id, _app.Desktop.Opened);
        }

        [Fact]
        public void AddsCandidateAndCustomerContact()
        {
            var addin = Addin("otys3");
            var name = "Visser" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var candidate = addin.CreateEmptyRecord("Candidate");
            candidate.SetValue(FieldWellKnownName.FirstName, "Eva");
            candidate.SetValue(FieldWellKnownName.LastName, name);
            candidate.SetValue(FieldWellKnownName.Email, "eva@visser.example");
            var contact = addin.CreateEmptyRecord("CustomerContact");
            contact.SetValue(FieldWellKnownName.FirstName, "Joost");
            contact.SetValue(FieldWellKnownName.LastName, name);
            contact.SetValue(FieldWellKnownName.CompanyName, name + " BV");

            var savedCandidate = addin.Save(candidate).Result;
            var savedContact = addin.Save(contact).Result;
            var found = addin.Search(Crm.ByName(name)).Result;

            Assert.Equal(new[] { "Candidate", "Customer", "CustomerContact" }, found.Select(r => r.Type.Id).OrderBy(t => t));
            Assert.Contains(found, r => r.Id == savedCandidate.Id && r.Email == "eva@visser.example");
            Assert.Contains(found, r => r.Id == savedContact.Id && r.CompanyName == name + " BV");
        }

        [Fact]
        public void CachedSyncListsEveryRecord()
        {
            var addin = Addin("otys4");
            var ids = new List<string>();
            var cursor = addin.GetCursor(new CursorParameters { StartFromTheBeginning = true, MaxPageSize = 2 });
            CursorOperation[] batch;
            while ((batch = cursor.MoveNext(CancellationToken.None).Result).Length > 0)
                ids.AddRange(batch.Select(o => o.AddressBookRecord.Id));

            Assert.Subset(ids.ToHashSet(), new[] { "c1", "c2", "c3", "r1", "r2", "rc1" }.ToHashSet());
        }

        [Fact]
        public void RefusedKeyAndMissingNameGiveTheirMessages()
        {
            var refused = Crm.Failure(() => Addin("otys5", "wrong-key"));
            var addin = Addin("otys6");
            var candidate = addin.CreateEmptyRecord("Candidate");
            candidate.SetValue(FieldWellKnownName.FirstName, "Eva");
            var missing = Crm.Failure(() => addin.Save(candidate).Wait());

            Assert.Equal("Invalid API key", Assert.IsType<OtysException>(refused).Message);
            Assert.Contains("require", Assert.IsType<ArgumentException>(missing).Message);
        }
    }
}
