using System.Linq;
using System.Windows.Forms;
using Addin.Hotkey;
using Addin.Hotkey.Engine.Windows;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Windows.Native.Hooks;
using Xunit;

namespace AddinsBatch01.Tests
{
    [Collection("App")]
    public class HotkeyTests
    {
        private readonly App _app;

        public HotkeyTests(App app)
        {
            _app = app;
        }

        // Through its settings page: dial with F9, answer with F10, hang up with F12 (the test can't hold Ctrl or Shift down).
        private void Enable()
        {
            var addin = Addins.Get<WindowsXHotkeyAddin>(_app, BaseHotkeyAddin.AddinId);
            Addins.Enable(_app, addin, new Configuration { MakeCallHotkey = "F9", AnswerHotkey = "F10", HangupHotkey = "F12" }.Save());
        }

        [Fact]
        public void HotkeysDialTheSelectedNumberAnswerAndHangUp()
        {
            Enable();
            Platform.Current.CopyToClipboard("01632960551");

            App.Until(() => KeyboardHook.Press(Keys.F9));
            App.Until(() => _app.Call("01632960551")?.CallState == CallState.Ringing);
            Assert.Equal(CallDirection.Outgoing, _app.Call("01632960551").Direction);
            Assert.True(KeyboardHook.Press(Keys.F12));
            App.Until(() => _app.Call("01632960551") == null);

            _app.Demo.SimulateIncomingCall("01632960552");
            App.Until(() => _app.Call("01632960552")?.CallState == CallState.Ringing);
            Assert.True(KeyboardHook.Press(Keys.F10));
            App.Until(() => _app.Call("01632960552")?.CallState == CallState.Connected);
            Assert.True(KeyboardHook.Press(Keys.F12));
            App.Until(() => _app.Call("01632960552") == null);

            Assert.False(KeyboardHook.Press(Keys.F8));
        }

        [Fact]
        public void CopiedTextThatIsNoNumberPlacesNoCall()
        {
            Enable();
            var before = _app.Session.MergedCallHub.MergedCalls.Count();
            Platform.Current.CopyToClipboard("see you at nine");

            App.Until(() => KeyboardHook.Press(Keys.F9));

            Assert.Equal(before, _app.Session.MergedCallHub.MergedCalls.Count());
        }
    }
}
