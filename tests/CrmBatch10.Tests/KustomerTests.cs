using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using CrmAddin.Kustomer;
using CrmAddin.Kustomer.Api;
using Domain.Tests;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmBatch10.Tests
{
    // Kustomer (CrmAddin.Kustomer) against its stand-in (stubs/StubServers/Crm/Kustomer.cs): caller lookup, search, show, a call
    // conversation with its note, add a customer, cached sync (and one that fails), and a wrong API key (search and save).
    [Collection("App")]
    public class KustomerTests
    {
        private readonly App _app;

        public KustomerTests(App app)
        {
            _app = app;
        }

        private KustomerAddin Loaded(string id, string key)
        {
            var addin = Crm.Create<KustomerAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Subdomain"] = "acme", ["API key"] = key });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        private static JObject Conversation(string id)
        {
            using (var http = new HttpClient())
            {
                http.DefaultRequestHeaders.Add("Authorization", "Bearer kustomer-key-1");
                return JObject.Parse(http.GetStringAsync("https://api.kustomerapp.com/v1/conversations/" + id).Result);
            }
        }

        private static SearchParameters Number(string n) => new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(n, null), Count = 10 };

        [Fact]
        public void FindsCustomersByNumberNameAndIdAndShowsThem()
        {
            var addin = Loaded("kus1", "kustomer-key-1");

            var hanna = addin.Search(Number("+4915112345678")).Result.Single();
            var berg = addin.Search(new SearchParameters { Names = new[] { "Berg" }, Count = 10 }).Result;
            var jonas = addin.Search(new SearchParameters { Id = "cus101", Count = 1 }).Result.Single();
            addin.DoAction(addin.GetActions(hanna).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal("Hanna Berg", hanna.ContactName);
            Assert.Equal("Berg Logistik", hanna.CompanyName);
            Assert.Equal(new[] { "Hanna Berg", "Lea Vogel" }, berg.Select(r => r.ContactName).OrderBy(n => n));
            Assert.Equal("Munich", jonas.Fields.Single(f => f.Descriptor.Name == "Home Town").Value);
            Assert.Contains(hanna.Fields, f => f.Value as string == "https://berg.example");
            Assert.Contains("https://acme.kustomerapp.com/app/customers/cus100", _app.Desktop.Opened);
        }

        [Fact]
        public void LogsACallAsAConversationAndAddsACustomer()
        {
            var addin = Loaded("kus2", "kustomer-key-1");
            var jonas = addin.Search(Number("+4989765432")).Result.Single();
            var call = new CallActivityObject
            {
                CallId = Guid.NewGuid().ToString("N"),
                Caller = new ActivityContact { DisplayName = "Jonas", DialString = "+4989765432", DisplayTel = "+4989765432" },
                Called = new ActivityContact { DisplayName = "Agent", DialString = "+4930999000", DisplayTel = "+4930999000" },
                Start = new DateTime(2024, 5, 6, 9, 0, 0, DateTimeKind.Utc),
                Duration = TimeSpan.FromSeconds(125),
                Direction = CallDirection.Incoming,
                Completed = true,
            };
            var conversation = addin.DoActivityAction(addin.GetActions(jonas).Single(a => a.Action == "CreatePhoneActivity"), call).Result;

            var customer = addin.CreateEmptyRecord("Customer");
            var name = "Mara Stein" + new Random().Next(1000, 9999);
            var number = "+49301234" + new Random().Next(1000, 9999);
            customer.SetValue(FieldWellKnownName.ContactName, name);
            customer.SetValue(FieldWellKnownName.CompanyName, "Stein AG");
            customer.SetValue(FieldWellKnownName.Phone, number);
            var saved = addin.Save(customer).Result;
            var found = addin.Search(Number(number)).Result.Single();

            Assert.StartsWith("con", conversation.Id);
            Assert.Equal("+4989765432", (string)Conversation(conversation.Id)["data"]["attributes"]["custom"]["callerStr"]);
            Assert.Equal("https://acme.kustomerapp.com/app/conversations/" + conversation.Id, addin.GetActions(conversation).Single().Url);
            Assert.False(string.IsNullOrEmpty(saved.Id));
            Assert.Equal(saved.Id, found.Id);
            Assert.Equal(name, found.ContactName);
        }

        [Fact]
        public void SyncsTheCacheWithoutDeletedCustomers()
        {
            var addin = Loaded("kus3", "kustomer-key-1");

            var ops = Crm.Sync(addin);
            var names = ops.Where(o => o.OperationType == CursorOperationType.Added).Select(o => o.AddressBookRecord.ContactName).ToList();

            Assert.Equal(CursorOperationType.Reset, ops.First().OperationType);
            Assert.Contains("Hanna Berg", names);
            Assert.Contains("Jonas Keller", names);
            Assert.Contains("Lea Vogel", names);
            Assert.DoesNotContain("Old Customer", names);
        }

        [Fact]
        public void ASyncThatCannotListCustomersEndsWithTheError()
        {
            var addin = Loaded("kus5", "wrong");

            var error = Crm.Error(() => Crm.Sync(addin));

            Assert.Equal(HttpStatusCode.Unauthorized, Assert.IsType<HttpResponseException>(error).StatusCode);
        }

        [Fact]
        public void AWrongKeyGivesTheApisMessage()
        {
            var addin = Loaded("kus4", "wrong");
            var searching = Crm.Error(() => addin.Search(Number("+4989765432")).Wait());
            var customer = addin.CreateEmptyRecord("Customer");
            customer.SetValue(FieldWellKnownName.ContactName, "Nobody");
            var saving = Crm.Error(() => addin.Save(customer).Wait());

            Assert.Equal(HttpStatusCode.Unauthorized, Assert.IsType<HttpResponseException>(searching).StatusCode);
            Assert.Equal("Unauthorized.", Assert.IsType<KustomerApiException>(saving).Message);
        }
    }
}
