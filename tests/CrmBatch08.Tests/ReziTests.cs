using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Rezi;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch08.Tests
{
    // Rezi (CrmAddin.Rezi) against its stand-in (stubs/StubServers/Crm/Rezi.cs, data stubs/data/rezi.json).
    [Collection("App")]
    public class ReziTests
    {
        private readonly App _app;

        public ReziTests(App app)
        {
            _app = app;
        }

        private ReziAddin Loaded(string id, string secret = "rezi-secret-1")
        {
            var addin = Crm.Create<ReziAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Client ID"] = "rezi-agency-1", ["Client secret"] = secret });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsPeopleByNumberNameAndId()
        {
            var addin = Loaded("rezi1");

            var hugo = addin.Search(new IXRIRIX.Common.Core.SearchParameters { TelephoneNumber = IXRIRIX.Common.Localization.AreaProvider.Default.CreateNumber("07700 900701", IXRIRIX.Common.Localization.AreaProvider.Default.FindAreaById(4420)), Count = 10 }).Result.Single();
            var pikes = addin.Search(new IXRIRIX.Common.Core.SearchParameters { Names = new[] { "Pike" }, Count = 10 }).Result;
            var byId = addin.Search(new IXRIRIX.Common.Core.SearchParameters { Id = "703", Count = 1 }).Result.Single();

            Assert.Equal("Hugo Pike", hugo.ContactName);
            Assert.Equal("Bristol", hugo.City);
            Assert.Equal("hugo@pike.example", hugo.Email);
            Assert.Equal(new[] { "Hugo Pike", "Nell Pike" }, pikes.Select(r => r.ContactName).OrderBy(n => n));
            Assert.Equal("Omar Reed", byId.ContactName);
        }

        [Fact]
        public void SyncsThePeopleOfTheGroupsOfInterest()
        {
            var addin = Loaded("rezi2");

            var records = Crm.Sync(addin).Select(o => o.AddressBookRecord).ToList();

            Assert.Contains(records, r => r.ContactName == "Hugo Pike" && r.Email == "hugo@pike.example");
            Assert.Contains(records, r => r.ContactName == "Nell Pike" && r.TelephoneNumbers.Contains("0117 496 0702"));
            Assert.DoesNotContain(records, r => r.ContactName == "Omar Reed");
        }

        [Fact]
        public void AddsAPersonToItsGroupOrToANewOne()
        {
            var addin = Loaded("rezi3");
            var tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            var joining = addin.CreateEmptyRecord(addin.RecordTypes.Single().Id);
            joining.SetValue(FieldWellKnownName.ContactName, "Ivy Pike" + tag);
            joining.SetValue(FieldWellKnownName.CompanyName, "Pike Household");
            var alone = addin.CreateEmptyRecord(addin.RecordTypes.Single().Id);
            alone.SetValue(FieldWellKnownName.ContactName, "Lou Marsh" + tag);

            var saved = addin.Save(joining).Result;
            addin.Save(alone).Wait();

            var found = addin.Search(new IXRIRIX.Common.Core.SearchParameters { Names = new[] { "Pike" + tag }, Count = 10 }).Result.Single();
            Assert.Equal(saved.Id, found.Id);
            Assert.Contains(Crm.Sync(addin), o => o.AddressBookRecord.ContactName == "Ivy Pike" + tag);
            Assert.Equal("Lou Marsh" + tag, addin.Search(new IXRIRIX.Common.Core.SearchParameters { Names = new[] { "Marsh" + tag }, Count = 10 }).Result.Single().ContactName);
        }

        [Fact]
        public void APersonWithoutNameOrAWrongSecretIsRefused()
        {
            var addin = Loaded("rezi4");
            var nameless = addin.CreateEmptyRecord(addin.RecordTypes.Single().Id);

            Assert.EndsWith("field requires a value.", Assert.IsType<ArgumentException>(Crm.Error(() => addin.Save(nameless).Wait())).Message);
            Assert.Contains("invalid_client", Assert.IsType<HttpResponseException>(Crm.Error(() => Loaded("rezi5", "wrong"))).Content);
        }
    }
}
