using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Acumatica;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmBatch01.Tests
{
    // Acumatica (CrmAddin.Acumatica) against its stand-in (stubs/StubServers/Crm/Acumatica.cs): password sign-in, lookups over customers,
    // vendors and contacts, show, call activity, cached sync.
    [Collection("App")]
    public class AcumaticaTests
    {
        private readonly App _app;

        public AcumaticaTests(App app)
        {
            _app = app;
        }

        private AcumaticaAddin Load(string id, string password)
        {
            var addin = Crm.Create<AcumaticaAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string>
            {
                ["Client id"] = "acu-client@Company", ["Client secret"] = "acu-secret-1", ["Username"] = "admin", ["Password"] = password, ["Instance URL"] = "https://acme.acumatica.com",
            });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        private static AddressBookRecord[] Search(AcumaticaAddin addin, SearchParameters p)
        {
            p.Count = 10;
            return addin.Search(p).Result;
        }

        [Fact]
        public void FindsByNumberAndNameShowsAndLogsACall()
        {
            var addin = Load("acumatica1", "acu-pass-1");

            var ravi = Assert.Single(Search(addin, new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("020 7946 1002", null) }));
            var harbour = Search(addin, new SearchParameters { Names = new[] { "Harbour" } });
            var actions = addin.GetActions(ravi);
            addin.DoAction(actions.Single(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayName = "Ravi Patel", DisplayTel = "020 7946 1002" }, Called = new ActivityContact { DisplayName = "Desk" }, Start = DateTime.UtcNow, Direction = CallDirection.Incoming };
            var activity = addin.DoActivityAction(actions.Single(a => a.Action == "CreatePhoneActivityAndShow"), call).Result;

            Assert.Equal("Millbrook Dairy", ravi.CompanyName);
            Assert.Equal(new[] { "Contact/101/6a1e0f6c-0000-4000-8000-000000000004/C0001", "Customer/C0001/6a1e0f6c-0000-4000-8000-000000000001", "Vendor/V0001/6a1e0f6c-0000-4000-8000-000000000003" },
                harbour.Select(r => r.Id).OrderBy(i => i));
            Assert.Contains("https://acme.acumatica.com/Main?ScreenId=AR303000&AcctCD=C0002", _app.Desktop.Opened);
            Assert.StartsWith("Activity/", activity.Id);
            Assert.Contains("https://acme.acumatica.com/pages/cr/cr306010.aspx?NoteID=" + activity.Id.Split('/')[1], _app.Desktop.Opened);
        }

        [Fact]
        public void SyncsCustomersVendorsAndContacts()
        {
            var addin = Load("acumatica2", "acu-pass-1");

            var records = Crm.Sync(addin).Where(o => o.AddressBookRecord != null).Select(o => o.AddressBookRecord).ToList();

            Assert.Equal(new[] { "Harbour Freight Co", "Harbour Freight Co", "Harbour Paper Supply", "Millbrook Dairy", "Millbrook Dairy" }, records.Select(r => r.CompanyName).OrderBy(n => n));
            Assert.Equal("020 7946 1004", records.Single(r => r.LastName == "Vogel").Phone);
        }

        [Fact]
        public void ARefusedSignInFailsTheSearch()
        {
            var addin = Load("acumatica3", "wrong");

            var error = Crm.Error(() => Search(addin, new SearchParameters { Names = new[] { "Harbour" } }));

            var refused = Assert.IsType<HttpResponseException>(error);
            Assert.Contains("invalid_grant", refused.Content);
        }
    }
}
