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
            hub.MakeCall("0800500017", null).Wait();
            App.Until(() => Light == "Light 255,0,0");
            hub.Hangup(_app.Call("0800500017")).Wait();
            App.Until(() => Light == idle);

            Assert.NotEqual("Light 255,0,0", idle);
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

            Assert.StartsWith("Light", Light);
        }
    }
}
