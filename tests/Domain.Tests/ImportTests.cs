using System;
using System.IO;
using Autofac;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Domain.Managers;
using Xunit;

namespace Domain.Tests
{
    // The older version's settings (Settings.xml) are imported by the manager the program creates with the session
    // (imported at the first login: Ui.Tests' StartTests).
    [Collection("App")]
    public class ImportTests
    {
        private readonly App _app;

        public ImportTests(App app)
        {
            _app = app;
        }

        [Fact]
        public void AFileWithoutAMainDeviceImportsNothing()
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), (string)App.BrandingValues["ImportCrmConfigurationDirectoryStringArray"]);
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllText(Path.Combine(dir, "Settings.xml"), "<Settings><Dialing><ClipboardOn>1</ClipboardOn></Dialing></Settings>");
                _app.Scope.Resolve<IDiscoveryManager>().PerformDiscovery("DEMO").Wait();
                Assert.Null(Preferences.Default.GetString("Login.Server"));
                Assert.Single(Directory.GetFiles(dir));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
