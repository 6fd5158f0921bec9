using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using CrmAddin.Opendental;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmBatch09.Tests
{
    // Open Dental (CrmAddin.Opendental) against its stand-in (stubs/StubServers/Crm/Opendental.cs): caller lookup, name search, a call
    // comm log, a new patient, cached sync; a wrong API key.
    [Collection("App")]
    public class OpendentalTests
    {
        private readonly App _app;

        public OpendentalTests(App app)
        {
            _app = app;
        }

        private OpendentalAddin Loaded(string id, string customerKey)
        {
            var addin = Crm.Create<OpendentalAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Customer API key"] = customerKey, ["Developer key"] = "dev-key-1" });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        private static AddressBookRecord[] Search(OpendentalAddin addin, SearchParameters p)
        {
            p.Count = 10;
            return addin.Search(p).Result;
        }

        [Fact]
        public void FindsTheCallerSearchesByNameLogsACallAndAddsAPatient()
        {
            var addin = Loaded("opendental1", "cust-key-1");

            var caller = Search(addin, new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+15035550911", null) });
            var ortegas = Search(addin, new SearchParameters { Names = new[] { "ortega" } });
            var log = addin.GetActions(Assert.Single(caller)).Single(a => a.Action == "CreatePhoneActivity");
            var commlog = addin.DoActivityAction(log, new CallActivityObject { Caller = new ActivityContact { DisplayTel = "+1 503 555 0911" }, Start = DateTime.UtcNow, Direction = CallDirection.Incoming }).Result;

            var last = "Quarry" + new string(Guid.NewGuid().ToString("N").Where(char.IsLetter).ToArray());
            var patient = addin.CreateEmptyRecord("patients");
            patient.SetValue(FieldWellKnownName.FirstName, "Quinn");
            patient.SetValue(FieldWellKnownName.LastName, last);
            patient.SetValue(FieldWellKnownName.Phone, "+1 503 555 0199");
            var saved = addin.Save(patient).Result;
            var found = Search(addin, new SearchParameters { Names = new[] { "Quinn", last } });

            Assert.Equal("patients/11", caller[0].Id);
            Assert.Equal(new[] { "patients/11", "patients/12" }, ortegas.Select(r => r.Id).OrderBy(i => i));
            Assert.NotNull(commlog.Id);
            Assert.Equal(saved.Id, Assert.Single(found).Id);
            Assert.Equal("+1 503 555 0199", found[0].Phone);
        }

        [Fact]
        public void SyncsPatientsAndClinics()
        {
            var addin = Loaded("opendental2", "cust-key-1");

            var records = Crm.Sync(addin).Where(o => o.AddressBookRecord != null).Select(o => o.AddressBookRecord).ToList();

            Assert.Contains(records, r => r.Id == "clinics/1" && r.CompanyName == "Downtown Dental");
            Assert.Contains(records, r => r.Id == "patients/13" && r.FirstName == "Priya");
        }

        // A later sync lists the clinics again in full (they have no delta support); they stay in the cache.
        [Fact]
        public void ALaterSyncKeepsTheClinics()
        {
            var addin = Loaded("opendental4", "cust-key-1");
            Crm.Sync(addin);

            var ops = Crm.Sync(addin, fromTheBeginning: false);

            Assert.Equal(CursorOperationType.Changed, Assert.Single(ops, o => o.AddressBookRecord?.Id == "clinics/1").OperationType);
        }

        // A sync the server refuses ends with that error rather than as an empty success.
        [Fact]
        public void ARefusedSyncEndsWithTheError()
        {
            var addin = Loaded("opendental5", "wrong");
            var error = Crm.Error(() => Crm.Sync(addin));
            Assert.Equal(HttpStatusCode.Unauthorized, Assert.IsType<HttpResponseException>(error).StatusCode);
        }

        [Fact]
        public void AWrongKeyIsRefused()
        {
            var addin = Loaded("opendental3", "wrong");
            var error = Crm.Error(() => Search(addin, new SearchParameters { Names = new[] { "ortega" } }));
            Assert.Equal(HttpStatusCode.Unauthorized, Assert.IsType<HttpResponseException>(error).StatusCode);
        }
    }
}
