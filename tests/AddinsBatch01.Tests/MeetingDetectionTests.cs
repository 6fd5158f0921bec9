extern alias desktop;
using Addin.MeetingDetection;
using Addin.MeetingDetection.Engine.Windows;
using Domain.Tests;
using Xunit;
using Window = desktop::IXRIRIX.Common.Windows.Native.Window;

namespace AddinsBatch01.Tests
{
    [Collection("App")]
    public class MeetingDetectionTests
    {
        private readonly App _app;

        public MeetingDetectionTests(App app)
        {
            _app = app;
        }

        private static void Desktop(params Window[] windows)
        {
            lock (Window.Desktop)
            {
                Window.Desktop.Clear();
                Window.Desktop.AddRange(windows);
            }
        }

        private WindowsXMeetingDetectionAddin Enable(Configuration cfg)
        {
            var addin = Addins.Get<WindowsXMeetingDetectionAddin>(_app, "MeetingDetectionAddin");
            Addins.Enable(_app, addin, cfg.Save());
            return addin;
        }

        [Fact]
        public void AZoomMeetingForwardsCallsUntilItEnds()
        {
            var phone = Phone.Get(_app);
            Desktop(new Window("Shell_TrayWnd"));
            var addin = Enable(new Configuration { WhenAMeetingIsInProgress = true, Destination = "01632960500" });
            try
            {
                Desktop(new Window("Shell_TrayWnd"), new Window("ZPContentViewWndClass", "Zoom Meeting"));
                App.Until(() => phone.Forwarding() == "01632960500");

                Desktop(new Window("Shell_TrayWnd"));
                App.Until(() => phone.Forwarding() == null);
            }
            finally
            {
                Addins.Disable(_app, addin);
            }
        }

        [Fact]
        public void ForwardingWithoutADestinationIsNeverTurnedOn()
        {
            var phone = Phone.Get(_app);
            Desktop();
            var addin = Enable(new Configuration { WhenAMeetingIsInProgress = true, Destination = "" });
            try
            {
                while (phone.Told.TryDequeue(out _)) { }
                Desktop(new Window("CPFWMainFrame", "Cisco Webex Meetings"));
                System.Threading.Thread.Sleep(4500);

                Assert.Empty(phone.Told);
                Assert.Null(phone.Forwarding());
            }
            finally
            {
                Desktop();
                Addins.Disable(_app, addin);
            }
        }
    }
}
