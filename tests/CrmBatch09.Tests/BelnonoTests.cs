using System.Collections.Generic;
using System.Linq;
using CrmAddin.Belnono;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmBatch09.Tests
{
    // Belnono (CrmAddin.Belnono) against its stand-in (stubs/StubServers/Crm/Belnono.cs): caller lookup with the contact's photo,
    // organisation search, screen pop; a refused app password at Load, an empty search.
    [Collection("App")]
    public class BelnonoTests
    {
        private readonly App _app;

        public BelnonoTests(App app)
        {
            _app = app;
        }

        private BelnonoAddin Configured(string id, string password) 
        {
            var addin = Crm.Create<BelnonoAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string>
            {
                ["API URL"] = "https://api.belnono.example",
                ["App URL"] = "https://app.belnono.example",
                ["Username"] = "jan@office.example",
                ["App password"] = password
            });
            return addin;
        }

        [Fact]
        public void FindsTheCallerAndOrganisationsAndShowsARecord()
        {
            var addin = Configured("belnono1", "belnono-app-1");
            addin.Load(Crm.Storage(_app, "belnono1")).Wait();

            var caller = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+31655550103", null), Count = 10, WithPictures = true }).Result;
            var orgs = addin.Search(new SearchParameters { Names = new[] { "maan" }, Count = 10 }).Result;
            addin.DoAction(addin.GetActions(Assert.Single(caller)).Single()).Wait();

            Assert.Equal("organization/31/organization-contact/7", caller[0].Id);
            Assert.Equal("Eva Zonneveld", caller[0].ContactName);
            Assert.Equal("image/png", Assert.IsType<RawImage>(caller[0].GetFields(FieldWellKnownName.Picture).Single().Value).MimeType);
            Assert.Equal(new[] { "organization/32", "organization/32/organization-contact/8" }, orgs.Select(r => r.Id));
            Assert.Equal("MAAN", orgs[1].CompanyName);
            Assert.Equal("NL, 2801 AB, Gouda", orgs[0].Address);
            Assert.Contains("https://app.belnono.example/#!/organization/31/organization-contact/7", _app.Desktop.Opened);
        }

        [Fact]
        public void ARefusedPasswordFailsLoadAndAnEmptySearchIsRejected()
        {
            var refused = Crm.Error(() => Configured("belnono2", "wrong").Load(Crm.Storage(_app, "belnono2")).Wait());
            var addin = Configured("belnono3", "belnono-app-1");
            addin.Load(Crm.Storage(_app, "belnono3")).Wait();
            addin.RecordTypes.ToList();
            var empty = Crm.Error(() => addin.Search(new SearchParameters { Names = new[] { " " }, Count = 10 }).Wait());

            Assert.Equal("Invalid username or password.", refused.Message);
            Assert.Equal("You must specify a telephone number or name to search for.", Assert.IsType<UserFriendlyException>(empty).Message);
        }
    }
}
