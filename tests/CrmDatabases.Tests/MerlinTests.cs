using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Merlin;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Domain.Models;
using Microsoft.Win32;
using Npgsql;
using Xunit;

namespace CrmDatabases.Tests
{
    // Merlin (CrmAddin.Merlin) on the real PostgreSQL server (stubs/databases.sh), table phone.contacts as Merlin keeps it; the test adds
    // its own contacts under keys of its own. Caller lookup, name search, cached sync, the record's action (the record id
    // handed to Merlin in the registry) and dialling from Merlin (a number Merlin writes to the registry is called).
    [Collection("App")]
    public class MerlinTests
    {
        private const string Registry = @"HKEY_CURRENT_USER\SOFTWARE\Kes\TAPI";
        private readonly App _app;

        public MerlinTests(App app)
        {
            _app = app;
        }

        private static string AddContacts(string tel)
        {
            var run = Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var conn = new NpgsqlConnection("Host=127.0.0.1;Database=phone;Username=talradex;Password=" + GenericDBTests.Password))
            {
                conn.Open();
                foreach (var sql in new[]
                {
                    "CREATE SCHEMA IF NOT EXISTS phone",
                    "CREATE TABLE IF NOT EXISTS phone.contacts (key TEXT, name TEXT, telephone TEXT, contact TEXT, personal TEXT, mobile TEXT, fax TEXT, email TEXT)",
                    $"INSERT INTO phone.contacts VALUES ('{run}-1', 'QUILLBY LTD', '{tel}', 'MARY QUILL', 'Account {run}', '07700 900111', NULL, 'mary@quillby.example')",
                    $"INSERT INTO phone.contacts VALUES ('{run}-2', 'Quillmore', '0161 496 0222', 'Ben Quillmore', NULL, NULL, NULL, NULL)",
                })
                {
                    using (var cmd = new NpgsqlCommand(sql, conn))
                        cmd.ExecuteNonQuery();
                }
            }
            return run;
        }

        private SearchParameters Query(string q) => new SearchParametersModel(q).ToSearchParameters(_app.Session.DeviceHub.Area);

        private MerlinAddin Configured(string id, string password)
        {
            var addin = Crm.Create<MerlinAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Host"] = "127.0.0.1", ["Database"] = "phone", ["Username"] = "talradex", ["Password"] = password });
            return addin;
        }

        [Fact]
        public void FindsTheCallerAndNamesShowsTheRecordAndSyncs()
        {
            var tel = "020 7946 0" + new Random().Next(100, 999);
            var run = AddContacts(tel);
            var addin = Configured("merlin1", GenericDBTests.Password);
            addin.Load(Crm.Storage(_app, "merlin1")).Wait();
            try
            {
                var caller = addin.Search(Query(tel)).Result.Single(r => r.Id.StartsWith(run));
                var names = addin.Search(Query("Quillb")).Result.Where(r => r.Id.StartsWith(run)).Select(r => r.CompanyName).ToArray();
                var synced = Crm.Sync(addin).Select(o => o.AddressBookRecord).Where(r => r.Id.StartsWith(run)).Select(r => r.ContactName).ToArray();
                addin.DoAction(addin.GetActions(caller).Single()).Wait();

                Assert.Equal(run + "-1", caller.Id);
                Assert.Equal("Quillby Ltd", caller.CompanyName);
                Assert.Equal("Mary Quill", caller.ContactName);
                Assert.Equal(new[] { "Quillby Ltd" }, names);
                Assert.Equal(new[] { "Mary Quill", "Ben Quillmore" }, synced);
                Assert.Equal(run + "-1", Microsoft.Win32.Registry.GetValue(Registry, "Incoming", null));
            }
            finally
            {
                addin.Unload().Wait();
            }
        }

        [Fact]
        public void ANumberMerlinWritesToTheRegistryIsCalled()
        {
            var addin = Configured("merlin2", GenericDBTests.Password);
            addin.Load(Crm.Storage(_app, "merlin2")).Wait();
            var tel = "01632960" + new Random().Next(100, 999);
            try
            {
                Microsoft.Win32.Registry.SetValue(Registry, "Outgoing", tel);
                App.Until(() => _app.Call(tel) != null);
            }
            finally
            {
                addin.Unload().Wait();
                if (_app.Call(tel) is MergedCallModel call)
                    _app.Session.MergedCallHub.Hangup(call).Wait();
            }
        }

        [Fact]
        public void AWrongPasswordIsRefusedWithTheServersMessage()
        {
            var addin = Configured("merlin3", "wrong");
            Assert.Contains("password authentication failed for user \"talradex\"", Crm.Error(() => addin.Load(Crm.Storage(_app, "merlin3")).Wait()).Message);
        }
    }
}
