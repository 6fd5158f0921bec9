using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Presentation.X.Views;
using IXRIRIX.Presentation.X.Windows.Views;
using Xunit;
using static Ui.Tests.UiApp;

// The tests here start the program on their own (each its own UiApp), one at a time, in a process of their own: under Mono a
// second UI thread after the Ui collection's app aborts the runtime.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ui.Tests
{
    // Starts with command-line options, and the end of the program's loop.
    public class OwnStartTests
    {
        // `--accesscode NOPE999`: the code is looked up at the start, as the access code screen does, and refused there.
        [Fact]
        public void AWrongAccessCodeOptionIsRefused()
        {
            UcEnvironment.ProductCodeOverride = "NOPE999";
            try
            {
                using (var app = new UiApp())
                {
                    App.Until(() => !app.Desktop.Errors.IsEmpty);
                    Assert.Equal("NOPE999", Js(app.Loaded<AccessCodeView>(), "$('access_code').value"));
                    Assert.Null(Preferences.Login.ProductCode);
                }
            }
            finally
            {
                UcEnvironment.ProductCodeOverride = null;
            }
        }

        // Quit in the tray menu logs out and ends WinApp's loop (Run returns on its UI thread).
        [Fact]
        public void QuitInTheTrayMenuEndsTheProgram()
        {
            using (var app = new UiApp())
            {
                app.SignedIn();
                Js(app.Open<WindowsTrayView>("ViewRole.Main"), "document.querySelector('[data-menu=unload]').click()");
                Assert.True(app.Ended.Wait(15000));
                Assert.False(app.Session.IsLoggedIn);
            }
        }
    }
}
