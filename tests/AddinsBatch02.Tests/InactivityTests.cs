using System;
using System.Runtime.InteropServices;
using System.Threading;
using Autofac;
using Domain.Tests;
using IXRIRIX.Addins.Windows;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Domain.Managers;
using Xunit;

namespace AddinsBatch02.Tests
{
    // The inactivity add-in on the X display's idle time (stubs/UserInput's user32): the user is Away while nobody touches
    // the desktop, and back at the earlier availability once the mouse moves (an XTest event, as a real mouse gives).
    [Collection("App")]
    public class InactivityTests
    {
        private readonly App _app;
        private static IntPtr _display;
        private static int _moves;

        public InactivityTests(App app)
        {
            _app = app;
        }

        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr name);

        [DllImport("libX11.so.6")]
        private static extern int XFlush(IntPtr display);

        [DllImport("libXtst.so.6")]
        private static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, UIntPtr delay);

        // The mouse moves on the desktop.
        private static void Move()
        {
            if (_display == IntPtr.Zero)
                _display = XOpenDisplay(IntPtr.Zero);
            XTestFakeMotionEvent(_display, -1, 100 + ++_moves % 2, 100, UIntPtr.Zero);
            XFlush(_display);
        }

        private Availability Presence() => _app.Scope.Resolve<IPeerHubManager>().Availability.Availability;

        // The user's presence, which the SIP line keeps.
        private void Presence(Availability availability)
        {
            Phone.Get(_app);
            _app.Scope.Resolve<IPeerHubManager>().SetMyAvailability(new AvailabilityPair(availability)).Wait();
            App.Until(() => Presence() == availability);
        }

        // Its Windows settings page saves the options into the add-in's configuration entry (null: an entry with no settings).
        private InactivityAddin Enable(string config)
        {
            var addin = Addins.Get<InactivityAddin>(_app, "InactivityAddin");
            if (config != null)
            {
                var page = addin.CreateConfigControl();
                page.LoadConfig(config);
                config = page.SaveConfig();
                page.Destroy();
            }
            var cfg = _app.Session.GetConfigurationBlob();
            cfg.Addins[addin.Id] = new ConfigurationBlob.AddinBlob { Enabled = true, Configuration = config };
            _app.Session.UpdateConfiguration(cfg).Wait();
            return addin;
        }

        [Fact]
        public void IdleUserIsAwayAndBackOnInput()
        {
            Presence(Availability.DoNotDisturb);
            var addin = Enable("{\"TimeoutSeconds\":2}");
            try
            {
                App.Until(() => Presence() == Availability.Away);
                App.Until(() =>
                {
                    Move();
                    return Presence() == Availability.DoNotDisturb;
                });
            }
            finally
            {
                Addins.Disable(_app, addin);
                Presence(Availability.Available);
            }
        }

        [Fact]
        public void NoSettingsKeepTheTenMinuteTimeout()
        {
            Presence(Availability.Available);
            Move();
            var addin = Enable(null);
            try
            {
                Thread.Sleep(2500);
                Assert.Equal(Availability.Available, Presence());
            }
            finally
            {
                Addins.Disable(_app, addin);
            }
        }
    }
}
