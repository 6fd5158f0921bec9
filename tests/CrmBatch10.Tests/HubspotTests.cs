using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Hubspot;
using CrmAddin.Hubspot.Api;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmBatch10.Tests
{
    // HubSpot (CrmAddin.Hubspot) against its stand-in (stubs/StubServers/Crm/Hubspot.cs, data stubs/data/hubspot.json): the settings
    // page takes a private app's access token; contacts and companies are on by default.
    [Collection("App")]
    public class HubspotTests
    {
        private const string Token = "pat-eu1-3f6d2a1c-8b4e-4c1a-9d7e-2b5f6a7c8d90";
        private readonly App _app;

        public HubspotTests(App app)
        {
            _app = app;
        }

        private HubspotAddin Loaded(string id, string token = Token)
        {
            var addin = Crm.Create<HubspotAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Access Token"] = token });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        private static SearchParameters ByNumber(string tel) =>
            new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(tel, AreaProvider.Default.FindAreaById(4420)), Count = 20 };

        [Fact]
        public void FindsCallersByNumberAndSearchesByName()
        {
            var addin = Loaded("hubspot1");

            var maren = addin.Search(ByNumber("07700 900411")).Result;
            var company = addin.Search(ByNumber("+44 161 496 0400")).Result;
            var ada = addin.Search(new SearchParameters { Names = new[] { "Ada" }, Count = 20 }).Result;
            var noArea = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("0161 496 0400", null), Count = 20 }).Result;

            Assert.Equal("501", Assert.Single(maren).Id);
            Assert.Equal("Fjellsport", maren[0].CompanyName);
            Assert.Equal("Companies", Assert.Single(company).Type.Id);
            Assert.Equal("Ada Fjell", Assert.Single(ada).ContactName);
            Assert.NotNull(noArea);
        }

        [Fact]
        public void ShowsContactWithTicketsAndLogsACall()
        {
            var addin = Loaded("hubspot2");
            var maren = addin.Search(new SearchParameters { EmailAddress = "maren@fjellsport.example", Count = 5 }).Result.Single();
            var types = maren.Type.RelatedDataRecordTypes.Where(t => t.Id == "tickets" || t.Id == "calls" || t.Id == "notes").ToArray();

            addin.DoAction(addin.GetActions(maren).First(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-2), Duration = TimeSpan.FromSeconds(75), Direction = IXRIRIX.Common.CallDirection.Incoming, Completed = true };
            var logged = addin.DoActivityAction(addin.GetActions(maren).First(a => a.Action == "CreatePhoneActivityAndShow"), call).Result;
            var related = addin.GetRelatedData(maren, types, 0, 20).Result.Cast<RelatedDataRecord>().ToList();

            Assert.Contains(_app.Desktop.Opened, u => u == "https://app.hubspot.com/contacts/26459911/contact/501");
            Assert.Contains(_app.Desktop.Opened, u => u.EndsWith("/contact/501?engagement=" + logged.Id.Split('|')[0]));
            Assert.Contains(related, r => r.Id == "901" && r.Title == "Ski bindings back-ordered" && (string)r.Fields["Pipeline"] == "Support Pipeline");
            Assert.Contains(related, r => r.Type.Id == "calls" && r.Id.EndsWith("?engagement=" + logged.Id.Split('|')[0]));
        }

        [Fact]
        public void AddsContactAndSyncs()
        {
            var addin = Loaded("hubspot3");
            var last = "Lund" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("Contacts");
            record.SetValue(FieldWellKnownName.ContactName, "Britt " + last);
            record.SetValue(FieldWellKnownName.Email, last + "@example.com");

            var saved = addin.Save(record).Result;
            var ops = Crm.Sync(addin);

            Assert.Equal(saved.Id, Assert.Single(addin.Search(new SearchParameters { Names = new[] { last }, Count = 5 }).Result).Id);
            Assert.Equal(IXRIRIX.Common.CursorOperationType.Reset, ops[0].OperationType);
            Assert.Subset(ops.Skip(1).Select(o => o.AddressBookRecord.Id).ToHashSet(), new[] { saved.Id, "501", "801", "802" }.ToHashSet());
            Assert.Equal("Fjellsport", ops.Single(o => o.AddressBookRecord?.Id == "501").AddressBookRecord.CompanyName);
        }

        [Fact]
        public void AWrongAccessTokenIsRefused()
        {
            var error = Crm.Error(() => Loaded("hubspot4", "pat-eu1-00000000-0000-0000-0000-000000000000"));

            Assert.Equal("Authentication credentials not found. This API supports OAuth 2.0 authentication.", Assert.IsType<HubspotApiException>(error).Message);
        }
    }
}
