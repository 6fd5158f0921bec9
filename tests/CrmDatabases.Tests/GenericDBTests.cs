using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using CrmAddin.Generic.GenericDB;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Domain.Models;
using Xunit;

namespace CrmDatabases.Tests
{
    // Generic database (CrmAddin.Generic.GenericDB) on the real MariaDB and PostgreSQL servers (stubs/databases.sh) through the ODBC provider, the
    // one of its providers that works under Mono (unixODBC with Debian's MariaDB and PostgreSQL drivers). The settings page
    // lists the query's fields and guesses the field mapping, then caller lookup, name and e-mail search, the record's
    // action and cached sync.
    [Collection("App")]
    public class GenericDBTests
    {
        public const string Password = "talradex-pw";
        public const string MariaDb = "Driver={MariaDB Unicode};Server=127.0.0.1;Database=talradex;Uid=##USERNAME##;Pwd=##PASSWORD##";
        public const string Postgres = "Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=5432;Database=phone;Uid=##USERNAME##;Pwd=##PASSWORD##";

        private readonly App _app;

        public GenericDBTests(App app)
        {
            _app = app;
        }

        // A table of its own per run, with three contacts.
        private static string MakeTable(string connectionString)
        {
            var table = "contacts_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var conn = new OdbcConnection(connectionString.Replace("##USERNAME##", "talradex").Replace("##PASSWORD##", Password)))
            {
                conn.Open();
                foreach (var sql in new[]
                {
                    $"CREATE TABLE {table} (id INT PRIMARY KEY, company VARCHAR(80), contact VARCHAR(80), phone VARCHAR(40), email VARCHAR(80), city VARCHAR(40))",
                    $"INSERT INTO {table} VALUES (1, 'Whitby Bakery', 'Hannah Whitlock', '+44 20 7946 0101', 'hannah@whitby.example', 'London')",
                    $"INSERT INTO {table} VALUES (2, 'Whitmore Tools', 'Ian Whitmore', '+44 161 496 0202', 'ian@whitmore.example', 'Manchester')",
                    $"INSERT INTO {table} VALUES (3, 'Ashdown Farm', 'Olga Ash', '+44 113 496 0303', 'olga@ashdown.example', 'Leeds')",
                })
                {
                    using (var cmd = new OdbcCommand(sql, conn))
                        cmd.ExecuteNonQuery();
                }
            }
            return table;
        }

        private SearchParameters Query(string q) => new SearchParametersModel(q).ToSearchParameters(_app.Session.DeviceHub.Area);

        private GenericDBAddin Configured(string id, string connectionString, string table, string like, out string fieldsTip)
        {
            var addin = Crm.Create<GenericDBAddin>(_app, id);
            string tip = null;
            Crm.Configure(_app, addin, new Dictionary<string, string>
            {
                ["Connection string"] = connectionString,
                ["Username"] = "talradex",
                ["Password"] = Password,
                ["Query"] = "SELECT * FROM " + table,
                ["File or URL to open"] = "https://crm.example/contacts/##ID##",
                ["Case-insensitive compare"] = like,
            }, c =>
            {
                Crm.Control<OptionList>(c, "Provider").Text = "ODBC";
                Crm.Control<OptionButton>(c, "Use quoted identifiers").Selected = false;
                var error = c.OfType<Tip>().Single(t => t.Label == null && !t.IsSubHeading && t.Value != null && !t.Value.Contains("#"));
                Crm.Control<Button>(c, "List fields").OnClick();
                App.Until(() => error.Value.EndsWith("fields found.") || error.Value.StartsWith("Unable"));
                tip = error.Value;
                var map = c.OfType<FieldMap>().Single();
                map.OnGuess(map, EventArgs.Empty);
            });
            fieldsTip = tip;
            return addin;
        }

        [Theory]
        [InlineData(MariaDb, "{0} LIKE {1}")]
        [InlineData(Postgres, "UPPER({0}) LIKE {1}")]
        public void FindsTheCallerAndNamesShowsTheRecordAndSyncs(string connectionString, string like)
        {
            var table = MakeTable(connectionString);
            var addin = Configured("gdb-" + table, connectionString, table, like, out var tip);
            Assert.Equal("6 fields found.", tip);
            addin.Load(Crm.Storage(_app, addin.Id)).Wait();
            try
            {
                var caller = addin.Search(Query("020 7946 0101")).Result.Single();
                var whit = addin.Search(Query("Whit")).Result.Select(r => r.CompanyName).OrderBy(n => n).ToArray();
                var byMail = addin.Search(Query("olga@ashdown.example")).Result.Single();
                var synced = Crm.Sync(addin).Select(o => o.AddressBookRecord.ContactName).OrderBy(n => n).ToArray();
                var show = addin.GetActions(caller).Single();

                Assert.Equal("1", caller.Id);
                Assert.Equal("Whitby Bakery", caller.CompanyName);
                Assert.Equal("Hannah Whitlock", caller.ContactName);
                Assert.Equal(new[] { "Whitby Bakery", "Whitmore Tools" }, whit);
                Assert.Equal("Olga Ash", byMail.ContactName);
                Assert.Equal(new[] { "Hannah Whitlock", "Ian Whitmore", "Olga Ash" }, synced);
                Assert.Equal("https://crm.example/contacts/1", show.Url);
            }
            finally
            {
                addin.Unload().Wait();
            }
        }

        [Fact]
        public void AWrongPasswordOrAnUnknownTableIsRefusedWithTheServersMessage()
        {
            var addin = Configured("gdb-bad", MariaDb, "no_such_table", "{0} LIKE {1}", out var tip);
            Assert.StartsWith("Unable to list fields: ", tip);
            Assert.Contains("no_such_table' doesn't exist", tip);
            Assert.Contains("doesn't exist", Crm.Error(() => addin.Load(Crm.Storage(_app, addin.Id)).Wait()).Message);

            var storage = Crm.Storage(_app, addin.Id);
            storage.SetString("config.json", storage.GetString("config.json").Result.Replace(Password, "wrong")).Wait();
            Assert.Contains("Access denied for user 'talradex'", Crm.Error(() => addin.Load(storage).Wait()).Message);
        }
    }
}
