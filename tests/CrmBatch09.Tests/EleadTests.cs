using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Elead;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmBatch09.Tests
{
    // Elead (CrmAddin.Elead) against its Fortellis stand-in (stubs/StubServers/Crm/Elead.cs): client-credentials sign-in from the
    // settings page, subscription choice, caller lookup, name search, a new customer; a refused secret, an inactive
    // subscription.
    [Collection("App")]
    public class EleadTests
    {
        private readonly App _app;

        public EleadTests(App app)
        {
            _app = app;
        }

        // Signs in from the settings page and picks the subscription at the given place in the list.
        private (EleadAddin, string) Configured(string id, string secret, int subscription = 0)
        {
            var addin = Crm.Create<EleadAddin>(_app, id);
            string state = null;
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Client id"] = "elead-client-1", ["Client secret"] = secret }, c =>
            {
                var button = Crm.Control<Button>(c, "Authorize...");
                var subscriptions = Crm.Control<OptionList>(c, "Subscription");
                button.OnClick();
                App.Until(() => button.Enabled && (subscriptions.Items.Count == 2 || c.OfType<Tip>().Any(t => (t.Value ?? "").StartsWith("Error"))));
                state = string.Join("", c.OfType<Tip>().Select(t => t.Value));
                if (subscriptions.Items.Count == 2)
                    subscriptions.Items.ToList().ForEach(i => i.Selected = subscriptions.Items.IndexOf(i) == subscription);
            });
            return (addin, state);
        }

        [Fact]
        public void SignsInFindsTheCallerSearchesAndAddsACustomer()
        {
            var (addin, state) = Configured("elead1", "elead-secret-1");
            addin.Load(Crm.Storage(_app, "elead1")).Wait();

            var caller = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+12065550142", null), Count = 10 }).Result;
            var drivers = addin.Search(new SearchParameters { Names = new[] { "D", "Driver" }, Count = 10 }).Result;
            var last = "Roadster" + new string(Guid.NewGuid().ToString("N").Where(char.IsLetter).ToArray());
            var record = addin.CreateEmptyRecord(null);
            record.SetValue(FieldWellKnownName.FirstName, "Rita");
            record.SetValue(FieldWellKnownName.LastName, last);
            record.SetValue(FieldWellKnownName.Phone, "12065550199");
            var saved = addin.Save(record).Result;
            var found = addin.Search(new SearchParameters { Names = new[] { "Rita", last }, Count = 10 }).Result;

            Assert.Equal("Authorized.", state);
            Assert.Equal("Dana", Assert.Single(caller).FirstName);
            Assert.Equal(new[] { "Dana", "Derek" }, drivers.Select(r => r.FirstName).OrderBy(n => n));
            Assert.Equal(saved.Id, Assert.Single(found).Id);
            Assert.Contains("12065550199", found[0].TelephoneNumbers);
        }

        [Fact]
        public void ARefusedSecretAndAnInactiveSubscriptionAreReported()
        {
            var (_, refused) = Configured("elead2", "wrong");
            var (inactive, _) = Configured("elead3", "elead-secret-1", 1);
            var error = Crm.Error(() => inactive.Load(Crm.Storage(_app, "elead3")).Wait());

            Assert.Equal("Error: Client authentication failed (invalid_client)", refused);
            Assert.Equal("Subscription is not active. Status: inactive. Subscription was active between 2024-01-01 and 2024-12-31.", Assert.IsType<UserFriendlyException>(error).Message);
        }
    }
}
