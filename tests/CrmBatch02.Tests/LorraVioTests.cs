using System;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.LorraVio;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch02.Tests
{
    // LorraVio (CrmAddin.LorraVio) against its stand-in (stubs/StubServers/Crm/LorraVio.cs): password sign-in and lookups on the settings
    // page, caller lookup, name search over contacts and accounts, cached sync, adding a contact.
    [Collection("App")]
    public class LorraVioTests
    {
        private readonly App _app;

        public LorraVioTests(App app)
        {
            _app = app;
        }

        private static void SignIn(BaseControl[] c, string password)
        {
            c.Set("Username", "agent@acme.example");
            c.Set("Password", password);
            c.Set("Company Name (Tenant)", "acme");
        }

        private Task<LorraVioAddin> Load() => Addins.Create<LorraVioAddin>(_app, c => SignIn(c, "lv-pass-1"));

        [Fact]
        public async Task FindsTheCallerAndNames()
        {
            Assert.Contains(TypeEnumerator2.CrmAddins, e => e.Type == typeof(LorraVioAddin));
            var addin = await Load();

            var omar = (await addin.Search(Addins.Number("020 7946 0202"))).Single();
            var harbour = await addin.Search(Addins.Query("Harbour"));

            Assert.Equal("Omar", omar.Field(FieldWellKnownName.FirstName));
            Assert.Equal("Quayside Foods", omar.Field(FieldWellKnownName.CompanyName));
            Assert.Equal(new[] { "Account/A1/L1/", "Contact/C1/L1/A1", "Contact/C3/L1/A1" }, harbour.Select(r => r.Id).OrderBy(id => id));
            Assert.Empty(await addin.Search(Addins.Number("020 7946 9999")));
        }

        // An e-mail address with a plus is sent encoded, so the lookup finds its contact.
        [Fact]
        public async Task FindsAContactByAnEmailWithAPlus()
        {
            var addin = await Load();

            var petra = (await addin.Search(Addins.Query("petra+ops@harbour.example"))).Single();

            Assert.Equal("Contact/C3/L1/A1", petra.Id);
        }

        [Fact]
        public async Task SyncsContactsAndAccountsAndAddsAContact()
        {
            var addin = await Load();

            var ids = Addins.Sync(addin).Select(o => o.AddressBookRecord.Id).ToList();
            var record = addin.CreateEmptyRecord("Contact");
            var last = "Lund" + Guid.NewGuid().ToString("N").Substring(0, 6);
            record.SetValue(FieldWellKnownName.FirstName, "Ida");
            record.SetValue(FieldWellKnownName.LastName, last);
            record.SetValue(FieldWellKnownName.CompanyName, "Quayside Foods");
            var saved = await addin.Save(record);
            var found = (await addin.Search(Addins.Query(last))).Single();

            Assert.Subset(ids.ToHashSet(), new[] { "Contact/C1/L1/A1", "Contact/C2/L2/A2", "Contact/C3/L1/A1", "Account/A1/L1/", "Account/A2/L2/" }.ToHashSet());
            Assert.StartsWith("Contact/C", saved.Id);
            Assert.Equal(saved.Id, found.Id);
            Assert.Equal("Ida", found.Field(FieldWellKnownName.FirstName));
        }

        [Fact]
        public void TheSettingsPageListsOwnersAndShowsARefusedSignIn()
        {
            var addin = (LorraVioAddin)Created(_app);
            var config = addin.CreateConfiguration();
            config.LoadConfig(null).Wait();
            var owners = config.Controls.OfType<OptionList>().Single(o => o.Label == "Owner for created items");
            var error = config.Controls.OfType<Tip>().Single();
            var populate = config.Controls.OfType<Button>().Single(b => b.Label == "Populate options");

            SignIn(config.Controls, "lv-pass-1");
            populate.OnClick();
            App.Until(() => owners.Items.Count == 2);
            SignIn(config.Controls, "wrong");
            populate.OnClick();
            App.Until(() => !string.IsNullOrEmpty(error.Value));

            Assert.Equal(new[] { "Alex Agent", "Sam Supervisor" }, owners.Items.Select(i => i.Label));
            Assert.Equal("Invalid username, password or company name.", error.Value);
        }

        private static ICrmAddin Created(App app) => Autofac.ResolutionExtensions.Resolve<ICrmAddinFactory>(app.Scope).CreateCrmAddin(typeof(LorraVioAddin), "lorravio-settings");
    }
}
