using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using CrmAddin.Itris;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmBatch11.Tests
{
    // itris (CrmAddin.Itris) against its stand-in (stubs/StubServers/Crm/Itris.cs), set up through its settings page (the call
    // categories and phone types come from the API with "Populate options"): caller lookup over applicants and contacts,
    // search by first and last name, look-up by id, a call comment, a new applicant and company, cached sync, and a
    // refused password. Showing a record drives the itris desktop program's window (SendKeys), which has no stand-in here.
    [Collection("App")]
    public class ItrisTests
    {
        private readonly App _app;

        public ItrisTests(App app)
        {
            _app = app;
        }

        private ItrisAddin Loaded(string id, string password)
        {
            var addin = Crm.Create<ItrisAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Subdomain"] = "acme", ["API username"] = "api-user", ["API password"] = password }, c =>
            {
                Crm.Control<OptionList>(c, "Entities").SelectedValues = new object[] { "Applicants", "Companies", "Company Contacts" };
                if (password != "itris-pass-1")
                    return;
                c.OfType<Button>().Single(b => b.Label == "Populate options").OnClick();
                var watch = Stopwatch.StartNew();
                while (Crm.Control<OptionList>(c, "Email type").Items.Count < 2 && watch.ElapsedMilliseconds < 10000)
                    Thread.Sleep(50);
                Crm.Control<OptionList>(c, "Inbound call category").Value = "11";
                Crm.Control<OptionList>(c, "Outbound call category").Value = "12";
                Crm.Control<OptionList>(c, "Phone type").Value = "21";
                Crm.Control<OptionList>(c, "Email type").Value = "23";
            });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        private static SearchParameters Number(string n) => new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(n, null), Count = 10 };

        [Fact]
        public void FindsApplicantsAndContactsByNumberNameAndId()
        {
            var addin = Loaded("itr1", "itris-pass-1");

            var amelia = addin.Search(Number("+447700900101")).Result.Single();
            var george = addin.Search(new SearchParameters { Names = new[] { "George", "Clarke" }, Count = 10 }).Result.Single();
            var harry = addin.Search(new SearchParameters { Id = "Applicant/102", Count = 1 }).Result.Single();

            Assert.Equal("Applicant/101", amelia.Id);
            Assert.Equal("Amelia", amelia.FirstName);
            Assert.Equal("amelia@clarke.example", amelia.Email);
            Assert.Equal("CompanyContact/201", george.Id);
            Assert.Equal("Thames Engineering", george.CompanyName);
            Assert.Equal("Evans", harry.LastName);
            Assert.Equal(new[] { "ShowRecord", "CreatePhoneActivity" }, addin.GetActions(amelia).Select(a => a.Action));
        }

        [Fact]
        public void LogsACallAsACommentAndAddsAnApplicant()
        {
            var addin = Loaded("itr2", "itris-pass-1");
            var isla = addin.Search(Number("+441619460202")).Result.Single();
            var call = new CallActivityObject
            {
                CallId = Guid.NewGuid().ToString("N"),
                Caller = new ActivityContact { DisplayName = "Isla", DialString = "+441619460202", DisplayTel = "+441619460202" },
                Called = new ActivityContact { DisplayName = "Agent", DialString = "+442079469999", DisplayTel = "+442079469999" },
                Start = new DateTime(2024, 5, 6, 9, 0, 0, DateTimeKind.Utc),
                Duration = TimeSpan.FromSeconds(70),
                Direction = CallDirection.Incoming,
                Completed = true,
            };
            var comment = addin.DoActivityAction(addin.GetActions(isla).Single(a => a.Action == "CreatePhoneActivity"), call).Result;

            var applicant = addin.CreateEmptyRecord("Applicant");
            var last = "Hughes" + new Random().Next(1000, 9999);
            var number = "+4477009" + new Random().Next(10000, 99999);
            applicant.SetValue(FieldWellKnownName.FirstName, "Poppy");
            applicant.SetValue(FieldWellKnownName.LastName, last);
            applicant.SetValue(FieldWellKnownName.Phone, number);
            var saved = addin.Save(applicant).Result;
            AddressBookRecord[] found;
            var watch = Stopwatch.StartNew();
            while ((found = addin.Search(Number(number)).Result).Length == 0 && watch.ElapsedMilliseconds < 10000)
                Thread.Sleep(100);

            Assert.StartsWith("Comment/", comment.Id);
            Assert.StartsWith("Applicant/", saved.Id);
            Assert.Equal(saved.Id, found.Single().Id);
            Assert.Equal(last, found.Single().LastName);
        }

        // A company has only a name, which is all that it needs.
        [Fact]
        public void AddsACompany()
        {
            var addin = Loaded("itr5", "itris-pass-1");
            var company = addin.CreateEmptyRecord("Company");
            company.SetValue(FieldWellKnownName.CompanyName, "Severn Tools");

            var saved = addin.Save(company).Result;

            Assert.StartsWith("Company/", saved.Id);
            Assert.Equal("Severn Tools", saved.CompanyName);
        }

        [Fact]
        public void SyncsApplicantsContactsAndCompanies()
        {
            var addin = Loaded("itr3", "itris-pass-1");

            var synced = Crm.Sync(addin).Where(o => o.AddressBookRecord != null).Select(o => o.AddressBookRecord).ToList();

            Assert.True(new[] { "Applicant/101", "Applicant/102", "CompanyContact/201", "CompanyContact/202", "Company/301", "Company/302" }.All(id => synced.Any(r => r.Id == id)));
            Assert.Equal("Pennine Foods (PF)", synced.Single(r => r.Id == "CompanyContact/202").CompanyName);
        }

        [Fact]
        public void ARefusedPasswordFailsTheLoad()
        {
            var error = Crm.Error(() => Loaded("itr4", "wrong"));
            Assert.Equal(HttpStatusCode.Unauthorized, Assert.IsType<HttpResponseException>(error).StatusCode);
        }
    }
}
