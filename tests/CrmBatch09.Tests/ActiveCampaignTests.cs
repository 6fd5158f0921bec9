using System.Collections.Generic;
using System.Linq;
using System.Net;
using CrmAddin.ActiveCampaign;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmBatch09.Tests
{
    // ActiveCampaign (CrmAddin.ActiveCampaign) against its stand-in (stubs/StubServers/Crm/ActiveCampaign.cs): caller lookup, name search,
    // screen pop, cached sync; a refused API token.
    [Collection("App")]
    public class ActiveCampaignTests
    {
        private readonly App _app;

        public ActiveCampaignTests(App app)
        {
            _app = app;
        }

        private ActiveCampaignAddin Loaded(string id, string key)
        {
            var addin = Crm.Create<ActiveCampaignAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Account name"] = "acme", ["API URL"] = "https://acme.api-us1.com", ["API key"] = key });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsTheCallerSearchesByNameAndShowsTheContact()
        {
            var addin = Loaded("activecampaign1", "ac-token-1");

            var caller = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+13125550102", null), Count = 10 }).Result;
            var archers = addin.Search(new SearchParameters { Names = new[] { "archer" }, Count = 10 }).Result;
            addin.DoAction(addin.GetActions(Assert.Single(caller)).Single()).Wait();

            Assert.Equal("Bruno Baker", caller[0].FirstName + " " + caller[0].LastName);
            Assert.Equal(new[] { "Amelia", "Carla" }, archers.Select(r => r.FirstName).OrderBy(n => n));
            Assert.Contains("https://acme.activehosted.com/app/contacts/2", _app.Desktop.Opened);
        }

        // The second page of name matches holds the match after the first one.
        [Fact]
        public void ASecondPageOfNameMatchesHoldsTheRest()
        {
            var addin = Loaded("activecampaign3", "ac-token-1");

            var rest = addin.Search(new SearchParameters { Names = new[] { "archer" }, Offset = 1, Count = 10 });

            Assert.True(rest.Wait(System.TimeSpan.FromSeconds(20)));
            Assert.Single(rest.Result);
        }

        [Fact]
        public void SyncsAllContacts()
        {
            var addin = Loaded("activecampaign2", "ac-token-1");

            var ops = Crm.Sync(addin);

            Assert.Equal(CursorOperationType.Reset, ops.First().OperationType);
            Assert.Equal(new[] { "amelia@archer.example", "bruno@bikes.example", "carla@archer.example" },
                ops.Where(o => o.AddressBookRecord != null).Select(o => o.AddressBookRecord.Email).OrderBy(e => e));
        }

        [Fact]
        public void AWrongTokenIsRefused()
        {
            var addin = Loaded("activecampaign3", "wrong");
            var error = Crm.Error(() => addin.Search(new SearchParameters { Names = new[] { "archer" }, Count = 10 }).Wait());
            Assert.Equal(HttpStatusCode.Forbidden, Assert.IsType<HttpResponseException>(error).StatusCode);
        }
    }
}
