using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.X.Views;
using IXRIRIX.Presentation.X.Windows.Views;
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

        [Fact]
        public void AccessCodeIsDiscoveredAndLeadsToSplash()
        {
            var view = _app.Open<AccessCodeView>("ViewRole.ProductCode");
            Js(view, "$('access_code').value = 'DEMO'; $('ok').click()");

            var splash = _app.Loaded<SplashView>();
            Assert.True(splash.State.Has("IsFromProductCodeScreen"));
            Assert.Equal("DEMO", Preferences.Login.ProductCode);
        }

        [Fact]
        public void SplashContinuesToLogin()
        {
            var view = _app.Open<SplashView>("ViewRole.Splash", StateObject.New().Add("IsFromProductCodeScreen", true));
            Js(view, "$('continue').click()");

            Assert.Same(_app.Loaded<LoginView>().NativeWebWindow, WinApp.Context.MainForm);
        }

        [Fact]
        public void LoginSignsInAndOpensTheTray()
        {
            var view = _app.Open<LoginView>("ViewRole.Login");
            Js(view, "$('user').value = 'alice'; $('password').value = 'secret'; $('login').click()");

            _app.Loaded<WindowsTrayView>();
            Assert.True(_app.Session.IsLoggedIn);
            Assert.Equal("alice", Preferences.Default.TryGetEncryptedOrUnencryptedString((PreferencesKey)"Login.Username"));
        }
    }
}
