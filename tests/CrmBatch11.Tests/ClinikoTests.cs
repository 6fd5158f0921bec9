using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Cliniko;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch11.Tests
{
    // Cliniko (CrmAddin.Cliniko) against its stand-in (stubs/StubServers/Crm/Cliniko.cs): cached sync of patients, contacts and users,
    // screen pop, a call logged for a patient, a new patient, a refused key.
    [Collection("App")]
    public class ClinikoTests
    {
        private readonly App _app;

        public ClinikoTests(App app)
        {
            _app = app;
        }

        private ClinikoAddin Loaded(string id, string key)
        {
            var addin = Crm.Create<ClinikoAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Api Key"] = key });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void SyncsTheRecordsAndShowsAPatient()
        {
            var addin = Loaded("cliniko1", "clinikokey1-au1");
            var records = Crm.Sync(addin).Select(o => o.AddressBookRecord).ToList();
            var paula = records.Single(r => r.LastName == "Patient");
            addin.DoAction(addin.GetActions(paula).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Contains("Carla Referrer", records.Select(r => r.FirstName + " " + r.LastName));
            Assert.Contains("Doris Dentist", records.Select(r => r.FirstName + " " + r.LastName));
            Assert.Contains("0412345678", paula.TelephoneNumbers);
            Assert.Contains("https://smileclinic.au1.cliniko.com/patients/1001", _app.Desktop.Opened);
        }

        [Fact]
        public void LogsACallForAPatientAndShowsIt()
        {
            var addin = Loaded("cliniko2", "clinikokey1-au1");
            var patient = Crm.Sync(addin).Select(o => o.AddressBookRecord).Single(r => r.LastName == "Pain");
            var contact = Crm.Sync(addin).Select(o => o.AddressBookRecord).Single(r => r.LastName == "Referrer");
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayTel = "03 9876 5432" }, Called = new ActivityContact { DisplayTel = "100" }, Start = DateTime.UtcNow, Direction = CallDirection.Incoming };

            var action = addin.GetActions(patient).Single(a => a.Action == "CreatePhoneActivityAndShow");
            var logged = addin.DoActivityAction(action, call).Result;

            Assert.Same(patient, logged);
            Assert.Contains(_app.Desktop.Opened, u => u.StartsWith("https://smileclinic.au1.cliniko.com/patients/1002/communications/"));
            Assert.DoesNotContain(addin.GetActions(contact), a => a.Action.StartsWith("CreatePhoneActivity"));
        }

        [Fact]
        public void AddsAPatient()
        {
            var addin = Loaded("cliniko3", "clinikokey1-au1");
            var record = addin.CreateEmptyRecord("Patient");
            record.SetValue(FieldWellKnownName.FirstName, "Nina");
            record.SetValue(FieldWellKnownName.LastName, "Newpatient");
            record.SetValue(FieldWellKnownName.Email, "nina@example.com");

            var saved = addin.Save(record).Result;

            Assert.StartsWith("patients/", saved.Id);
            Assert.Equal("nina@example.com", saved.Email);
            Assert.Contains(Crm.Sync(addin), o => o.AddressBookRecord.Id == saved.Id && o.AddressBookRecord.FirstName == "Nina");
        }

        [Fact]
        public void AWrongKeyIsRefusedAtLoad()
        {
            var addin = Crm.Create<ClinikoAddin>(_app, "cliniko4");
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Api Key"] = "wrong-au1" });
            var error = Crm.Error(() => addin.Load(Crm.Storage(_app, "cliniko4")).Wait());
            Assert.StartsWith("Unauthorized", error.Message);
        }
    }
}
