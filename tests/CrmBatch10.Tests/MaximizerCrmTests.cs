using System;
using System.Linq;
using CrmAddin.MaximizerCrm;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch10.Tests
{
    // Maximizer CRM (CrmAddin.MaximizerCrm) against its stand-in for an on-premise server (stubs/StubServers/Crm/Maximizer.cs). The sign-in
    // form posts back to the program, so the tokens of an earlier sign-in are in the storage (the stale access token is
    // refreshed): search by number and name, show, a logged call note, a new contact under a known company.
    [Collection("App")]
    public class MaximizerCrmTests
    {
        private readonly App _app;

        public MaximizerCrmTests(App app)
        {
            _app = app;
        }

        private MaximizerCrmAddin Loaded(string id, string refreshToken)
        {
            var addin = Crm.Create<MaximizerCrmAddin>(_app, id);
            var tokens = new JObject { ["access_token"] = "mx-at-stale", ["refresh_token"] = refreshToken };
            Crm.Storage(_app, id).SetString("config.json", new JObject { ["Version"] = 1, ["Url"] = "https://maximizer.acme.example/", ["MaximizerCloud"] = false, ["ClientId"] = "mx-client-1", ["ClientSecret"] = "mx-secret-1", ["Tokens"] = tokens.ToString() }.ToString()).Wait();
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void SearchesByNumberAndNameAndShowsAnEntry()
        {
            var addin = Loaded("mxa", "mx-rt-signed-in");

            var liam = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+16045550101", null), Count = 10 }).Result.Single();
            var byName = addin.Search(new SearchParameters { Names = new[] { "Mills" }, Count = 10 }).Result.Single();
            addin.DoAction(addin.GetActions(liam).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal("Liam Carter", liam.ContactName);
            Assert.Equal("Northwind Outfitters", liam.CompanyName);
            Assert.Equal("Vancouver", liam.City);
            Assert.Equal("Contact", liam.Type.Id);
            Assert.Equal("Prairie Mills", byName.CompanyName);
            Assert.Contains(_app.Desktop.Opened, u => u.StartsWith("https://maximizer.acme.example/Redirector.aspx?mdl=AbEntry&ss=LIST(") && u.Contains("Q29udGFjdAkxMDE="));
        }

        [Fact]
        public void LogsACallNoteAndAddsAContactUnderAKnownCompany()
        {
            var addin = Loaded("mxb", "mx-rt-signed-in");
            var maya = addin.Search(new SearchParameters { Names = new[] { "Maya Singh" }, Count = 10 }).Result.Single();
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayName = "Maya Singh", DialString = "+14035550102" }, Called = new ActivityContact { DisplayName = "Agent", DisplayTel = "100" }, Start = new DateTime(2024, 5, 6, 10, 30, 0, DateTimeKind.Utc), Duration = TimeSpan.FromSeconds(60), Direction = CallDirection.Incoming };
            addin.DoActivityAction(addin.GetActions(maya).Single(a => a.Action == "CreatePhoneActivity"), call).Wait();

            var contact = addin.CreateEmptyRecord("Contact");
            var last = "Dubois" + new Random().Next(1000, 9999);
            contact.SetValue(FieldWellKnownName.ContactName, "Chloe " + last);
            contact.SetValue(FieldWellKnownName.CompanyName, "Prairie Mills");
            contact.Fields.First(f => f.Descriptor.Id == "Phone1").Value = "+1 306 555 0177";
            var saved = addin.Save(contact).Result;
            var found = addin.Search(new SearchParameters { Names = new[] { last }, Count = 10 }).Result.Single();

            Assert.Equal(saved.Id, found.Id);
            Assert.Equal("Prairie Mills", found.CompanyName);
            Assert.Contains(found.Fields, f => f.Descriptor.WellKnownName == FieldWellKnownName.Phone && (string)f.Value == "+1 306 555 0177");
            Assert.Single(addin.Search(new SearchParameters { Names = new[] { "Prairie Mills" }, Count = 10 }).Result, r => r.Type.Id == "Company");
        }

        [Fact]
        public void AContactWithoutANameIsRefused()
        {
            var addin = Loaded("mxc", "mx-rt-signed-in");
            var contact = addin.CreateEmptyRecord("Contact");
            contact.SetValue(FieldWellKnownName.CompanyName, "Prairie Mills");

            Assert.Equal("Contact name is required", Assert.IsType<ArgumentException>(Crm.Error(() => addin.Save(contact).Wait())).Message);
        }
    }
}
