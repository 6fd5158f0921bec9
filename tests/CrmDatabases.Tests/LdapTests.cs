using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CrmAddin.Ldap;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Domain.Models;
using Xunit;

namespace CrmDatabases.Tests
{
    // LDAP (CrmAddin.Ldap) on the real slapd (stubs/databases.sh), through the stand-in of Novell.Directory.Ldap (stubs/NovellLdap).
    // The test adds its own branch of people; the settings page's test lists their attributes and guesses the mapping (the
    // user maps "mail" to Email), then caller lookup, name and e-mail search with paged results, and cached sync.
    [Collection("App")]
    public class LdapTests
    {
        private const string Admin = "cn=admin,dc=talradex,dc=test";
        private readonly App _app;

        public LdapTests(App app)
        {
            _app = app;
        }

        private static string AddPeople()
        {
            var ou = "ou=people-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ",dc=talradex,dc=test";
            var ldif = $"dn: {ou}\nobjectClass: organizationalUnit\nou: {ou.Split(',')[0].Substring(3)}\n\n";
            foreach (var (cn, given, sn, tel, mail, org) in new[]
            {
                ("Hannah Whitlock", "Hannah", "Whitlock", "+44 20 7946 0101", "hannah@whitby.example", "Whitby Bakery"),
                ("Ian Whitmore", "Ian", "Whitmore", "+44 161 496 0202", "ian@whitmore.example", "Whitmore Tools"),
                ("Olga Ash", "Olga", "Ash", "+44 113 496 0303", "olga@ashdown.example", "Ashdown Farm"),
            })
            {
                ldif += $"dn: cn={cn},{ou}\nobjectClass: inetOrgPerson\ncn: {cn}\ngivenName: {given}\nsn: {sn}\ntelephoneNumber: {tel}\nmail: {mail}\no: {org}\n\n";
            }
            var add = Process.Start(new ProcessStartInfo("ldapadd", $"-x -H ldap://127.0.0.1 -D {Admin} -w {GenericDBTests.Password}")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            add.StandardInput.Write(ldif);
            add.StandardInput.Close();
            add.StandardOutput.ReadToEnd();
            add.WaitForExit();
            Assert.Equal(0, add.ExitCode);
            return ou;
        }

        private SearchParameters Query(string q) => new SearchParametersModel(q).ToSearchParameters(_app.Session.DeviceHub.Area);

        private LdapAddin Configured(string id, string searchBase, string password, out string testResult)
        {
            var addin = Crm.Create<LdapAddin>(_app, id);
            string shown = null;
            Crm.Configure(_app, addin, new Dictionary<string, string>
            {
                ["URL"] = "ldap://127.0.0.1",
                ["Username / Bind DN"] = Admin,
                ["Password"] = password,
                ["Search base"] = searchBase,
            }, c =>
            {
                // The page tests its settings as it opens; the user then presses Test.
                var result = c.OfType<Tip>().Single();
                App.Until(() => result.Value != "");
                result.Value = "";
                Crm.Control<Button>(c, "Test").OnClick();
                App.Until(() => result.Value != "");
                shown = result.Value;
                var map = c.OfType<FieldMap>().Single();
                map.OnGuess(map, EventArgs.Empty);
                foreach (var m in map.Mappings.Where(m => m.ColumnName == "mail"))
                    m.DescriptorTypeName = "Email";
            });
            testResult = shown;
            return addin;
        }

        [Fact]
        public void FindsTheCallerAndNamesAndSyncs()
        {
            var ou = AddPeople();
            var addin = Configured("ldap1", ou, GenericDBTests.Password, out var result);
            Assert.Equal("Found 8 attributes.", result);
            addin.Load(Crm.Storage(_app, "ldap1")).Wait();
            try
            {
                var caller = addin.Search(Query("020 7946 0101")).Result.Single();
                var whit = addin.Search(Query("Whit")).Result.Select(r => r.CompanyName).OrderBy(n => n).ToArray();
                var fullName = addin.Search(Query("Ian Whitmore")).Result.Single();
                var byMail = addin.Search(Query("olga@ashdown.example")).Result.Single();
                var byDn = addin.Search(new SearchParameters { Id = caller.Id, Count = 1 }).Result.Single();
                var synced = Crm.Sync(addin).Select(o => o.AddressBookRecord.ContactName).Where(n => n != null).OrderBy(n => n).ToArray();

                Assert.Equal("cn=Hannah Whitlock," + ou, caller.Id);
                Assert.Equal("Whitby Bakery", caller.CompanyName);
                Assert.Equal("Hannah", caller.FirstName);
                Assert.Equal(new[] { "Whitby Bakery", "Whitmore Tools" }, whit);
                Assert.Equal("Ian Whitmore", fullName.ContactName);
                Assert.Equal("Olga Ash", byMail.ContactName);
                Assert.Equal("Hannah Whitlock", byDn.ContactName);
                Assert.Equal(new[] { "Hannah Whitlock", "Ian Whitmore", "Olga Ash" }, synced);
            }
            finally
            {
                addin.Unload().Wait();
            }
        }

        // A sync of a search base the server doesn't have ends with its error, not as an empty success.
        [Fact]
        public void ASyncOfAMissingSearchBaseEndsWithTheError()
        {
            var addin = Configured("ldap3", "ou=gone,dc=talradex,dc=test", GenericDBTests.Password, out _);
            addin.Load(Crm.Storage(_app, "ldap3")).Wait();
            try
            {
                Assert.Contains("No Such Object", Crm.Error(() => Crm.Sync(addin)).Message);
            }
            finally
            {
                addin.Unload().Wait();
            }
        }

        // Each add-in's page has its own mappings: a column mapped and saved on one LDAP add-in's page is not shown on a
        // second LDAP add-in's page that has none stored.
        [Fact]
        public void ASecondAddinsPageDoesNotShowTheFirstOnesMapping()
        {
            var first = Crm.Create<LdapAddin>(_app, "ldap4");
            Crm.Configure(_app, first, new Dictionary<string, string>(), c =>
                c.OfType<FieldMap>().Single().Mappings.Single(m => m.DescriptorName == "Company Name").ColumnName = "o");
            var second = Crm.Create<LdapAddin>(_app, "ldap5");
            var page = second.CreateConfiguration();
            page.LoadConfig(Crm.Storage(_app, second.Id)).Wait();

            Assert.Null(page.Controls.OfType<FieldMap>().Single().Mappings.Single(m => m.DescriptorName == "Company Name").ColumnName);
        }

        [Fact]
        public void AWrongPasswordIsRefusedWithTheServersMessage()
        {
            var addin = Configured("ldap2", "dc=talradex,dc=test", "wrong", out var result);
            Assert.Equal("Error: Invalid Credentials. (49)", result);
            Assert.Contains("Invalid Credentials", Crm.Error(() => addin.Load(Crm.Storage(_app, "ldap2")).Wait()).Message);
        }
    }
}
