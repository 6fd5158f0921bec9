using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autofac;
using Domain.Tests;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Presentation.X.Views;
using TalraDex;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;
using IXRIRIX.Presentation.X.Windows.Views;
using static Ui.Tests.UiApp;

namespace Ui.Tests
{
    // The screens in the program's order (by name): access code, splash and login, then those behind the login.
    [Collection("Ui"), TestCaseOrderer("Ui.Tests.ByName", "Ui.Tests")]
    public class StartTests
    {
        private readonly UiApp _app;

        public StartTests(UiApp app)
        {
            _app = app;
        }

        // The start view (WinApp opens it with no access code known); discovery of DEMO leads on to the splash, then to login,
        // where a wrong password is refused and a user of the profile stand-in signs in: the profile holds no licence, so the
        // login ends at the licence check.
        [Fact]
        public void AccessCodeSplashAndLoginEndAtTheLicenceCheck()
        {
            var view = _app.Loaded<AccessCodeView>();
            Js(view, "$('access_code').value = 'DEMO'; $('ok').click()");

            var splash = _app.Loaded<SplashView>();
            Assert.True(splash.State.Has("IsFromProductCodeScreen"));
            Assert.Equal("DEMO", Preferences.Login.ProductCode);
            Js(splash, "$('continue').click()");
            var login = _app.Loaded<LoginView>();
            Assert.Same(login.NativeWebWindow, WinApp.Context.MainForm);

            Js(login, "$('user').value = 'alice@ixririx.com'; $('password').value = 'wrong'; $('login').click()");
            App.Until(() => _app.Desktop.Errors.TryDequeue(out var error) && error == "Could not login: Unauthorized");
            Js(login, "$('user').value = 'alice@ixririx.com'; $('password').value = 'alice-secret'; $('login').click()");
            App.Until(() => _app.Desktop.Errors.TryDequeue(out var error) && error.StartsWith("Could not retrieve a valid license"));
            Assert.False(_app.Session.IsLoggedIn);
            Assert.Same(login.NativeWebWindow, WinApp.Context.MainForm);
        }

        // The older version's settings (ImportV3Manager, which the program creates with the session) are imported at the
        // first login behind it, its credentials at discovery, and each part is marked beside the file so that none is imported again.
        [Fact]
        public void FirstLoginImportsTheOlderVersionsSettingsOnce()
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), (string)App.BrandingValues["ImportCrmConfigurationDirectoryStringArray"]);
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllText(Path.Combine(dir, "Settings.xml"), "<Settings><MainDevice><Ip>https://pbx.example.com</Ip><User>bob</User></MainDevice>"
                    + "<Dialing><ClipboardOn>1</ClipboardOn><ApplicationOn>1</ApplicationOn><ApplicationTextboxes><Textbox1><Type>Windows</Type>"
                    + "<Application>crm.exe</Application><Form>Main</Form><Textbox>Edit1</Textbox></Textbox1></ApplicationTextboxes></Dialing>"
                    + "<Events><Applications><Event1><Category>call</Category><Id>ringing</Id><Direction>i</Direction>"
                    + "<Application>msgbox</Application><Parameters>%Call\\Contact\\Tel%</Parameters></Event1></Applications></Events></Settings>");
                _app.SignedIn();
                App.Until(() => _app.Session.GetConfigurationBlob().Addins.ContainsKey("EventsAddin"));
                var cfg = _app.Session.GetConfigurationBlob();
                Assert.Contains("Edit1", cfg.Addins["DialingAddin"].Configuration);
                Assert.Contains("{Call.RemoteTel}", cfg.Addins["EventsAddin"].Configuration);

                _app.Scope.Resolve<IDiscoveryManager>().PerformDiscovery("DEMO").Wait();
                Assert.Equal("bob", Preferences.Default.GetEncryptedOrLegacyStringOrDie("Login.Username", false));
                Assert.Equal("pbx.example.com", Preferences.Default.GetString("Login.Server"));
                App.Until(() => new[] { "creds", "settings", "events", "crms" }.All(p => File.Exists(Path.Combine(dir, "Settings." + p + ".imported"))));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // The tray lists the demo device as preferred device; its menu opens the address book, whose sources are the Mock add-ins.
        [Fact]
        public void TrayMenuOpensTheAddressBook()
        {
            // Behind the login: the offline session; the login's way on (Navigate to ViewRole.Main) makes the tray the main window.
            _app.SignedIn();
            var tray = _app.Open<WindowsTrayView>("ViewRole.Main");
            Assert.Same(tray.NativeWebWindow, WinApp.Context.MainForm);
            Assert.Contains("Demo device", Js(tray, "$('devices').textContent"));

            Js(tray, "document.querySelector('[data-menu=address_book]').click()");
            var ab = _app.Loaded<AddressBookView>();
            App.Until(() => Js(ab, "$('ab_source').options.length") == "3");
            Assert.Equal("(All)|Mock addin #1 residential|Mock addin #1 residential",
                Js(ab, "[].map.call($('ab_source').options, function (o) { return o.text; }).join('|')"));
        }
    }

    public class ByName : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> cases) where TTestCase : ITestCase => cases.OrderBy(c => c.TestMethod.Method.Name);
    }
}
