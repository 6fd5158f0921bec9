using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using CrmAddin.ConnectWise;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Localization;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch09.Tests
{
    // ConnectWise Manage (CrmAddin.ConnectWise) against its stand-in (stubs/StubServers/Crm/ConnectWise.cs, data stubs/data/connectwise.json):
    // set up through its settings page (site, company id and keys; "List members" fills the member, status and activity
    // type lists to choose from), then caller lookup, name search, related data, a call logged as a sales activity, cached sync.
    [Collection("App")]
    public class ConnectWiseTests
    {
        private readonly App _app;

        public ConnectWiseTests(App app)
        {
            _app = app;
        }

        private ConnectWiseAddin Loaded(string id, string privateKey = "priv-key-1")
        {
            var addin = Crm.Create<ConnectWiseAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string>
            {
                ["Url"] = "https://api-na.myconnectwise.net", ["Company Id"] = "acme", ["Public Key"] = "pub-key-1", ["Private Key"] = privateKey
            }, controls =>
            {
                Crm.Control<Button>(controls, "List members").OnClick();
                var lists = new[] { "Members", "Status Types", "Activity Types" }.Select(l => Crm.Control<OptionList>(controls, l)).ToArray();
                SpinWait.SpinUntil(() => lists.All(l => l.Enabled) || privateKey != "priv-key-1", 5000);
                if (lists.All(l => l.Items.Count > 0))
                {
                    lists[0].Value = "7";
                    lists[1].Value = "1";
                    lists[2].Value = "3";
                }
            });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsCallerByNumberAndSearchesByName()
        {
            var addin = Loaded("cw1");

            var caller = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+44 20 7946 0155", AreaProvider.Default.FindAreaById(4420)), Count = 20 }).Result;
            var company = addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+44 20 7946 0200", AreaProvider.Default.FindAreaById(4420)), Count = 20 }).Result;
            var owen = addin.Search(new SearchParameters { Names = new[] { "owen" }, Count = 20 }).Result;

            Assert.Equal("contacts/31", Assert.Single(caller).Id);
            Assert.Equal("Harbour Logistics", caller[0].CompanyName);
            Assert.Equal("companies/251", Assert.Single(company).Id);
            Assert.Equal("contacts/32", Assert.Single(owen).Id);
        }

        [Fact]
        public void LogsACallAsAnActivityAndListsItWithTheContactsTickets()
        {
            var addin = Loaded("cw2");
            var maya = addin.Search(new SearchParameters { Id = "contacts/31" }).Result.Single();
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-4), Duration = TimeSpan.FromMinutes(4), Direction = CallDirection.Incoming };

            var activity = addin.DoActivityAction(addin.GetActions(maya).First(a => a.Action == "CreatePhoneActivityAndShow"), call).Result;
            var related = addin.GetRelatedData(maya, maya.Type.RelatedDataRecordTypes, 0, 50).Result;
            addin.DoAction(addin.GetActions(related.First(r => r.Id == "Ticket/1201")).Single()).Wait();

            Assert.Contains(related, r => r.Id == activity.Id);
            Assert.Contains(related, r => r.Id == "Opportunity/77");
            Assert.Contains(related, r => r.Id == "Note/5");
            Assert.Contains("https://api-na.myconnectwise.net/v4_6_release/ConnectWise.aspx?routeTo=SRDetail&recid=1201", _app.Desktop.Opened);
            Assert.Contains(_app.Desktop.Opened, u => u.EndsWith("routeTo=SalesActivityFV&recid=" + activity.Id.Substring(9)));
        }

        [Fact]
        public void SyncsContactsAndCompanies()
        {
            var addin = Loaded("cw3");

            var ids = Crm.Sync(addin).Select(o => o.AddressBookRecord.Id).ToList();

            Assert.Subset(ids.ToHashSet(), new HashSet<string> { "contacts/31", "contacts/32", "companies/250", "companies/251" });
        }

        // Opening the settings page again refreshes its lists in the background; saving it before they are back keeps the
        // member, status and type chosen before, so a call logged afterwards still carries them.
        [Fact]
        public void SavingThePageBeforeItsListsAreBackKeepsTheChosenMemberStatusAndType()
        {
            var addin = Loaded("cw5");
            Crm.Configure(_app, addin, new Dictionary<string, string>());
            addin.Load(Crm.Storage(_app, "cw5")).Wait();
            var maya = addin.Search(new SearchParameters { Id = "contacts/31" }).Result.Single();

            var activity = addin.DoActivityAction(addin.GetActions(maya).First(a => a.Action == "CreatePhoneActivityAndShow"), new CallActivityObject { Start = DateTime.UtcNow, Duration = TimeSpan.FromMinutes(1), Direction = CallDirection.Outgoing }).Result;
            var stored = (JObject)Get("sales/activities?conditions=id=" + activity.Id.Substring(9)).Single();

            Assert.Equal(7, (int)stored["assignTo"]["id"]);
            Assert.Equal(1, (int)stored["status"]["id"]);
            Assert.Equal(3, (int)stored["type"]["id"]);
        }

        // Reads the stand-in's store with the same keys.
        private static JArray Get(string path)
        {
            using (var http = new HttpClient())
            {
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("acme+pub-key-1:priv-key-1")));
                http.DefaultRequestHeaders.Add("clientId", "test");
                return JArray.Parse(http.GetStringAsync("https://api-na.myconnectwise.net/v4_6_release/apis/3.0/" + path).Result);
            }
        }

        [Fact]
        public void AWrongKeyIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Loaded("cw4", "wrong"));

            Assert.Contains("401", error.Message);
        }
    }
}
