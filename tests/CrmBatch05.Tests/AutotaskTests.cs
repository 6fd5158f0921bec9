using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Autotask;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch05.Tests
{
    // Autotask (CrmAddin.Autotask) against its stand-in (stubs/StubServers/Crm/Autotask.cs, data stubs/data/autotask.json): zone lookup,
    // search of companies/contacts/resources, screen pop, call logged as a company note (impersonating), new contact, sync.
    [Collection("App")]
    public class AutotaskTests
    {
        private readonly App _app;

        public AutotaskTests(App app)
        {
            _app = app;
        }

        private AutotaskAddin Loaded(string id, string secret = "at-secret-1")
        {
            var addin = Crm.Create<AutotaskAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string>
            {
                ["API user"] = "api7@acme.example", ["API user secret"] = secret, ["Impersonate user"] = "tom@acme.example"
            });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsCallerByNumberAndSearchesByName()
        {
            var addin = Loaded("autotask1");

            var caller = addin.Search(Crm.ByNumber("+1 212 555 0101", 1212)).Result;
            var holm = addin.Search(Crm.ByName("holm")).Result;
            var staff = addin.Search(Crm.ByNumber("+1 212 555 0399", 1212)).Result;

            Assert.Equal("Contacts:601:501", Assert.Single(caller).Id);
            Assert.Equal("Anna Berg", caller[0].ContactName);
            Assert.Equal(new[] { "Companies:502", "Contacts:602:502" }, holm.Select(r => r.Id));
            Assert.Equal("Tom Reed", Assert.Single(staff).ContactName);
        }

        [Fact]
        public void ShowsContactAndLogsACallAsCompanyNote()
        {
            var addin = Loaded("autotask2");
            var anna = addin.Search(Crm.ByName("anna")).Result.Single();

            addin.DoAction(addin.GetActions(anna).Single(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { Start = DateTime.UtcNow.AddMinutes(-2), Duration = TimeSpan.FromMinutes(2), Direction = IXRIRIX.Common.CallDirection.Incoming };
            var note = addin.DoActivityAction(addin.GetActions(anna).Single(a => a.Action == "CreatePhoneActivityAndShow"), call).Result;

            Assert.Contains("https://ww16.autotask.net/Autotask/AutotaskExtend/AutotaskCommand.aspx?Code=OpenContact&ContactID=601", _app.Desktop.Opened);
            Assert.Matches(@"^ToDo:\d+$", note.Id);
            Assert.Contains("https://ww16.autotask.net/Autotask/AutotaskExtend/AutotaskCommand.aspx?Code=OpenToDo&ToDoID=" + note.Id.Substring(5), _app.Desktop.Opened);
        }

        [Fact]
        public void AnAddinIsTakenOutOfCachingAfterASync()
        {
            var addin = Loaded("autotask6");
            using var keeper = new CursorKeeper();
            var done = new System.Threading.Tasks.TaskCompletionSource<Exception>();
            keeper.Completed += (s, e) => done.TrySetResult(e.Error);

            keeper.TryRegister(addin, new CursorParameters { StartFromTheBeginning = true }, TimeSpan.FromHours(1));
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(60)), "sync still running");

            Assert.Null(done.Task.Result);
            keeper.Remove(addin);
        }

        [Fact]
        public void AddsContactUnderANewCompanyAndSyncs()
        {
            var addin = Loaded("autotask3");
            var last = "Grant" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("Contacts");
            record.ContactName = "Paula " + last;
            record.CompanyName = last + " Ltd";
            record.SetValue(FieldWellKnownName.Email, "paula@grant.example");

            var saved = addin.Save(record).Result;
            var ids = Crm.Sync(addin).Select(o => o.AddressBookRecord?.Id).ToList();

            Assert.Equal("Paula " + last, saved.ContactName);
            Assert.Equal(2, addin.Search(Crm.ByName(last)).Result.Length);
            Assert.Contains(saved.Id, ids);
            Assert.Subset(ids.ToHashSet(), new[] { "Companies:501", "Companies:502", "Contacts:601:501", "Resources:29682886" }.ToHashSet());
        }

        // The settings page saved again after a sync keeps the entities' cache dates, so the next sync goes on from them
        // instead of starting over.
        [Fact]
        public void SavingTheSettingsPageAfterASyncKeepsItsCacheDates()
        {
            var addin = Loaded("autotask5");
            Crm.Sync(addin);

            Crm.Configure(_app, addin, new Dictionary<string, string>());
            addin.Load(Crm.Storage(_app, "autotask5")).Wait();
            var next = Crm.Sync(addin, false);

            Assert.DoesNotContain(next, o => o.OperationType == IXRIRIX.Common.CursorOperationType.Reset);
            Assert.DoesNotContain(next, o => o.AddressBookRecord?.Id == "Companies:501");
        }

        // Two integrations whose stored settings name no entities (so both sync every one) keep cache dates of their own:
        // the one never synced still starts from the beginning after the other's sync.
        [Fact]
        public void IntegrationsWithoutStoredEntitiesKeepTheirOwnCacheDates()
        {
            AutotaskAddin Stored(string id)
            {
                var addin = Crm.Create<AutotaskAddin>(_app, id);
                Crm.Storage(_app, id).SetString("config.json", "{\"Username\":\"api7@acme.example\",\"Secret\":\"at-secret-1\",\"ImpersonateAs\":\"tom@acme.example\"}").Wait();
                addin.Load(Crm.Storage(_app, id)).Wait();
                return addin;
            }
            var synced = Stored("autotask7");
            var never = Stored("autotask8");

            Crm.Sync(synced);

            Assert.Equal(IXRIRIX.Common.CursorOperationType.Reset, Crm.Sync(never, false).First().OperationType);
        }

        [Fact]
        public void AWrongSecretIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Loaded("autotask4", "wrong"));

            Assert.StartsWith("Either the user, secret, or integration code is incorrect", Assert.IsType<UserFriendlyException>(error).Message);
        }
    }
}
