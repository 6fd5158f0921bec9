using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.CargasEnergy;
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
    // Cargas Energy (CrmAddin.CargasEnergy) against its stand-in (stubs/StubServers/Crm/CargasEnergy.cs): caller lookup with the customer's
    // phones, name search, a call note, a new customer.
    [Collection("App")]
    public class CargasEnergyTests
    {
        private readonly App _app;
        private readonly CargasEnergyAddin _addin;

        public CargasEnergyTests(App app)
        {
            _app = app;
            _addin = Crm.Create<CargasEnergyAddin>(app, "cargas1");
            Crm.Configure(app, _addin, new Dictionary<string, string> { ["Username"] = "alice", ["API key"] = "cargas-key-1" }, c =>
            {
                Crm.Control<Button>(c, "Populate options").OnClick();
                var types = Crm.Control<OptionList>(c, "Type for new customers");
                var divisions = Crm.Control<OptionList>(c, "Division for new customers");
                App.Until(() => types.Items.Count == 2 && divisions.Items.Count == 2);
                types.Value = "Commercial";
                divisions.Value = "South";
                Crm.Control<OptionButton>(c, "Look up customer phones").Selected = true;
            });
            _addin.Load(Crm.Storage(app, "cargas1")).Wait();
        }

        private AddressBookRecord[] Search(SearchParameters p)
        {
            p.Count = 10;
            return _addin.Search(p).Result;
        }

        [Fact]
        public void FindsTheCallerAndSearchesByName()
        {
            var london = AreaProvider.Default.FindAreaById(4420);
            var caller = Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+1 717 555 0102", london) });
            var burners = Search(new SearchParameters { Names = new[] { "burner" } });

            Assert.Equal("Customer/1200", Assert.Single(caller).Id);
            Assert.Contains("7175550101", caller[0].TelephoneNumbers);
            Assert.Equal(new[] { "Customer/1200", "Customer/1202" }, burners.Select(r => r.Id).OrderBy(i => i));
        }

        [Fact]
        public void LogsACallNoteAndShowsIt()
        {
            var customer = Search(new SearchParameters { Names = new[] { "bakery" } }).Single();
            var action = _addin.GetActions(customer).Single(a => a.Action == AddinAction.CommonActions.CreatePhoneActivityAndShow);
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayTel = "717 555 0199" }, Called = new ActivityContact { DisplayName = "Alice" }, Start = DateTime.UtcNow, Direction = CallDirection.Incoming };

            var note = _addin.DoActivityAction(action, call).Result;

            Assert.NotNull(note.Id);
            Assert.Contains(_app.Desktop.Opened, u => u.Contains("CustomerID=1201") && u.Contains("Notes"));
        }

        [Fact]
        public void AddsACustomer()
        {
            var name = "Newfuel" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = _addin.CreateEmptyRecord(_addin.RecordTypes.Single().Id);
            record.SetValue(FieldWellKnownName.FirstName, "Nina");
            record.SetValue(FieldWellKnownName.LastName, name);
            record.SetValue(FieldWellKnownName.Phone, "717-555-0300");

            var saved = _addin.Save(record).Result;
            var found = Search(new SearchParameters { Names = new[] { name } });

            Assert.Equal(saved.Id, Assert.Single(found).Id);
            Assert.Contains("7175550300", found[0].TelephoneNumbers);
        }

        [Fact]
        public void EmailSearchIsRefusedWithItsMessage()
        {
            var error = Crm.Error(() => Search(new SearchParameters { EmailAddress = "harold@example.com" }));
            Assert.IsType<UserFriendlyException>(error);
            Assert.Equal("Searching by email address is not supported.", error.Message);
        }
    }
}
