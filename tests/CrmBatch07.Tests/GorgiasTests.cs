using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using CrmAddin.Gorgias;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch07.Tests
{
    // Gorgias (CrmAddin.Gorgias) against its stand-in (stubs/StubServers/Crm/Gorgias.cs, data stubs/data/gorgias.json).
    [Collection("App")]
    public class GorgiasTests
    {
        private const string Key = "gorgias-key-1";
        private readonly App _app;

        public GorgiasTests(App app)
        {
            _app = app;
        }

        private GorgiasAddin Addin(string id, string key = Key)
        {
            var addin = Crm.Create<GorgiasAddin>(_app, id, ("Domain", "acme"), ("Username", "agent@acme.example"), ("API key", key));
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsCustomersByNumberAndNameAndShowsTheRecord()
        {
            var addin = Addin("gorgias1");

            var nora = addin.Search(Crm.ByNumber("+44 7700 900501")).Result.Single();
            var quinns = addin.Search(Crm.ByName("Quinn")).Result;
            addin.DoAction(addin.GetActions(nora).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal("Nora Quinn", nora.ContactName);
            Assert.Equal("Leeds", nora.City);
            Assert.Equal(new[] { "Nora Quinn", "Owen Quinn" }, quinns.Select(r => r.ContactName).OrderBy(n => n));
            Assert.Contains("https://acme.gorgias.com/app/customer/101", _app.Desktop.Opened);
        }

        [Fact]
        public void SyncsEveryCustomerAndLogsACallAsAPhoneTicket()
        {
            var addin = Addin("gorgias2");
            var cursor = addin.GetCursor(new CursorParameters { StartFromTheBeginning = true, MaxPageSize = 2 });
            var records = new List<AddressBookRecord>();
            using (var cts = new CancellationTokenSource(20000))
            {
                CursorOperation[] page;
                while ((page = cursor.MoveNext(cts.Token).Result).Length > 0)
                    records.AddRange(page.Select(o => o.AddressBookRecord));
            }
            var priya = records.Single(r => r.ContactName == "Priya Shah");
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayName = "Priya Shah", DisplayTel = "0113 496 0503" }, Called = new ActivityContact { DisplayName = "Agent" }, Start = DateTime.UtcNow, Duration = TimeSpan.FromMinutes(3), Direction = CallDirection.Incoming, Completed = true };

            addin.DoActivityAction(addin.GetActions(priya).Single(a => a.Action == "CreatePhoneActivity"), call).Wait();

            Assert.Contains(new[] { "Nora Quinn", "Owen Quinn", "Priya Shah" }, n => records.Any(r => r.ContactName == n));
            var ticket = Get("tickets?customer_id=103")["data"].Last();
            Assert.Equal("phone", (string)ticket["channel"]);
            Assert.Equal(call.Subject, (string)ticket["subject"]);
            Assert.Equal(call.Description, (string)ticket["messages"][0]["body_text"]);
        }

        [Fact]
        public void AddsACustomerThatTheSearchThenFinds()
        {
            var addin = Addin("gorgias3");
            var email = "lena." + Guid.NewGuid().ToString("N").Substring(0, 6) + "@hart.example";
            var record = addin.CreateEmptyRecord(addin.RecordTypes.Single().Id);
            record.SetValue(FieldWellKnownName.ContactName, "Lena Hart");
            record.SetValue(FieldWellKnownName.Email, email);
            record.SetValue(FieldWellKnownName.Phone, "+447700900599");

            var saved = addin.Save(record).Result;

            var found = addin.Search(new IXRIRIX.Common.Core.SearchParameters { EmailAddress = email, Count = 5 }).Result.Single();
            Assert.Equal(saved.Id, found.Id);
            Assert.Equal("Lena Hart", found.ContactName);
            Assert.Equal("+447700900599", found.Phone);
        }

        [Fact]
        public void ARefusedKeyFailsTheLoadAndAnEmptySearchIsRefused()
        {
            var error = Crm.Error(() => Addin("gorgias4", "wrong"));
            var addin = Addin("gorgias5");

            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, Assert.IsType<HttpResponseException>(error).StatusCode);
            Assert.Equal("No valid search term provided", Crm.Error(() => addin.Search(new IXRIRIX.Common.Core.SearchParameters { Count = 5 }).Wait()).Message);
        }

        // Reads the stand-in's store the way the API lists it.
        private static JObject Get(string uri)
        {
            using (var http = new HttpClient { BaseAddress = new Uri("https://acme.gorgias.com/api/") })
            {
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("agent@acme.example:" + Key)));
                return JObject.Parse(http.GetStringAsync(uri).Result);
            }
        }
    }
}
