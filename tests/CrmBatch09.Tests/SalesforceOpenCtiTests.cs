using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Salesforce.OpenCti;
using Domain.Tests;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Localization;
using Stubs.SalesforceOpenCti;
using Xunit;

namespace CrmBatch09.Tests
{
    // Salesforce Open CTI (CrmAddin.Salesforce.OpenCti): the org's page (stubs/SalesforceOpenCti) on the add-in's WebSocket route of the program's web
    // server: caller lookup, name search, show (new tab or by the page), a call activity, add a contact, click-to-dial, a bad id.
    [Collection("App")]
    public class SalesforceOpenCtiTests
    {
        private static SalesforceOpenCtiAddin _addin;
        private static OpenCtiPage _page;
        private readonly App _app;

        public SalesforceOpenCtiTests(App app)
        {
            _app = app;
        }

        private static JObject Record(string type, string id, object fields)
        {
            var r = JObject.FromObject(fields);
            r["entityApiName"] = type;
            r["Id"] = id;
            return r;
        }

        // One add-in (its route handler is shared by all instances) and one page, connected once the route is registered.
        private SalesforceOpenCtiAddin Loaded(bool popByPage)
        {
            if (_addin == null)
            {
                _addin = Crm.Create<SalesforceOpenCtiAddin>(_app, "sfcti1");
                OpenCtiPage page = null;
                App.Until(() =>
                {
                    try { page = new OpenCtiPage(new Uri("ws://localhost:10080/SalesforceOpenCTI/wss"), new[]
                    {
                        Record("Contact", "003000000000101", new { FirstName = "Emma", LastName = "Clarke", Phone = "+44 20 7946 0101", Email = "emma@clarke.example" }),
                        Record("Contact", "003000000000102", new { FirstName = "Oliver", LastName = "Clarke", Phone = "+44 20 7946 0102", MobilePhone = "+44 7700 900102" }),
                        Record("Account", "001000000000201", new { Name = "Harbour Freight Ltd", Phone = "+44 20 7946 0200" }),
                        Record("Lead", "00Q000000000301", new { FirstName = "Ava", LastName = "Patel", Company = "Patel Imports", Phone = "+44 161 496 0303" }),
                    }); return true; }
                    catch (AggregateException) { return false; }
                });
                _page = page;
            }

            Crm.Configure(_app, _addin, new Dictionary<string, string> { ["Contact URL"] = "https://example.my.salesforce.com/{ID}" },
                c => Crm.Control<OptionButton>(c, "Pop in new tab").Selected = !popByPage);
            _addin.Load(Crm.Storage(_app, "sfcti1")).Wait();
            return _addin;
        }

        private static SearchParameters Number(string n) => new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(n, null), Count = 10 };

        [Fact]
        public void FindsRecordsByNumberAndNameAndShowsThem()
        {
            var addin = Loaded(false);

            var emma = addin.Search(Number("+442079460101")).Result.Single();
            var account = addin.Search(Number("+442079460200")).Result.Single();
            var clarkes = addin.Search(new SearchParameters { Names = new[] { "Clarke" }, Count = 10 }).Result;
            addin.DoAction(addin.GetActions(emma).Single(a => a.Action == "ShowRecord")).Wait();
            addin.DoAction(addin.GetActions(account).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal("Emma Clarke", emma.ContactName);
            Assert.Equal("Contact", emma.Type.Name);
            Assert.Equal("Harbour Freight Ltd", account.ContactName);
            Assert.Equal(new[] { "Emma Clarke", "Oliver Clarke" }, clarkes.Select(r => r.ContactName).OrderBy(n => n));
            Assert.Contains("https://example.my.salesforce.com/003000000000101", _app.Desktop.Opened);
            Assert.Contains(OpenCtiPage.BaseUrl + "lightning/r/001000000000201/view", _app.Desktop.Opened);
        }

        [Fact]
        public void LogsACallActivityAndThePageShowsIt()
        {
            var addin = Loaded(true);
            var ava = addin.Search(Number("+441614960303")).Result.Single();
            var call = new CallActivityObject
            {
                CallId = Guid.NewGuid().ToString("N"),
                Caller = new ActivityContact { DisplayName = "Ava", DialString = "+441614960303", DisplayTel = "+441614960303" },
                Called = new ActivityContact { DisplayName = "Agent", DialString = "+442079460999", DisplayTel = "+442079460999" },
                Start = new DateTime(2024, 5, 6, 9, 0, 0, DateTimeKind.Utc),
                Duration = TimeSpan.FromSeconds(80),
                Direction = CallDirection.Incoming,
                Completed = true,
            };

            var logged = addin.DoActivityAction(addin.GetActions(ava).Single(a => a.Action == "CreatePhoneActivityAndShow"), call).Result;

            var task = JObject.Parse(logged.Id);
            Assert.Equal("Task", (string)task["ContactType"]);
            lock (_page.Records)
            {
                var stored = _page.Records.Single(r => (string)r["Id"] == (string)task["Id"]);
                Assert.Equal("00Q000000000301", (string)stored["WhoId"]);
                Assert.Contains(call.CallId, (string)stored["Description"]);
            }
            App.Until(() => _page.Shown.Any(s => (string)s[0] == logged.Id && !(bool)s[1]));
        }

        [Fact]
        public void AddsAContactThatSearchesThenFind()
        {
            var addin = Loaded(false);
            var last = "Brooks" + new Random().Next(1000, 9999);
            var contact = addin.CreateEmptyRecord("#Salesforce_Contact");
            contact.FirstName = "Noah";
            contact.LastName = last;
            contact.Email = "noah@brooks.example";
            contact.Phone = "+44 20 7946 0555";

            var saved = addin.Save(contact).Result;

            Assert.Equal("Contact", (string)JObject.Parse(saved.Id)["ContactType"]);
            var found = addin.Search(new SearchParameters { Names = new[] { last }, Count = 10 }).Result.Single();
            Assert.Equal("Noah " + last, found.ContactName);
            Assert.Equal(saved.Id, found.Id);
        }

        [Fact]
        public void ThePageDialsThroughTheProgram()
        {
            Loaded(false);

            _page.Post(new JObject { ["Method"] = "MakeCall", ["Number"] = "0800500185" }).Wait();

            App.Until(() => _app.Call("0800500185") != null);
            _app.Session.MergedCallHub.Hangup(_app.Call("0800500185")).Wait();
            App.Until(() => _app.Call("0800500185") == null);
        }

        [Fact]
        public void AnIdThatIsNoRecordIdFindsNothingAndCustomObjectsCantBeCreated()
        {
            var addin = Loaded(false);

            var none = addin.Search(new SearchParameters { Id = "Emma Clarke", Count = 1 }).Result;
            var refused = Crm.Error(() => addin.CreateEmptyRecord("#SalesforceCustom_Invoice__c"));

            Assert.Empty(none);
            Assert.IsType<NotSupportedException>(refused);
            Assert.Equal("Creating #SalesforceCustom_Invoice__c records is not supported.", refused.Message);
        }
    }
}
