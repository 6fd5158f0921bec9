using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.Generic;
using CrmAddin.Xero.Accounting;
using CrmAddin.Xero.Accounting.Api;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch06.Tests
{
    // Xero Accounting (CrmAddin.Xero) against its stand-in (stubs/StubServers/Crm/Xero.cs, data stubs/data/xero.json).
    [Collection("App")]
    public class XeroTests
    {
        private readonly App _app;

        public XeroTests(App app)
        {
            _app = app;
        }

        private XeroAccountingAddin Addin(string id)
        {
            var addin = Crm.Create<XeroAccountingAddin>(_app, id, ("Client ID", "XERO-CUSTOM-CONN-1"), ("Client secret", "xero-secret-1"));
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsContactsByNumberNameAndPlaceAndShowsTheRecord()
        {
            var addin = Addin("xero1");

            var mara = addin.Search(Crm.ByNumber("+44 7700 900901")).Result.Single();
            var kents = addin.Search(Crm.ByName("Kent")).Result;
            var inHull = addin.Search(new IXRIRIX.Common.Core.SearchParameters { Places = new[] { "Hull" }, Count = 10 }).Result.Single();
            addin.DoAction(addin.GetActions(mara).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal("Kestrel Print Ltd", mara.CompanyName);
            Assert.Equal("York", mara.City);
            Assert.Equal("YO1 7AA", mara.PostalCode);
            Assert.Equal(new[] { "Kestrel Cafe", "Kestrel Print Ltd" }, kents.Select(r => r.CompanyName).OrderBy(n => n));
            Assert.Equal("Osprey Tiles", inHull.CompanyName);
            Assert.Contains("https://go.xero.com/Contacts/View/3b1c0000-0000-4000-8000-0000000000a1", _app.Desktop.Opened);
        }

        [Fact]
        public void AddsACallToTheContactsHistory()
        {
            var addin = Addin("xero2");
            var ben = addin.Search(Crm.ByName("Ben")).Result.Single();
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayName = "Ben Kent", DisplayTel = "0113 496 0902" }, Called = new ActivityContact { DisplayName = "Accounts" }, Start = DateTime.UtcNow, Duration = TimeSpan.FromMinutes(3), Direction = CallDirection.Incoming, Completed = true };

            addin.DoActivityAction(addin.GetActions(ben).Single(a => a.Action == "CreatePhoneActivity"), call).Wait();

            Assert.Contains(Get($"Contacts/{ben.Id}/History")["HistoryRecords"], h => ((string)h["Details"]).StartsWith(call.Subject + ": "));
        }

        [Fact]
        public void AddsAContactThatTheSearchThenFinds()
        {
            var addin = Addin("xero3");
            var name = "Heron Books " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("Contact");
            record.SetValue(FieldWellKnownName.CompanyName, name);
            record.SetValue(FieldWellKnownName.Email, "shop@heron.example");
            record.SetValue(FieldWellKnownName.City, "Whitby");
            record.SetValue(FieldWellKnownName.PostalCode, "YO21 1PN");

            var saved = addin.Save(record).Result;

            var found = addin.Search(new IXRIRIX.Common.Core.SearchParameters { Id = saved.Id, Count = 1 }).Result.Single();
            Assert.Equal(name, found.CompanyName);
            Assert.Equal("Whitby", found.City);
            Assert.Equal("YO21 1PN", found.PostalCode);
            Assert.Equal(name, addin.Search(new IXRIRIX.Common.Core.SearchParameters { EmailAddress = "shop@heron.example", Count = 50 }).Result.Select(r => r.CompanyName).Last());
        }

        [Fact]
        public void AContactWhoseNameIsTakenIsRefusedWithXerosMessage()
        {
            var addin = Addin("xero4");
            var record = addin.CreateEmptyRecord("Contact");
            record.SetValue(FieldWellKnownName.CompanyName, "Osprey Tiles");

            var error = Assert.IsType<XeroException>(Crm.Error(() => addin.Save(record).Wait()));

            Assert.StartsWith("A validation exception occurred: The contact name Osprey Tiles is already assigned to another contact.", error.Message);
            Assert.Equal("ValidationException", error.Type);
        }

        // Reads the stand-in's store with a token of its own.
        private static JObject Get(string uri)
        {
            using (var http = new HttpClient())
            {
                var form = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("grant_type", "client_credentials"), new KeyValuePair<string, string>("client_id", "XERO-CUSTOM-CONN-1"), new KeyValuePair<string, string>("client_secret", "xero-secret-1") });
                var token = (string)JObject.Parse(http.PostAsync("https://identity.xero.com/connect/token", form).Result.Content.ReadAsStringAsync().Result)["access_token"];
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                return JObject.Parse(http.GetStringAsync("https://api.xero.com/api.xro/2.0/" + uri).Result);
            }
        }
    }
}
