using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using CrmAddin.SuiteCrm;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch03.Tests
{
    // SuiteCRM (CrmAddin.SuiteCrm) against its stand-in (stubs/StubServers/Crm/SuiteCrm.cs, data stubs/data/suitecrm.json): looking up
    // a caller by number and name across the modules and showing the record, logging a call, adding a contact linked to
    // its account, the cached sync of every module, and a refused client secret.
    [Collection("App")]
    public class SuiteCrmTests
    {
        private const string Url = "https://suitecrm.example";
        private readonly App _app;

        public SuiteCrmTests(App app)
        {
            _app = app;
        }

        private SuiteCrmAddin Addin(string id, string secret = "suite-secret") =>
            Crm.Create<SuiteCrmAddin>(_app, id, ("SuiteCRM URL", Url), ("Client ID", "suite-client"), ("Client secret", secret));

        [Fact]
        public void FindsTheCallerByNumberOrNameAndShowsThem()
        {
            var addin = Addin("suitecrm1");

            var caller = addin.Search(Crm.ByNumber("020 7946 0111")).Result.Single();
            var byName = addin.Search(Crm.ByName("Nora")).Result;
            addin.DoAction(addin.GetActions(caller).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal("Contacts/c-100", caller.Id);
            Assert.Equal("Quinn", caller.LastName);
            Assert.Equal(new[] { "Quinn", "Sutton" }, byName.Select(r => r.LastName).OrderBy(n => n));
            Assert.Contains(Url + "/index.php?module=Contacts&action=DetailView&record=c-100", _app.Desktop.Opened);
        }

        [Fact]
        public void LogsACallAgainstTheCaller()
        {
            var addin = Addin("suitecrm2");
            var caller = addin.Search(Crm.ByNumber("0161 496 0200")).Result.Single();
            var call = new CallActivityObject { Direction = CallDirection.Incoming, Start = DateTime.Now, Duration = TimeSpan.FromMinutes(3), Completed = true };

            var logged = addin.DoActivityAction(addin.GetActions(caller).Single(a => a.Action == "CreatePhoneActivityAndShow"), call).Result;
            var stored = Get("module/" + logged.Id)["data"]["attributes"];

            Assert.Equal("Accounts/a-200", caller.Id);
            Assert.Equal("Incoming call", (string)stored["name"]);
            Assert.Equal("a-200", (string)stored["parent_id"]);
            Assert.Equal(3, (int)stored["duration_minutes"]);
            Assert.Contains(Url + "/index.php?module=Calls&action=DetailView&record=" + logged.Id.Split('/')[1], _app.Desktop.Opened);
        }

        [Fact]
        public void AddsAContactLinkedToItsAccount()
        {
            var addin = Addin("suitecrm3");
            var name = "Lowe" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("Contacts");
            record.SetValue(FieldWellKnownName.FirstName, "Ida");
            record.SetValue(FieldWellKnownName.LastName, name);
            record.SetValue(FieldWellKnownName.CompanyName, "Harbour Freight Ltd");

            var saved = addin.Save(record).Result;
            var found = addin.Search(Crm.ByName(name)).Result.Single();

            Assert.Equal(saved.Id, found.Id);
            Assert.Equal("a-100", (string)Get("module/" + saved.Id)["data"]["attributes"]["account_id"]);
        }

        [Fact]
        public void SyncsEveryEnabledModule()
        {
            var addin = Addin("suitecrm4");

            var names = Crm.Sync(addin).Select(r => r.LastName ?? r.CompanyName).ToList();

            Assert.Subset(names.ToHashSet(), new[] { "Harbour Freight Ltd", "Kestrel & Sons", "Quinn", "Reyes", "Sutton", "Tate", "Vance" }.ToHashSet());
        }

        [Fact]
        public void AContactAddedWhileASyncRunsComesWithTheNextSync()
        {
            var addin = Addin("suitecrm6");
            var runs = new List<List<string>>();
            var second = new System.Threading.Tasks.TaskCompletionSource<Exception>();
            string added = null;
            using var keeper = new CursorKeeper();
            keeper.Started += (s, e) => runs.Add(new List<string>());
            keeper.NextResult += (s, e) =>
            {
                if (added == null)
                {
                    // A second on, as the stand-in keeps date_modified to the second.
                    System.Threading.Thread.Sleep(1100);
                    var record = addin.CreateEmptyRecord("Contacts");
                    record.SetValue(FieldWellKnownName.FirstName, "Ada");
                    record.SetValue(FieldWellKnownName.LastName, "Moss" + Guid.NewGuid().ToString("N").Substring(0, 6));
                    added = addin.Save(record).Result.Id;
                }
                runs[runs.Count - 1].AddRange(e.Operations.Select(o => o.AddressBookRecord?.Id));
            };
            keeper.Completed += (s, e) => { if (runs.Count == 2) second.TrySetResult(e.Error); };

            keeper.TryRegister(addin, new CursorParameters { StartFromTheBeginning = true }, TimeSpan.FromSeconds(1));
            Assert.True(second.Task.Wait(TimeSpan.FromSeconds(60)), "second sync not done");
            keeper.Remove(addin);

            Assert.Null(second.Task.Result);
            Assert.Contains(added, runs[1]);
        }

        [Fact]
        public void ARefusedClientSecretFailsTheLoad()
        {
            var e = Crm.Inner(Record.Exception(() => Addin("suitecrm5", "wrong")));

            Assert.Contains("Client authentication failed", e.Message);
        }

        // The stand-in's own record, read with a token of the test's own.
        private static JObject Get(string path)
        {
            using (var http = new HttpClient())
            {
                var form = new FormUrlEncodedContent(new[] { new System.Collections.Generic.KeyValuePair<string, string>("grant_type", "client_credentials") });
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("suite-client:suite-secret")));
                var token = (string)JObject.Parse(http.PostAsync(Url + "/Api/access_token", form).Result.Content.ReadAsStringAsync().Result)["access_token"];
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                return JObject.Parse(http.GetStringAsync(Url + "/Api/V8/" + path).Result);
            }
        }
    }
}
