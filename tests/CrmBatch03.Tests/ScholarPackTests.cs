using System;
using System.Linq;
using Autofac;
using CrmAddin.ScholarPack;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using Xunit;

namespace CrmBatch03.Tests
{
    // ScholarPack (CrmAddin.ScholarPack) against its stand-in (stubs/StubServers/Crm/ScholarPack.cs, data stubs/data/scholarpack.json): an
    // install signed in before (its tokens in the add-in's storage, the access token expired) is checked on the settings
    // page, saved and loaded; then the cached sync of staff and student contacts and showing a record.
    [Collection("App")]
    public class ScholarPackTests
    {
        private readonly App _app;

        public ScholarPackTests(App app)
        {
            _app = app;
        }

        // The settings page of an add-in whose stored sign-in holds this refresh token, once it has shown its state.
        private (ScholarPackAddin, string) SignedIn(string id, string refreshToken)
        {
            var storage = Crm.Storage(_app, id);
            var tokens = "{\"access_token\":\"sp-at-old\",\"refresh_token\":\"" + refreshToken + "\",\"expires_at\":1}";
            storage.SetString("config.json", new Newtonsoft.Json.Linq.JObject { ["OAuthTokens"] = tokens }.ToString()).Wait();
            var addin = (ScholarPackAddin)_app.Scope.Resolve<ICrmAddinFactory>().CreateCrmAddin(typeof(ScholarPackAddin), id);
            var config = addin.CreateConfiguration();
            config.LoadConfig(storage).Wait();
            var state = config.Controls.OfType<Tip>().Single();
            App.Until(() => state.Value == "Authorized" || state.Value.StartsWith("Not authorized."));
            config.SaveConfig(storage).Wait();
            return (addin, state.Value);
        }

        [Fact]
        public void SyncsStaffAndStudentContactsAndShowsOne()
        {
            var (addin, state) = SignedIn("scholarpack1", "sp-refresh-1");
            addin.Load(Crm.Storage(_app, "scholarpack1")).Wait();

            var records = Crm.Sync(addin);
            var ian = records.Single(r => r.LastName == "Woods");
            addin.DoAction(addin.GetActions(ian).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal("Authorized", state);
            Assert.Equal(new[] { "Grace Stone", "Grace Stone", "Helen Marsh", "Ian Woods", "Omar Reid" }, records.Select(r => r.FirstName + " " + r.LastName).OrderBy(n => n));
            Assert.Equal(new[] { "Student: Amelia Stone", "Student: Ben Lee Stone" }, records.Where(r => r.LastName == "Stone").Select(r => r.Notes.Trim()).OrderBy(n => n));
            Assert.Contains("https://scholarpack1.co.uk/sandbox_galnotec/main/index_html/cbds/studentdetails/index_html?studentid=1003", _app.Desktop.Opened);
        }

        [Fact]
        public void ARevokedSignInIsShownOnTheSettingsPage()
        {
            var (_, state) = SignedIn("scholarpack2", "sp-refresh-revoked");

            Assert.StartsWith("Not authorized. Error: ", state);
        }
    }
}
