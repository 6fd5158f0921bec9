using System;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;
using CrmAddin.Torvevo;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using Xunit;

namespace CrmBatch07.Tests
{
    // Torvevo (CrmAddin.Torvevo) against its stand-in (stubs/StubServers/Crm/Torvevo.cs, data stubs/data/torvevo.json).
    [Collection("App")]
    public class TorvevoTests
    {
        private readonly App _app;

        public TorvevoTests(App app)
        {
            _app = app;
        }

        private TorvevoAddin Addin(string id, string key = "tv-key-1")
        {
            var addin = Crm.Create<TorvevoAddin>(_app, id, ("URL", "https://crm.torvevo.example"), ("Access Key", key), ("Lead Group ID", "7"));
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsCallersAndLeadsShowsThemAndLogsTheCall()
        {
            var addin = Addin("torvevo1");

            var ivan = addin.Search(Crm.ByNumber("+44 7700 900502")).Result.Single();
            var quills = addin.Search(Crm.ByName("Quill")).Result;
            addin.DoAction(addin.GetActions(ivan).Single(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { CallId = "t-1", Caller = new ActivityContact { DisplayName = "Ivan Quill", DisplayTel = "07700 900502" },
                Called = new ActivityContact { DisplayName = "Agent" }, Completed = true,
                Start = new DateTime(2024, 5, 6, 10, 0, 0), Duration = TimeSpan.FromMinutes(2), Direction = CallDirection.Incoming };
            var note = addin.DoActivityAction(addin.GetActions(ivan).Single(a => a.Action == "CreatePhoneActivity"), call).Result;

            Assert.Equal("Ivan Quill", ivan.ContactName);
            Assert.Equal(new[] { "Harriet Quill", "Ivan Quill" }, quills.Select(r => r.ContactName).OrderBy(n => n));
            Assert.Contains("https://crm.torvevo.example/bo/BOLeadSummary.php?intLeadID=502", _app.Desktop.Opened);
            var sent = XElement.Parse(new HttpClient().GetStringAsync("https://crm.torvevo.example/api/APIActivity.php").Result).Elements().Last();
            Assert.Equal(sent.Element("id").Value + "|502", note.Id);
            Assert.Equal(new[] { "502", "Telephone Call", call.Subject, call.Description, "2024-05-06 10:00:00", "2024-05-06 10:02:00" },
                new[] { "leadid", "type", "field2", "field1", "datetime", "enddatetime" }.Select(n => sent.Element(n).Value));
        }

        [Fact]
        public void AddsALead()
        {
            var addin = Addin("torvevo2");
            var record = addin.CreateEmptyRecord(addin.RecordTypes.First().Id);
            record.FirstName = "Kate";
            record.LastName = "Lark";
            record.Phone = "0161 496 0577";

            var saved = addin.Save(record).Result;

            Assert.Contains(addin.Search(Crm.ByNumber("+44 161 496 0577")).Result, r => r.Id == saved.Id && r.ContactName == "Kate Lark");
            Assert.Contains(addin.Search(Crm.ByName("Lark")).Result, r => r.Id == saved.Id);
        }

        [Fact]
        public void AWrongAccessKeyFailsTheSearchWithItsMessage()
        {
            var addin = Addin("torvevo3", "wrong");
            Assert.Equal("Invalid access key", Assert.IsType<TorvevoException>(Crm.Error(() => addin.Search(Crm.ByName("Quill")).Wait())).Message);
        }
    }
}
