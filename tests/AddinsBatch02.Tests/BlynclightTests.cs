using Addin.Blynclight;
using Blynclight;
using Domain.Tests;
using Xunit;

namespace AddinsBatch02.Tests
{
    [Collection("App")]
    public class BlynclightTests
    {
        private readonly App _app;

        public BlynclightTests(App app)
        {
            _app = app;
        }

        // What the lamp shows after all it was told: its colour, and whether it flashes.
        private static string Lamp
        {
            get
            {
                string colour = null;
                var flashing = false;
                foreach (var told in BlynclightController.Told)
                {
                    if (told.StartsWith("Light "))
                        colour = told.Substring(6);
                    else if (told == "Flash" || told == "Steady")
                        flashing = told == "Flash";
                }
                return colour == null ? null : colour + (flashing ? " flashing" : "");
            }
        }

        [Fact]
        public void LightTurnsBusyWhileADemoCallIsUp()
        {
            var addin = Addins.Get<XBlynclightAddin>(_app, BaseBlynclightAddin.AddinId);
            Addins.Enable(_app, addin);
            App.Until(() => addin.AttachedState == AttachedState.Attached && Lamp == "0,128,0");

            var hub = _app.Session.MergedCallHub;
            _app.Demo.SimulateIncomingCall("01632960418");
            App.Until(() => Lamp == "255,0,0 flashing");
            hub.Answer(_app.Call("01632960418")).Wait();
            App.Until(() => Lamp == "255,0,0");
            hub.Hangup(_app.Call("01632960418")).Wait();
            App.Until(() => Lamp == "0,128,0");
        }

        [Fact]
        public void UnloadedLightNoLongerFollowsTheCalls()
        {
            var addin = Addins.Get<XBlynclightAddin>(_app, BaseBlynclightAddin.AddinId);
            Addins.Enable(_app, addin);
            App.Until(() => addin.AttachedState == AttachedState.Attached);
            Addins.Disable(_app, addin);
            App.Until(() => addin.SimpleState == "Unloaded");
            while (BlynclightController.Told.TryDequeue(out _)) { }

            _app.Demo.SimulateIncomingCall("01632960419");
            App.Until(() => _app.Call("01632960419") != null);
            System.Threading.Thread.Sleep(1000);
            _app.Session.MergedCallHub.Hangup(_app.Call("01632960419")).Wait();
            App.Until(() => _app.Call("01632960419") == null);

            Assert.Null(Lamp);
        }

        [Fact]
        public void UnpluggedLightIsLeftAloneUntilItIsPluggedIn()
        {
            var addin = Addins.Get<XBlynclightAddin>(_app, BaseBlynclightAddin.AddinId);
            Addins.Disable(_app, addin);
            BlynclightController.Plugged = 0;
            try
            {
                Addins.Enable(_app, addin);
                App.Until(() => addin.AttachedState == AttachedState.Detached);
                while (BlynclightController.Told.TryDequeue(out _)) { }
                System.Threading.Thread.Sleep(1500);
                Assert.Null(Lamp);

                BlynclightController.Plugged = 1;
                App.Until(() => addin.AttachedState == AttachedState.Attached && Lamp == "0,128,0");
            }
            finally
            {
                BlynclightController.Plugged = 1;
            }
        }
    }
}
