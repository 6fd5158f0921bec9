using System;
using System.Linq;
using CrmAddin.CurrentRms;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch06.Tests
{
    // Current RMS (CrmAddin.CurrentRms) against its stand-in (stubs/StubServers/Crm/CurrentRms.cs, data stubs/data/current-rms.json):
    // members by number and name (custom telephone fields shown as phones), screen pop, call logged as an activity,
    // new contact and organisation.
    [Collection("App")]
    public class CurrentRmsTests
    {
        private readonly App _app;

        public CurrentRmsTests(App app)
        {
            _app = app;
        }

        private CurrentRmsAddin Addin(string id, string owner = "7")
        {
            var addin = Crm.Create<CurrentRmsAddin>(_app, id, ("Subdomain", "acme"), ("API key", "crms-key-1"), ("Owner id for new organisations", owner));
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsCallerByNumberAndSearchesByName()
        {
            var addin = Addin("currentrms1");

            var caller = addin.Search(Crm.ByNumber("+44 20 7946 0401")).Result;
            var holm = addin.Search(Crm.ByName("holm")).Result;

            Assert.Equal("1", Assert.Single(caller).Id);
            Assert.Equal("Northwind Traders", caller[0].CompanyName);
            Assert.Contains("+44 7700 900401", caller[0].TelephoneNumbers);
            Assert.Equal(new[] { "1", "3" }, holm.Select(r => r.Id));
        }

        [Fact]
        public void ShowsMemberAndLogsACallAsActivity()
        {
            var addin = Addin("currentrms2");
            var anna = addin.Search(Crm.ByName("anna")).Result.Single();

            addin.DoAction(addin.GetActions(anna).First(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-3), Duration = TimeSpan.FromMinutes(3), Direction = IXRIRIX.Common.CallDirection.Incoming, Completed = true };
            var activity = addin.DoActivityAction(addin.GetActions(anna).First(a => a.Action == "CreatePhoneActivity"), call).Result;

            Assert.True(long.Parse(activity.Id) > 0);
            Assert.Contains("https://acme.current-rms.com/members/1", _app.Desktop.Opened);
        }

        [Fact]
        public void AddsContactAndOrganisation()
        {
            var addin = Addin("currentrms3");
            var name = "Grant" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var contact = addin.CreateEmptyRecord("members");
            contact.SetValue(FieldWellKnownName.ContactName, "Gina " + name);
            contact.SetValue(FieldWellKnownName.Email, "gina@grant.example");
            var organisation = addin.CreateEmptyRecord("members");
            organisation.SetValue(FieldWellKnownName.ContactName, name + " Ltd");
            organisation.SetValue(FieldWellKnownName.ContactType, "Organisation");

            var savedContact = addin.Save(contact).Result;
            var savedOrganisation = addin.Save(organisation).Result;
            var found = addin.Search(Crm.ByName(name)).Result;

            Assert.Equal(new[] { savedContact.Id, savedOrganisation.Id }, found.Select(r => r.Id));
            Assert.Equal("Organisation", found[1].ContactType);
            Assert.Equal("gina@grant.example", found[0].Email);
        }

        [Fact]
        public void AnOrganisationNeedsAnOwner()
        {
            var addin = Addin("currentrms4", "");
            var organisation = addin.CreateEmptyRecord("members");
            organisation.SetValue(FieldWellKnownName.ContactName, "Ownerless Ltd");
            organisation.SetValue(FieldWellKnownName.ContactType, "Organisation");

            var error = Crm.Error(() => addin.Save(organisation).Wait());

            Assert.Equal("Cannot create an Organisation without a configured owner", error.Message);
        }
    }
}
