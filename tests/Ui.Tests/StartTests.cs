using System.Linq;
using Domain.Tests;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Presentation.X.Views;
using TalraDex;
using Xunit;
using static Ui.Tests.UiApp;

namespace Ui.Tests
{
    // The start screens: access code, splash and login, driven through their pages.
    [Collection("Ui")]
    public class StartTests
    {
        private readonly UiApp _app;

        public StartTests(UiApp app)
        {
            _app = app;
        }

        // The start view (WinApp opens it with no access code known); discovery of DEMO leads on to the splash, then to login,
        // where a user of the profile stand-in signs in: the profile holds no licence, so the login ends at the licence check.
        [Fact]
        public void AccessCodeSplashAndLoginEndAtTheLicenceCheck()
        {
            Branding.Load(_app.ProgramBranding);
            var view = _app.Open<AccessCodeView>("ViewRole.ProductCode");
            Js(view, "$('access_code').value = 'DEMO'; $('ok').click()");

            var splash = _app.Loaded<SplashView>();
            Assert.True(splash.State.Has("IsFromProductCodeScreen"));
            Assert.Equal("DEMO", Preferences.Login.ProductCode);
            Js(splash, "$('continue').click()");
            var login = _app.Loaded<LoginView>();
            Assert.Same(login.NativeWebWindow, WinApp.Context.MainForm);

            Js(login, "$('user').value = 'alice@ixririx.com'; $('password').value = 'alice-secret'; $('login').click()");
            App.Until(() => _app.Desktop.Errors.TryDequeue(out var error) && error.StartsWith("Could not retrieve a valid license"));
            Assert.False(_app.Session.IsLoggedIn);
            Assert.Same(login.NativeWebWindow, WinApp.Context.MainForm);
        }
    }
}
