using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using CrmAddin.ServiceTitan;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch06.Tests
{
    // ServiceTitan (CrmAddin.ServiceTitan) against its stand-in (stubs/StubServers/Crm/ServiceTitan.cs, data stubs/data/servicetitan.json).
    [Collection("App")]
    public class ServiceTitanTests
    {
        private readonly App _app;

        public ServiceTitanTests(App app)
        {
            _app = app;
        }

        private ServiceTitanAddin Addin(string id, string secret = "cs.st-secret-1", string tenant = "4201")
        {
            var addin = Crm.Create<ServiceTitanAddin>(_app, id, ("Tenant ID", tenant), ("Client ID", "cid.st-app-1"), ("Client secret", secret), ("App key", "ak1.st-appkey"));
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsCustomersAndLocationsByNumberAndNameAndShowsTheRecord()
        {
            var addin = Addin("servicetitan1");

            var byNumber = addin.Search(Crm.ByNumber("+1 512 555 0101")).Result;
            var harpers = addin.Search(Crm.ByName("Harper")).Result;
            var glen = byNumber.Single(r => r.Type.Id == "customers");
            addin.DoAction(addin.GetActions(glen).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal("Glen Harper", glen.ContactName);
            Assert.Equal("Harper Home", byNumber.Single(r => r.Type.Id == "locations").ContactName);
            Assert.Contains(new[] { "Glen Harper|Customer", "June Harper|Customer", "Harper Home|Location" }, n => harpers.Any(r => r.ContactName + "|" + r.Type.Name == n));
            Assert.Contains("https://go.servicetitan.com/#/Customer/1001", _app.Desktop.Opened);
        }

        [Fact]
        public void SyncsEveryRecordTypeAndNextTimeOnlyWhatChanged()
        {
            var addin = Addin("servicetitan2");

            var first = Crm.Sync(addin);
            var second = Sync(addin, false);

            var glen = first.Single(o => o.AddressBookRecord.Id == "customers/1001").AddressBookRecord;
            Assert.Contains("+1 512 555 0101", glen.TelephoneNumbers);
            Assert.Contains(first, o => o.OperationType == CursorOperationType.Deleted && o.AddressBookRecord.Id == "customers/1003");
            Assert.Contains(new[] { "Ray Tech", "Dana Desk" }, n => first.Any(o => o.AddressBookRecord.ContactName == n));
            Assert.Contains(first, o => o.AddressBookRecord.CompanyName == "HVAC Service");
            Assert.Contains(first, o => o.AddressBookRecord.CompanyName == "Cool Parts Inc" && o.AddressBookRecord.Type.Id == "vendors");
            Assert.DoesNotContain(second, o => o.AddressBookRecord.Id == "customers/1001" || o.AddressBookRecord.CompanyName == "Cool Parts Inc");
        }

        // A sync the server refuses (a tenant ID it doesn't know) ends with that error, not as an empty success.
        [Fact]
        public void ASyncForAnUnknownTenantEndsWithTheError()
        {
            var addin = Addin("servicetitan8", tenant: "4299");

            Assert.Equal("Tenant not found", Crm.Error(() => Crm.Sync(addin)).Message);
        }

        [Fact]
        public void LogsACallAsANoteOnTheCustomer()
        {
            var addin = Addin("servicetitan3");
            var june = addin.Search(Crm.ByName("June", "Harper")).Result.Single(r => r.Type.Id == "customers");
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayName = "June Harper", DisplayTel = "+1 512 555 0102" }, Called = new ActivityContact { DisplayName = "Dispatch" }, Start = DateTime.UtcNow, Duration = TimeSpan.FromMinutes(1), Direction = CallDirection.Incoming, Completed = true };

            addin.DoActivityAction(addin.GetActions(june).Single(a => a.Action == "CreatePhoneActivity"), call).Wait();

            var note = (JObject)Get("crm/v2/tenant/4201/customers/1002/notes")["data"].Last();
            Assert.StartsWith(call.Subject, (string)note["text"]);
        }

        [Fact]
        public void AddsACustomerThatTheSearchThenFinds()
        {
            var addin = Addin("servicetitan4");
            var name = "Vera Quill " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("customers");
            record.SetValue(FieldWellKnownName.ContactName, name);
            record.SetValue(FieldWellKnownName.Street, "3 Birch Lane");
            record.SetValue(FieldWellKnownName.City, "Austin");

            var saved = addin.Save(record).Result;

            var found = addin.Search(Crm.ByName(name)).Result.Single(r => r.Type.Id == "customers");
            Assert.Equal(saved.Id, found.Id);
            Assert.Equal("3 Birch Lane", found.Street);
            Assert.Equal("Residential", found.ContactType);
        }

        [Fact]
        public void AddsAVendorWithItsContact()
        {
            var addin = Addin("servicetitan7");
            var record = addin.CreateEmptyRecord("vendors");
            record.SetValue(FieldWellKnownName.CompanyName, "Birch Supply " + Guid.NewGuid().ToString("N").Substring(0, 6));
            record.SetValue(FieldWellKnownName.FirstName, "Nia");
            record.SetValue(FieldWellKnownName.Email, "nia@birch.example");

            var saved = addin.Save(record).Result;

            Assert.Equal("Nia", saved.FirstName);
            Assert.Equal("nia@birch.example", saved.Email);
        }

        [Fact]
        public void ASearchWithNothingToFindByOrAWrongSecretIsRefused()
        {
            var addin = Addin("servicetitan5");

            var error = Crm.Error(() => addin.Search(new IXRIRIX.Common.Core.SearchParameters { Count = 5 }).Wait());

            Assert.Equal("You can only search by id, name, address, or telephone number.", Assert.IsType<ArgumentException>(error).Message);
            Assert.Contains("invalid_client", Assert.IsType<HttpResponseException>(Crm.Error(() => Addin("servicetitan6", "wrong"))).Content);
        }

        private static List<CursorOperation> Sync(ICursorFeature addin, bool fromTheBeginning)
        {
            var cursor = addin.GetCursor(new CursorParameters { StartFromTheBeginning = fromTheBeginning });
            var all = new List<CursorOperation>();
            using (var cts = new CancellationTokenSource(20000))
            {
                CursorOperation[] page;
                while ((page = cursor.MoveNext(cts.Token).Result).Length > 0)
                    all.AddRange(page);
            }
            return all;
        }

        // Reads the stand-in's store with a token of its own.
        private static JObject Get(string uri)
        {
            using (var http = new HttpClient())
            {
                var form = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("grant_type", "client_credentials"), new KeyValuePair<string, string>("client_id", "cid.st-app-1"), new KeyValuePair<string, string>("client_secret", "cs.st-secret-1") });
                var token = (string)JObject.Parse(http.PostAsync("https://auth.servicetitan.io/connect/token", form).Result.Content.ReadAsStringAsync().Result)["access_token"];
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                http.DefaultRequestHeaders.Add("ST-App-Key", "ak1.st-appkey");
                return JObject.Parse(http.GetStringAsync("https://api.servicetitan.io/" + uri).Result);
            }
        }
    }
}
