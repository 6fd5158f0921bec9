using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using CrmAddin.Sage50Accounts;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Localization;
using SDOAPPLib;
using Xunit;

namespace CrmDesktop.Tests
{
    // Sage 50 Accounts (CrmAddin.Sage50Accounts) reads the sales and purchase ledgers through its ODBC data source "Addins.Sage50" (here a
    // user DSN on MariaDB, see stubs/databases.sh, with ledger tables the test makes) and opens a record window through
    // the Sage 50 application objects (stand-in stubs/SDOAPPLib).
    [Collection("App")]
    public class Sage50AccountsTests
    {
        private readonly Sage50AccountsAddin _addin;

        public Sage50AccountsTests(App app)
        {
            var ini = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".odbc.ini");
            if (!File.Exists(ini) || !File.ReadAllText(ini).Contains("[Addins.Sage50]"))
                File.AppendAllText(ini, "\n[Addins.Sage50]\nDriver=MariaDB Unicode\nServer=127.0.0.1\nDatabase=talradex\n");
            using (var cn = new OdbcConnection("DSN=Addins.Sage50;Uid=talradex;Pwd=talradex-pw"))
            {
                cn.Open();
                foreach (var table in new[] { "SALES_LEDGER", "PURCHASE_LEDGER" })
                {
                    foreach (var sql in new[] { $"DROP TABLE IF EXISTS {table}", $"CREATE TABLE {table} (ACCOUNT_REF VARCHAR(8) PRIMARY KEY, NAME VARCHAR(60), CONTACT_NAME VARCHAR(60), TELEPHONE VARCHAR(30), E_MAIL VARCHAR(60), ADDRESS_3 VARCHAR(40))" })
                        new OdbcCommand(sql, cn).ExecuteNonQuery();
                }
                new OdbcCommand("INSERT INTO SALES_LEDGER VALUES ('A001', 'Abbey Bakery', 'Sue Bell', '01632 960101', 'sue@abbey.example', 'York'), ('B002', 'Brook Farm', 'Tim Holt', '01632 960202', 'tim@brook.example', 'Leeds')", cn).ExecuteNonQuery();
                new OdbcCommand("INSERT INTO PURCHASE_LEDGER VALUES ('S100', 'Brook Mills', 'Ann Marsh', '01632 960303', 'ann@mills.example', 'Hull')", cn).ExecuteNonQuery();
            }
            _addin = Crm.Create<Sage50AccountsAddin>(app, "sage1");
            Crm.Configure(app, _addin, new Dictionary<string, string> { ["Username"] = "talradex", ["Password"] = "talradex-pw" });
            _addin.Load(Crm.Storage(app, "sage1")).Wait();
        }

        private AddressBookRecord[] Search(SearchParameters p)
        {
            p.Count = 10;
            return _addin.Search(p).Result;
        }

        [Fact]
        public void FindsTheCallerAndSearchesBothLedgers()
        {
            var london = AreaProvider.Default.FindAreaById(4420);
            var caller = Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("01632 960202", london) });
            var brook = Search(new SearchParameters { Names = new[] { "brook" } });

            Assert.Equal("SalesLedger/B002", Assert.Single(caller).Id);
            Assert.Equal("Tim Holt", caller[0].ContactName);
            Assert.Equal("Leeds", caller[0].City);
            Assert.Equal(new[] { "PurchaseLedger/S100", "SalesLedger/B002" }, brook.Select(r => r.Id).OrderBy(i => i));
        }

        [Fact]
        public void ShowsTheAccountInSage50()
        {
            var supplier = Search(new SearchParameters { Names = new[] { "mills" } }).Single();

            _addin.DoAction(_addin.GetActions(supplier).First(a => a.Action == "ShowRecord")).Wait();

            var window = Dialog.Shown.Last();
            Assert.Equal("PURCHASE_LEDGER", window.Ledger);
            Assert.Equal("S100", window.Controls.Item(window.Controls.AccountNo).Text);
        }

        [Fact]
        public void RunsEveryActionItOffersForAnAccount()
        {
            var customer = Search(new SearchParameters { Names = new[] { "abbey" } }).Single();

            foreach (var action in _addin.GetActions(customer))
                _addin.DoAction(action).Wait();

            Assert.Equal("A001", Dialog.Shown.Last().Controls.Item(Dialog.Shown.Last().Controls.AccountNo).Text);
        }

        [Fact]
        public void ShowsNothingQuietlyWhenSage50IsNotRunning()
        {
            var customer = Search(new SearchParameters { Names = new[] { "abbey" } }).Single();
            var shown = Dialog.Shown.Count;
            Dialog.Running = false;
            try
            {
                _addin.DoAction(_addin.GetActions(customer).First(a => a.Action == "ShowRecord")).Wait();
            }
            finally
            {
                Dialog.Running = true;
            }

            Assert.Equal(shown, Dialog.Shown.Count);
        }
    }
}
