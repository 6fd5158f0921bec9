using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CrmAddin.SimPro;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmBatch08.Tests
{
    // simPRO (CrmAddin.SimPro) against its stand-in (stubs/StubServers/Crm/SimPro.cs, data stubs/data/simpro.json): set up through its
    // settings page (access token and build subdomain fill the company list; the first company is chosen), then caller
    // lookup, name search, a call noted on a contact and the contact shown, a new contact, cached sync of every entity.
    [Collection("App")]
    public class SimProTests
    {
        private readonly App _app;

        public SimProTests(App app)
        {
            _app = app;
        }

        private SimProAddin Loaded(string id)
        {
            var addin = Crm.Create<SimProAddin>(_app, id);
            // The token and subdomain are saved first, and the page is opened again: its load then fills the companies
            // alone (typed at once, they also start a fill, which a late start of the load's own could empty again).
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Access Token"] = "simpro-token-1", ["Subdomain"] = "acme" });
            Crm.Configure(_app, addin, new Dictionary<string, string>(), controls =>
            {
                var company = Crm.Control<OptionList>(controls, "Company");
                // The page fills its companies in the background: reading them meanwhile may meet the list being changed.
                Assert.True(SpinWait.SpinUntil(() => { try { return company.Value != null; } catch (InvalidOperationException) { return false; } }, 5000));
            });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        private static SearchParameters ByNumber(string tel) =>
            new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(tel, AreaProvider.Default.FindAreaById(4420)), Count = 20 };

        [Fact]
        public void FindsCallersByNumberAndSearchesByName()
        {
            var addin = Loaded("simpro1");

            var hana = addin.Search(ByNumber("+44 7700 900171")).Result;
            var brook = addin.Search(ByNumber("+44 20 7946 0181")).Result;
            var sam = addin.Search(new SearchParameters { Names = new[] { "fitter" }, Count = 20 }).Result;

            Assert.Equal("contacts/11", Assert.Single(hana).Id);
            Assert.Equal("customers/companies/21", Assert.Single(brook).Id);
            Assert.Equal("Brook Builders", brook[0].CompanyName);
            Assert.Equal(new[] { "employees/31", "staff/31" }, sam.Select(r => r.Id).OrderBy(i => i).ToArray());
        }

        [Fact]
        public void NotesACallOnAContactAndShowsIt()
        {
            var addin = Loaded("simpro2");
            var ivo = addin.Search(new SearchParameters { Id = "contacts/12", Count = 1 }).Result.Single();
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-2), Duration = TimeSpan.FromMinutes(2), Direction = CallDirection.Outgoing };

            var noted = addin.DoActivityAction(addin.GetActions(ivo).First(a => a.Action == "CreatePhoneActivityAndShow"), call).Result;

            Assert.Equal("contacts/12", noted.Id);
            Assert.Contains("https://acme.simprosuite.com/staff/contact.php?contactID=12", _app.Desktop.Opened);
        }

        [Fact]
        public void AddsAContactAndSyncsEveryEntity()
        {
            var addin = Loaded("simpro3");
            var last = "Nye" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("Contact");
            record.FirstName = "Rita";
            record.LastName = last;

            var saved = addin.Save(record).Result;
            var ids = Crm.Sync(addin).Select(o => o.AddressBookRecord.Id).ToList();

            Assert.Equal(saved.Id, Assert.Single(addin.Search(new SearchParameters { Names = new[] { last }, Count = 20 }).Result).Id);
            Assert.Subset(ids.ToHashSet(), new HashSet<string> { saved.Id, "contacts/11", "customers/companies/21", "customers/individuals/22", "employees/31", "contractors/32", "sites/41", "staff/31", "vendors/51" });
        }

        // A contact saved with its number as typed is found by that number, also after a call was noted on it.
        [Fact]
        public void FindsASavedContactByNumberAfterACallWasNoted()
        {
            var addin = Loaded("simpro5");
            var record = addin.CreateEmptyRecord("Contact");
            record.FirstName = "Tess";
            record.LastName = "Nye" + Guid.NewGuid().ToString("N").Substring(0, 6);
            record.SetValue(FieldWellKnownName.Phone, "+44 20 7946 0924");
            var saved = addin.Save(record).Result;
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-1), Duration = TimeSpan.FromMinutes(1), Direction = CallDirection.Incoming };
            addin.DoActivityAction(addin.GetActions(saved).First(a => a.Action == "CreatePhoneActivityAndShow"), call).Wait();

            Assert.Equal(saved.Id, Assert.Single(addin.Search(ByNumber("+44 20 7946 0924")).Result).Id);
        }

        // A customer company needs only its company name, the one name field it has.
        [Fact]
        public void AddsACustomerCompany()
        {
            var addin = Loaded("simpro6");
            var record = addin.CreateEmptyRecord("CustomerCompany");
            record.CompanyName = "Kiln " + Guid.NewGuid().ToString("N").Substring(0, 6);

            var saved = addin.Save(record).Result;

            Assert.StartsWith("customers/companies/", saved.Id);
            Assert.Equal(record.CompanyName, saved.CompanyName);
        }

        [Fact]
        public void AContactWithoutANameIsNotSent()
        {
            var addin = Loaded("simpro4");
            var record = addin.CreateEmptyRecord("Contact");
            record.Email = "nobody@example.com";

            var error = Crm.Error(() => addin.Save(record).Wait());

            Assert.StartsWith("The following fields require a value: ", Assert.IsType<ArgumentException>(error).Message);
        }
    }
}
