using Addin.StartAutomatically.X;
using Domain.Tests;
using Microsoft.Win32;
using Xunit;

namespace AddinsBatch02.Tests
{
    // The OS's start-up entry is the user's Run key (Mono keeps the registry in the user's home).
    [Collection("App")]
    public class StartAutomaticallyTests
    {
        private readonly App _app;

        public StartAutomaticallyTests(App app)
        {
            _app = app;
        }

        private static object RunEntry()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
                return key?.GetValue(IXRIRIX.Common.UcEnvironment.AppFriendlyName ?? "Integrator");
        }

        [Fact]
        public void TickingTheBoxAddsTheStartUpEntryAndUntickingRemovesIt()
        {
            var addin = Addins.Get<XStartAutomaticallyAddin>(_app, "StartAutomaticallyAddin");
            Addins.Enable(_app, addin, "{\"StartAutomatically\":true}");
            App.Until(() => RunEntry() != null);
            Assert.Contains(".exe", (string)RunEntry());

            Addins.Enable(_app, addin, "{\"StartAutomatically\":false}");
            App.Until(() => RunEntry() == null);
        }

        [Fact]
        public void EmptySettingsLeaveTheStartUpEntryAlone()
        {
            var addin = Addins.Get<XStartAutomaticallyAddin>(_app, "StartAutomaticallyAddin");
            Addins.Enable(_app, addin, "{\"StartAutomatically\":true}");
            App.Until(() => RunEntry() != null);

            var cfg = _app.Session.GetConfigurationBlob();
            cfg.Addins[addin.Id] = new IXRIRIX.Common.Core.ConfigurationBlob.AddinBlob { Enabled = true, Configuration = "" };
            _app.Session.UpdateConfiguration(cfg).Wait();
            System.Threading.Thread.Sleep(1000);

            Assert.NotNull(RunEntry());
            Addins.Enable(_app, addin, "{\"StartAutomatically\":false}");
            App.Until(() => RunEntry() == null);
        }
    }
}
