using System.IO;
using System.Linq;
using Domain.Tests;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.X.Views;
using IXRIRIX.Presentation.X.Windows.Views;
using TalraDex;
using Xunit;
using static Ui.Tests.UiApp;

namespace Ui.Tests
{
    // The screens behind the login, each opened from where the program opens it and driven through its page.
    [Collection("Ui")]
    public class ScreenTests
    {
        private readonly UiApp _app;
        private readonly WindowsTrayView _tray;

        public ScreenTests(UiApp app)
        {
            _app = app;
            if (!System.IO.File.Exists("/tmp/hX2/screens.log")) IXRIRIX.Common.Logging.Logger.AddTarget(new IXRIRIX.Common.Logging.FileLoggerTarget(new IXRIRIX.Common.IO.FileName("/tmp/hX2/screens.log")));
            try { _app.SignedIn();
            System.Console.Error.WriteLine("DBG signed in");
            // The login's way on: the tray becomes the main window.
            _tray = _app.Open<WindowsTrayView>("ViewRole.Main");
            } finally { IXRIRIX.Common.Logging.Logger.FlushAllTargets(); lock (_app.Engine.Views) foreach (var v in _app.Engine.Views) System.Console.Error.WriteLine("DBG " + v.GetType().Name + " " + v.IsLoaded + " " + (v.NativeWebWindow as System.Windows.Forms.Form)?.IsDisposed); }
        }

        private void Menu(string item) => Js(_tray, $"document.querySelector('[data-menu={item}]').click()");

        [Fact]
        public void Probe()
        {
            try {
            File.WriteAllText("/tmp/hX2/tray.txt", Text(_tray));
            Menu("address_book");
            var ab = _app.Loaded<AddressBookView>();
            Js(ab, "$('ab_query').value = 'smith'; $('ab_search').click()");
            System.Threading.Thread.Sleep(3000);
            File.WriteAllText("/tmp/hX2/ab.html", Js(ab, "document.body.outerHTML"));
            Menu("call_history");
            var ch = _app.Loaded<CallHistoryView>();
            File.WriteAllText("/tmp/hX2/ch.html", Js(ch, "document.body.outerHTML"));
            Menu("presence");
            var pr = _app.Loaded<PresenceView>();
            System.Threading.Thread.Sleep(2000);
            File.WriteAllText("/tmp/hX2/pr.html", Js(pr, "document.body.outerHTML"));
            Menu("configuration");
            var cf = _app.Loaded<ConfigView>();
            File.WriteAllText("/tmp/hX2/cf.html", Js(cf, "document.body.outerHTML"));
            } finally { IXRIRIX.Common.Logging.Logger.FlushAllTargets(); lock (_app.Engine.Views) foreach (var v in _app.Engine.Views) System.Console.Error.WriteLine("DBG " + v.GetType().Name + " " + v.IsLoaded + " " + (v.NativeWebWindow as System.Windows.Forms.Form)?.IsDisposed); }
        }
    }
}
