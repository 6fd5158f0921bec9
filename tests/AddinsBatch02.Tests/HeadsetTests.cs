using System.Linq;
using IXRIRIX.Addins.Windows;
using IXRIRIX.Addins.Windows.Hid;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Core;
using Domain.Tests;
using Xunit;

namespace AddinsBatch02.Tests
{
    // The USB telephony headset (HIDDevice stands in for it): its lights follow the calls, its hook switch answers and hangs up.
    [Collection("App")]
    public class HeadsetTests
    {
        private readonly App _app;

        public HeadsetTests(App app)
        {
            _app = app;
        }

        private static void Brand(bool headset)
        {
            App.BrandingValues["GeneralHeadsetAddinEnabledBoolean"] = headset.ToString().ToLowerInvariant();
            IXRIRIX.Common.Branding.Branding.Load(new IXRIRIX.Common.Branding.DictionaryBranding(App.BrandingValues));
        }

        // A branding that ships the headset add-in; its Windows settings page saves the option into the add-in's configuration entry.
        private HeadsetAddin Enable()
        {
            Brand(true);
            var addin = Addins.Get<HeadsetAddin>(_app, "HeadsetAddin");
            var page = addin.CreateConfigControl();
            page.LoadConfig("{\"Enabled\":true}");
            var cfg = _app.Session.GetConfigurationBlob();
            cfg.Addins[addin.Id] = new ConfigurationBlob.AddinBlob { Enabled = true, Configuration = page.SaveConfig() };
            page.Destroy();
            while (HIDDevice.Told.TryDequeue(out _)) { }
            _app.Session.UpdateConfiguration(cfg).Wait();
            return addin;
        }

        private void Ring(string tel)
        {
            _app.Demo.SimulateIncomingCall(tel);
            App.Until(() => _app.Call(tel) != null);
        }

        [Fact]
        public void LightsFollowTheCallsAndTheHookSwitchHangsUp()
        {
            HIDDevice.Plugged = true;
            var addin = Enable();
            try
            {
                Ring("01632960431");
                App.Until(() => HIDDevice.Told.Contains("Report 3: 18"));
                _app.Session.MergedCallHub.Hangup(_app.Call("01632960431")).Wait();
                App.Until(() => _app.Call("01632960431") == null);
                App.Until(() => HIDDevice.Told.Contains("Report 3: "));

                _app.Session.MergedCallHub.MakeCall("01632960433", null).Wait();
                App.Until(() => HIDDevice.Told.Contains("Report 2: 2A 17"));

                // The user picks the headset up and puts it back: the call ends.
                HIDDevice.Press(0x20);
                HIDDevice.Press();
                App.Until(() => _app.Call("01632960433") == null);
                App.Until(() => HIDDevice.Told.Contains("Report 2: "));
            }
            finally
            {
                Addins.Disable(_app, addin);
                Brand(false);
                HIDDevice.Plugged = false;
            }
        }

        [Fact]
        public void WithoutAHeadsetCallsRingAsUsual()
        {
            var addin = Enable();
            try
            {
                Ring("01632960432");
                System.Threading.Thread.Sleep(1000);

                Assert.Empty(HIDDevice.Told);
                Assert.Equal(CallState.Ringing, _app.Call("01632960432").CallState);
                _app.Session.MergedCallHub.Hangup(_app.Call("01632960432")).Wait();
                App.Until(() => _app.Call("01632960432") == null);
            }
            finally
            {
                Addins.Disable(_app, addin);
                Brand(false);
            }
        }
    }
}
