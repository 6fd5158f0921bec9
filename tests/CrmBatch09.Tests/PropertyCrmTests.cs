using System.Collections.Generic;
using System.Linq;
using CrmAddin.PropertyCrm;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmBatch09.Tests
{
    // Property CRM (CrmAddin.PropertyCrm) against its stand-in (stubs/StubServers/Crm/PropertyCrm.cs): caller lookup, name search,
    // screen pop in edit mode, a new client; a wrong firm code at Load.
    [Collection("App")]
    public class PropertyCrmTests
    {
        private readonly App _app;

        public PropertyCrmTests(App app)
        {
            _app = app;
        }

        private PropertyCrmAddin Configured(string id, string code)
        {
            var addin = Crm.Create<PropertyCrmAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string>
            {
                ["URL"] = "https://crm.propertycrm.example/index.php",
                ["API URL"] = "https://api.propertycrm.example/api/index.php",
                ["Code"] = code
            });
            return addin;
        }

        [Fact]
        public void FindsTheCallerSearchesByNameShowsAndAddsAClient()
        {
            var addin = Configured("propertycrm1", "firm-42");
            addin.Load(Crm.Storage(_app, "propertycrm1")).Wait();

            var caller = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+447700900102", null), Count = 10 }).Result;
            var hughes = addin.Search(new SearchParameters { Names = new[] { "hughes" }, Count = 10 }).Result;
            addin.DoAction(addin.GetActions(Assert.Single(caller)).Single(a => a.Action == "ShowRecordInEditMode")).Wait();

            var record = addin.CreateEmptyRecord(addin.RecordTypes.Single().Id);
            record.SetValue(FieldWellKnownName.FirstName, "Nia");
            record.SetValue(FieldWellKnownName.LastName, "Newton");
            record.SetValue(FieldWellKnownName.Email, "nia@newton.example");
            record.SetValue(FieldWellKnownName.Phone, "+447700900199");
            record.SetValue(FieldWellKnownName.ContactType, "Vendor");
            var saved = addin.Save(record).Result;

            Assert.Equal("Owen Hughes", caller[0].ContactName);
            Assert.Equal("Vendor", caller[0].ContactType);
            Assert.Equal(new[] { "Hannah Hughes", "Owen Hughes" }, hughes.Select(r => r.ContactName).OrderBy(n => n));
            Assert.Contains("https://crm.propertycrm.example/index.php?r=clients/update&id=102&t=c", _app.Desktop.Opened);
            Assert.Equal("Nia Newton", saved.ContactName);
            Assert.Equal("Vendor", saved.ContactType);
        }

        [Fact]
        public void AWrongFirmCodeFailsLoad()
        {
            var error = Crm.Error(() => Configured("propertycrm2", "firm-0").Load(Crm.Storage(_app, "propertycrm2")).Wait());
            Assert.Equal("Login failed.", Assert.IsType<UserFriendlyException>(error).Message);
        }
    }
}
