using System.Collections.Generic;
using System.Linq;
using CrmAddin.AgentOs;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch01.Tests
{
    // agentOS (CrmAddin.AgentOs) against its stand-in (stubs/StubServers/Crm/AgentOs.cs): cached sync of the chosen branches, screen pop.
    [Collection("App")]
    public class AgentOsTests
    {
        private readonly App _app;

        public AgentOsTests(App app)
        {
            _app = app;
        }

        private AgentOsAddin Configured(string id, string key)
        {
            var addin = Crm.Create<AgentOsAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["API URL"] = "http://127.0.0.1", ["API key"] = key, ["Company short name"] = "acme" }, c =>
            {
                if (key == "agentos-key-1")
                {
                    var button = Crm.Control<Button>(c, "List branches");
                    button.OnClick();
                    var branches = Crm.Control<OptionList>(c, "Branches");
                    App.Until(() => button.Enabled);
                    Assert.Equal("", string.Join("", c.OfType<Tip>().Select(t => t.Value)));
                    branches.Items.ToList().ForEach(i => i.Selected = true);
                }
                Crm.Control<OptionButton>(c, "Include contacts").Selected = true;
            });
            return addin;
        }

        [Fact]
        public void SyncsTheChosenBranchesAndShowsARecord()
        {
            var addin = Configured("agentos1", "agentos-key-1");
            addin.Load(Crm.Storage(_app, "agentos1")).Wait();

            var records = Crm.Sync(addin).Select(o => o.AddressBookRecord).ToList();
            var tara = records.Single(r => r.LastName == "Tenant");
            var show = addin.GetActions(tara).Single();
            addin.DoAction(show).Wait();

            Assert.Equal(new[] { "Alan Applicant", "Lena Landlord", "Tara Tenant", "Terry Renter", "Tom Guarantor" },
                records.Select(r => r.FirstName + " " + r.LastName).OrderBy(n => n));
            Assert.Equal("01179460001", tara.Phone);
            Assert.Contains("https://agentos.example/person/T1", _app.Desktop.Opened);
        }

        [Fact]
        public void AWrongKeyIsRefusedAtLoad()
        {
            var addin = Configured("agentos2", "wrong");
            var error = Crm.Error(() => addin.Load(Crm.Storage(_app, "agentos2")).Wait());
            Assert.IsType<UserFriendlyException>(error);
            Assert.Equal("Invalid api key or company.", error.Message);
        }
    }
}
