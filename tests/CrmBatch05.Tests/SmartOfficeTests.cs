using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.SmartOffice;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch05.Tests
{
    // SmartOffice (CrmAddin.SmartOffice) against its stand-in (stubs/StubServers/Crm/SmartOffice.cs, data stubs/data/smartoffice.xml): XML
    // search of contacts by phone and name, screen pop, call logged as an activity, new contact, paged cached sync.
    [Collection("App")]
    public class SmartOfficeTests
    {
        private readonly App _app;

        public SmartOfficeTests(App app)
        {
            _app = app;
        }

        private SmartOfficeAddin Loaded(string id, string password = "so-pass-1")
        {
            var addin = Crm.Create<SmartOfficeAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string>
            {
                ["API site name"] = "ACME", ["API user name"] = "apiuser", ["Application URL"] = "https://acme.smartoffice.net",
                ["Office name"] = "Acme Office", ["Username"] = "alice", ["Password"] = password
            });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsCallerByNumberAndSearchesByName()
        {
            var addin = Loaded("smartoffice1");

            var caller = addin.Search(Crm.ByNumber("+1 212 555 0199", 1212)).Result;
            var holm = addin.Search(Crm.ByName("holm")).Result;

            Assert.Equal("Contact/1001", Assert.Single(caller).Id);
            Assert.Equal("Anna", caller[0].FirstName);
            Assert.Equal("Contact/1002", Assert.Single(holm).Id);
        }

        [Fact]
        public void ShowsContactAndLogsACallAsActivity()
        {
            var addin = Loaded("smartoffice2");
            var anna = addin.Search(Crm.ByName("anna")).Result.Single();

            addin.DoAction(addin.GetActions(anna).Single(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-2), Duration = TimeSpan.FromMinutes(2), Direction = IXRIRIX.Common.CallDirection.Incoming };
            var activity = addin.DoActivityAction(addin.GetActions(anna).Single(a => a.Action == "CreatePhoneActivity"), call).Result;

            Assert.Contains(_app.Desktop.Opened, u => u.StartsWith("https://acme.smartoffice.net/pprodnew/") && u.EndsWith("cdsApp?Module=DeepLink&destinationApp=SOPRO&Object=Contact&Operation=View&Data=1001"));
            Assert.Matches(@"\d+$", activity.Id);
        }

        [Fact]
        public void AddsContactAndSyncs()
        {
            var addin = Loaded("smartoffice3");
            var last = "Grant" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("Contact");
            record.SetValue(FieldWellKnownName.FirstName, "Paula");
            record.SetValue(FieldWellKnownName.LastName, last);
            record.SetValue(FieldWellKnownName.Website, "https://grant.example");

            var saved = addin.Save(record).Result;
            var ids = Crm.Sync(addin).Select(o => o.AddressBookRecord?.Id).ToList();

            Assert.Matches(@"^Contact/\d+$", saved.Id);
            Assert.Equal(saved.Id, Assert.Single(addin.Search(Crm.ByName(last)).Result).Id);
            Assert.Equal("https://grant.example", addin.Search(Crm.ByName(last)).Result.Single().Website);
            Assert.Subset(ids.ToHashSet(), new[] { saved.Id, "Contact/1001", "Contact/1002", "AgentContact/2001" }.ToHashSet());
        }

        [Fact]
        public void AWrongPasswordIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Loaded("smartoffice4", "wrong"));

            Assert.Equal("Invalid credentials", error.Message);
        }
    }
}
