using System.Linq;
using Addin.Busylight;
using Addin.Busylight.Windows.X;
using Domain.Tests;
using Xunit;

namespace AddinsBatch01.Tests
{
    [Collection("App")]
    public class BusylightTests
    {
        private readonly App _app;

        public BusylightTests(App app)
        {
            _app = app;
        }

        private static string Light => Busylight.SDK.Told.LastOrDefault();

        [Fact]
        public void LightTurnsBusyWhileACallIsUp()
        {
            var addin = Addins.Get<XWindowsBusylightAddin>(_app, BaseBusylightAddin.AddinId);
            Addins.Enable(_app, addin);
            App.Until(() => addin.AttachedState == AttachedState.Attached && Light != null);
            var idle = Light;

            var hub = _app.Session.MergedCallHub;
            _app.Demo.SimulateIncomingCall("01632960417");
            App.Until(() => Light == "Blink 255,255,0 2/2");
            hub.Answer(_app.Call("01632960417")).Wait();
            App.Until(() => Light == "Light 255,0,0");
            hub.Hangup(_app.Call("01632960417")).Wait();
            App.Until(() => Light == idle);

            Assert.Equal("Off", idle);
        }

        [Fact]
        public void UnpluggedLightIsRepaintedWhenPluggedInAgain()
        {
            var addin = Addins.Get<XWindowsBusylightAddin>(_app, BaseBusylightAddin.AddinId);
            Addins.Enable(_app, addin);
            App.Until(() => Busylight.SDK.Last != null && addin.AttachedState == AttachedState.Attached);

            Busylight.SDK.Last.Replug(false);
            App.Until(() => addin.AttachedState == AttachedState.Detached);
            while (Busylight.SDK.Told.TryDequeue(out _)) { }
            Busylight.SDK.Last.Replug(true);
            App.Until(() => addin.AttachedState == AttachedState.Attached && Light != null);

            Assert.Equal("Off", Light);
        }
    }
}
