using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using CrmAddin.ServiceM8;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch08.Tests
{
    // ServiceM8 (CrmAddin.ServiceM8) against its stand-in (stubs/StubServers/Crm/ServiceM8.cs): cached sync of client, job and staff
    // contacts with their company names, a call note, a new client contact, a refused login.
    [Collection("App")]
    public class ServiceM8Tests
    {
        private readonly App _app;

        public ServiceM8Tests(App app)
        {
            _app = app;
        }

        private ServiceM8Addin Loaded(string id, string password)
        {
            var addin = Crm.Create<ServiceM8Addin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Username"] = "ops@plumbing.example", ["Password"] = password });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void SyncsContactsAndLogsACallNote()
        {
            var addin = Loaded("servicem8a", "m8-secret");
            var records = Crm.Sync(addin).Select(o => o.AddressBookRecord).ToList();
            var hana = records.Single(r => r.LastName == "Okoro");
            var log = addin.GetActions(hana).Single(a => a.Action == "CreatePhoneActivity");
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayName = "Hana Okoro", DisplayTel = "02 9555 0101" }, Called = new ActivityContact { DisplayName = "Amy" }, Start = DateTime.UtcNow, Direction = IXRIRIX.Common.CallDirection.Incoming };

            addin.DoActivityAction(log, call).Wait();

            // Contacts without a phone (Ruth Nguyen) stay out of the cache.
            Assert.Equal(new[] { "Amy Office", "Dev Patel", "Hana Okoro", "Ida Moss", "Sam Lee", "Tom Fitter" },
                records.Select(r => r.FirstName + " " + r.LastName).OrderBy(n => n));
            Assert.Equal("Harbour Cafe", hana.CompanyName);
            Assert.Equal("Northside Dental", records.Single(r => r.LastName == "Lee").CompanyName);
            var note = Assert.Single(Get("note.json?$filter=related_object_uuid eq 'c-100'"));
            Assert.Equal("company", (string)note["related_object"]);
            Assert.Contains("Call from Hana Okoro to Amy", (string)note["note"]);
        }

        [Fact]
        public void AddsAClientContactToANewCompany()
        {
            var addin = Loaded("servicem8b", "m8-secret");
            var company = "Quay Books " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var type = addin.RecordTypes.Single(t => t.Name == "Client Contact");
            var record = addin.CreateEmptyRecord(type.Id);
            record.SetValue(FieldWellKnownName.FirstName, "Lou");
            record.SetValue(FieldWellKnownName.LastName, "Reid");
            record.SetValue(FieldWellKnownName.Phone, "02 9555 0300");
            record.CompanyName = company;

            var saved = addin.Save(record).Result;

            var created = Assert.Single(Get($"company.json?$filter=name eq '{company}'"));
            var contact = Assert.Single(Get($"companycontact.json?$filter=company_uuid eq '{created["uuid"]}'"));
            Assert.Equal("Reid", (string)contact["last"]);
            Assert.StartsWith("companycontact:" + contact["uuid"], saved.Id);
        }

        [Fact]
        public void AWrongPasswordIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Loaded("servicem8c", "wrong"));
            Assert.IsType<UserFriendlyException>(error);
            Assert.Equal("Authentication failed.", error.Message);
        }

        // Reads the stand-in's store the way the API lists it.
        private static JArray Get(string uri)
        {
            using (var http = new HttpClient { BaseAddress = new Uri("https://api.servicem8.com/api_1.0/") })
            {
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("ops@plumbing.example:m8-secret")));
                return JArray.Parse(http.GetStringAsync(uri).Result);
            }
        }
    }
}
