using System;
using System.Linq;
using CrmAddin.HousecallPro;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch04.Tests
{
    // Housecall Pro (CrmAddin.HousecallPro) against its stand-in (stubs/StubServers/Crm/HousecallPro.cs, data stubs/data/housecallpro.json).
    [Collection("App")]
    public class HousecallProTests
    {
        private readonly App _app;

        public HousecallProTests(App app)
        {
            _app = app;
        }

        private HousecallProAddin Addin(string id, string key = "hcp-test-key") => Crm.Loaded<HousecallProAddin>(_app, id, ("API key", key));

        [Fact]
        public void FindsCallerByNumberAndSearchesByName()
        {
            var addin = Addin("hcp1");

            var caller = addin.Search(Crm.ByNumber("512 555 0122", 1512)).Result;
            var marias = addin.Search(Crm.ByName("maria")).Result;

            Assert.Equal("customers/cus_2&adr_3", Assert.Single(caller).Id);
            Assert.Equal("John", Assert.Single(caller).FirstName);
            Assert.Equal(new[] { "Chen", "Lopez" }, marias.Select(r => r.LastName).OrderBy(n => n));
        }

        [Fact]
        public void ShowsRelatedDataAndCreatesJobFromCall()
        {
            var addin = Addin("hcp2");
            var maria = addin.Search(Crm.ByName("lopez")).Result.Single();

            var related = addin.GetRelatedData(maria, maria.Type.RelatedDataRecordTypes.ToArray(), 0, 20).Result.Cast<RelatedDataRecord>().ToArray();
            var action = addin.GetActions(maria).First(a => a.Action == AddinAction.CommonActions.CreatePhoneActivityAndShow + "#adr_2");
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-3), Duration = TimeSpan.FromMinutes(3), Direction = IXRIRIX.Common.CallDirection.Incoming };
            var job = (RelatedDataRecord)addin.DoActivityAction(action, call).Result;
            addin.DoAction(addin.GetActions(maria).First(a => a.Action == "ShowRecord")).Wait();

            Assert.Subset(related.Select(r => r.Id.Split('/').Last()).ToHashSet(), new[] { "adr_1", "adr_2", "job_1", "lead_1", "opt_1" }.ToHashSet());
            Assert.DoesNotContain(related, r => r.Id.EndsWith("job_2"));
            Assert.StartsWith("job_", job.Id);
            var jobs = addin.GetRelatedData(maria, maria.Type.RelatedDataRecordTypes.Where(t => t.Id == "jobs").ToArray(), 0, 20).Result;
            Assert.Contains(jobs, j => j.Id == job.Id);
            Assert.Contains("https://pro.housecallpro.com/pro/jobs/" + job.Id, _app.Desktop.Opened);
            Assert.Contains("https://pro.housecallpro.com/pro/customers/cus_1", _app.Desktop.Opened);
        }

        [Fact]
        public void AddsCustomer()
        {
            var addin = Addin("hcp3");
            var record = addin.CreateEmptyRecord("customers");
            record.SetValue(FieldWellKnownName.FirstName, "Paula");
            var name = "Grant" + Guid.NewGuid().ToString("N").Substring(0, 6);
            record.SetValue(FieldWellKnownName.LastName, name);
            record.SetValue(FieldWellKnownName.Email, "paula@grant.example");

            var saved = addin.Save(record).Result;

            Assert.StartsWith("customers/cus_", saved.Id);
            Assert.Equal(saved.Id, Assert.Single(addin.Search(Crm.ByName(name)).Result).Id);
        }

        [Fact]
        public void CachedSyncListsEveryCustomerAndEmployee()
        {
            var addin = Addin("hcp6");
            var cursor = addin.GetCursor(new CursorParameters { StartFromTheBeginning = true });
            var ids = new System.Collections.Generic.List<string>();
            CursorOperation[] batch;
            while ((batch = cursor.MoveNext(System.Threading.CancellationToken.None).Result).Length > 0)
                ids.AddRange(batch.Select(o => o.AddressBookRecord.Id));

            Assert.Contains("customers/cus_1&adr_1,adr_2", ids);
            Assert.Contains("customers/cus_3&", ids);
            Assert.Contains("employees/emp_2", ids);
        }

        [Fact]
        public void RefusedKeyAndEmptyCustomerGiveTheirMessages()
        {
            var refused = Crm.Failure(() => Addin("hcp4", "wrong-key"));
            var addin = Addin("hcp5");
            var empty = Crm.Failure(() => addin.Save(addin.CreateEmptyRecord("customers")).Wait());

            Assert.Equal("Invalid API key.", Assert.IsType<UserFriendlyException>(refused).Message);
            Assert.StartsWith("At least one of the following is required", Assert.IsType<UserFriendlyException>(empty).Message);
        }
    }
}
