using System;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.Mindbody;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Domain.Models;
using Xunit;

namespace CrmBatch02.Tests
{
    // Mindbody (CrmAddin.Mindbody) against its stand-in (stubs/StubServers/Crm/Mindbody.cs): staff sign-in, caller lookup with the employer
    // read from the related company client, name search, show, a call logged as a contact log, a client added, cached sync.
    [Collection("App")]
    public class MindbodyTests
    {
        private readonly App _app;

        public MindbodyTests(App app)
        {
            _app = app;
        }

        private Task<MindbodyAddin> Load(string password) => Addins.Create<MindbodyAddin>(_app, c =>
        {
            c.Set("API key", "mb-api-key-1");
            c.Set("Site ID", "-99");
            c.Set("Username", "frontdesk");
            c.Set("Password", password);
        });

        private SearchParameters Search(string q) => new SearchParametersModel(q).ToSearchParameters(_app.Session.DeviceHub.Area);

        [Fact]
        public async Task FindsTheCallerAndNamesShowsAndLogsACall()
        {
            var addin = await Load("yoga123");

            var maya = (await addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("07700 900101", _app.Session.DeviceHub.Area), Count = 10 })).Single();
            var lind = await addin.Search(Search("Lind"));
            var actions = addin.GetActions(maya);
            await addin.DoAction(actions.Single(a => a.Action == "ShowRecord"));
            var call = new CallActivityObject { CallId = "mb-1", Caller = new ActivityContact { DisplayName = "Maya Lindqvist", DisplayTel = "07700 900101" }, Called = new ActivityContact { DisplayName = "Desk" }, Start = DateTime.UtcNow, Duration = TimeSpan.FromSeconds(42), Direction = CallDirection.Incoming };
            var log = await addin.DoActivityAction(actions.Single(a => a.Action == "CreatePhoneActivity"), call);

            Assert.Equal("100001", maya.Id);
            Assert.Equal("Harbourside Studios", maya.CompanyName);
            Assert.Equal(new[] { "100001", "100002" }, lind.Select(r => r.Id).OrderBy(i => i));
            Assert.Contains("https://clients.mindbodyonline.com/asp/adm/adm_clt_profile.asp?id=100001&fl=true", _app.Desktop.Opened);
            Assert.EndsWith(":100001", log.Id);
        }

        [Fact]
        public async Task AddsAClientThatTheSyncThenHolds()
        {
            var addin = await Load("yoga123");
            var email = "ola." + Guid.NewGuid().ToString("N").Substring(0, 6) + "@mail.example";
            var record = addin.CreateEmptyRecord("Client");
            record.SetValue(FieldWellKnownName.FirstName, "Ola");
            record.SetValue(FieldWellKnownName.LastName, "Nordmann");
            record.SetValue(FieldWellKnownName.Email, email);
            var incomplete = addin.CreateEmptyRecord("Client");
            incomplete.SetValue(FieldWellKnownName.FirstName, "Ola");
            incomplete.SetValue(FieldWellKnownName.LastName, "Nordmann");

            var saved = await addin.Save(record);
            var synced = Addins.Sync(addin).Where(o => o.AddressBookRecord != null).Select(o => o.AddressBookRecord).ToList();

            Assert.False(string.IsNullOrEmpty(saved.Id));
            Assert.Contains(synced, r => r.Id == saved.Id && r.Email == email);
            Assert.Contains(synced, r => r.Id == "100900" && r.CompanyName == "Harbourside Studios");
            Assert.True(synced.Count >= 5);
            Assert.ThrowsAny<ArgumentException>(() => addin.Save(incomplete).GetAwaiter().GetResult());
        }

        [Fact]
        public async Task AWrongPasswordIsRefusedAtLoad()
        {
            var e = await Assert.ThrowsAnyAsync<Exception>(() => Load("wrong"));

            Assert.Contains("The username or password is not valid", (e as HttpResponseException)?.Content ?? e.Message);
        }
    }
}
