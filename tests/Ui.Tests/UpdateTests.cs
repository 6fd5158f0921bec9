using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Autofac;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Windows.Platform;
using IXRIRIX.Common.X.Application;
using IXRIRIX.Common.X.Misc;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Presentation.X.Views;
using IXRIRIX.Presentation.X.Windows.Views;
using Xunit;
using static Ui.Tests.UiApp;

namespace Ui.Tests
{
    // The update job as the program joins it: its checker (Program.MainWithOpts sets XVersionCheckerService), the update
    // manager's first check (15 s after it starts) against the update stand-in's releases (stubs/data/updates.json: the
    // newest is 5.2.300, offered to revisions below 300; its installer is the setup stand-in, stubs/Msi/setup.cs, signed by
    // stubs/setup.sh), the update window's page, the CRM add-in list on the settings page.
    [Collection("Ui")]
    public class UpdateTests : IDisposable
    {
        private readonly UiApp _app;
        private readonly string _installer = Path.Combine(Platform.Current.IntegratorTempFolder, "Setup-5.2.300.exe");
        private static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));

        public UpdateTests(UiApp app)
        {
            _app = app;
            _app.SignedIn();
            // The tests' branding turns updates off; the DEMO access code's branding names the update server.
            Branding.Load(new BrandingHub(new IBranding[] { new DictionaryBranding(new Dictionary<string, object>
            {
                { "GeneralUpdateEnabledBoolean", "true" },
                { "UpgradeUrlString", "https://upgrade.ixririx.com/version.xml" },
                { "CrmInfoUrlString", "https://upgrade.ixririx.com/crmaddins" },
            }), _app.SignedInBranding }));
            UcEnvironment.ProductCodeOverride = "DEMO";
            // The program's own update manager polls too; each test's check is its own manager's.
            ((IDisposable)_app.Scope.Resolve<IProductUpdateManager>()).Dispose();
            VersionCheckerService.Default = new XVersionCheckerService();
            if (File.Exists(_installer))
                File.Delete(_installer);
        }

        // The update manager's first check, with this version running.
        private ProductUpdateManager Check(string running)
        {
            UcEnvironment.VersionOverride = running;
            var manager = new ProductUpdateManager(_app.Session);
            App.Until(() => manager.LastVersion != null, 30000);
            return manager;
        }

        // The update window once it is shown: it loads before it is shown modally, and a click before that (remind closes
        // it) left the window disposed under ShowModal and the windows behind it disabled.
        private PUNWindow Window()
        {
            var window = _app.Loaded<PUNWindow>();
            App.Until(() => ((System.Windows.Forms.Form)window.NativeWebWindow).Visible);
            return window;
        }

        // 5.2.0.299 is offered 5.2.300 (optional); Download fetches the installer into the temp folder with its progress,
        // Install hands it to the platform and closes the window. The Windows platform's install of it (which ends its
        // process) runs in InstallHost: the installer, signed by the certificate that the branding authorizes, is started
        // with the program's folder and installs its package through the Windows Installer stand-in (stubs/Msi).
        [Fact]
        public void NewerReleaseIsDownloadedAndHandedToTheInstaller()
        {
            using (Check("5.2.0.299"))
            {
                var window = Window();
                Assert.Contains("Optional update available", Text(window));
                Assert.Contains("5.2.300", Js(window, "$('version').textContent"));

                Js(window, "$('download').click()");
                App.Until(() => Js(window, "$('install').hidden") == "false");
                Assert.Equal("100", Js(window, "$('progress').value"));

                Js(window, "$('install').click()");
                VersionResult installed = null;
                App.Until(() => _app.Desktop.Installed.TryDequeue(out installed));
                Assert.Equal("https://upgrade.ixririx.com/files/Setup-5.2.300.exe", installed.DownloadUrl);
                App.Until(() => Closed(window));

                var products = Path.Combine(_app.Home, "products");
                var log = Path.ChangeExtension(_installer, ".log");
                File.Delete(log);
                var thumbprint = new X509Certificate2(Path.Combine(Stubs, ".certs", "codesign.crt")).Thumbprint;
                var start = new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InstallHost.exe")}\" {thumbprint} {installed.NewVersion} {installed.DownloadUrl}") { UseShellExecute = false };
                start.EnvironmentVariables["MSI_PRODUCTS"] = products;
                start.EnvironmentVariables["PATH"] = Path.Combine(Stubs, "Msi") + ":" + Environment.GetEnvironmentVariable("PATH");
                // No display: a refused install's message box ends the host at once instead of waiting for a click.
                start.EnvironmentVariables.Remove("DISPLAY");
                using (var host = Process.Start(start))
                    Assert.True(host.WaitForExit(60000));
                App.Until(() => File.Exists(products) && File.ReadAllText(products).Contains("{A1B2C3D4-E5F6-4789-ABCD-EF0123456789}"));
                Assert.StartsWith("Installing product {A1B2C3D4-E5F6-4789-ABCD-EF0123456789} with PRODUCTFOLDER=" + AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'), File.ReadAllText(log));
            }
        }

        // The running version (revision 300) gets the release's number but no offer, and no window opens.
        [Fact]
        public void RunningVersionIsNotOffered()
        {
            int windows;
            lock (_app.Engine.Views)
                windows = _app.Engine.Views.OfType<PUNWindow>().Count();
            using (var manager = Check("5.2.0.300"))
            {
                Assert.Equal(VersionUpdateAction.None, manager.LastVersion.UpdateAction);
                Assert.Equal("5.2.300", manager.LastVersion.NewVersion);
                System.Threading.Thread.Sleep(1000);
                lock (_app.Engine.Views)
                    Assert.Equal(windows, _app.Engine.Views.OfType<PUNWindow>().Count());
            }
        }

        // Revision 100 falls under the release's force rule too (mandatory: no way to put it off). The installer cannot be
        // saved (a folder stands at its name): the window shows the download failed and the error, and offers it again.
        [Fact]
        public void FailedDownloadShowsItsError()
        {
            Directory.CreateDirectory(_installer);
            try
            {
                using (Check("5.2.0.100"))
                {
                    var window = Window();
                    Assert.Contains("Mandatory update required", Text(window));
                    Js(window, "$('download').click()");
                    App.Until(() => _app.Desktop.Errors.TryDequeue(out var error) && error == "There was an error downloading the upgrade");
                    Assert.Equal("false", Js(window, "$('download').hidden"));
                    Assert.Equal("true", Js(window, "$('install').hidden"));
                    Assert.Equal("true", Js(window, "$('remind').hidden"));
                    UiContext.Execute(() => window.Close());
                    App.Until(() => Closed(window));
                }
            }
            finally
            {
                Directory.Delete(_installer);
            }
        }

        // The add-in list names the Mock add-in at 9.1.0.0, newer than the one here: its settings page offers the update
        // (with the list's advisory), whose Update button opens the update window for it.
        [Fact]
        public void NewerCrmAddinIsOffered()
        {
            var tray = _app.Open<WindowsTrayView>("ViewRole.Main");
            App.Until(() => Js(tray, "!!document.querySelector('[data-menu=configuration]')") == "true");
            Js(tray, "document.querySelector('[data-menu=configuration]').click()");
            var cfg = _app.Loaded<ConfigView>();
            App.Until(() => Js(cfg, "!!$('mi_mock1')") == "true");
            Js(cfg, "$('mi_mock1').click()");
            App.Until(() => Js(cfg, "$('content').textContent").Contains("Searches are faster."));

            Js(cfg, "[].slice.call($('content').querySelectorAll('button')).filter(function (b) { return b.textContent.trim() == 'Update'; })[0].click()");
            var window = Window();
            Assert.Contains("Mock CRM", Text(window));
            Assert.Contains("9.1.0.0", Js(window, "$('version').textContent"));
            Js(window, "$('remind').click()");
            App.Until(() => Closed(window));
            UiContext.Execute(() => cfg.Close());
            App.Until(() => Closed(cfg));
        }

        // The add-in's package, as its download leaves it in the temp folder, is unpacked into the add-ins folder with its
        // subfolders (the package's folder entry and a file inside it).
        [Fact]
        public void CrmAddinPackageIsUnpackedWithItsFolders()
        {
            var package = Path.Combine(Platform.Current.IntegratorTempFolder, "CrmAddin.Mock.zip");
            var folder = Path.Combine(Platform.Current.ExtraCrmsFolder, "CrmAddin.Mock");
            using (var zip = new ZipArchive(File.Create(package), ZipArchiveMode.Create))
            {
                zip.CreateEntry("lang/");
                using (var writer = new StreamWriter(zip.CreateEntry("lang/de.txt").Open()))
                    writer.Write("Suchen");
            }
            try
            {
                var version = new VersionResult(VersionUpdateAction.Optional, "9.1.0.0", "https://upgrade.ixririx.com/files/CrmAddin.Mock.zip", "Mock CRM");
                // A failed install shows its error in a message box, which would hold the test.
                Assert.True(Task.Run(() => WindowsPlatform.Default.InstallUpdates(version)).Wait(15000));
                Assert.Equal("Suchen", File.ReadAllText(Path.Combine(folder, "lang", "de.txt")));
            }
            finally
            {
                File.Delete(package);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }

        private static bool Closed(MyWebWindow.WebWindow view) => (view.NativeWebWindow as System.Windows.Forms.Form)?.IsDisposed != false;

        public void Dispose()
        {
            VersionCheckerService.Default = new NullVersionCheckerService();
            UcEnvironment.VersionOverride = null;
            UcEnvironment.ProductCodeOverride = null;
            Branding.Load(_app.SignedInBranding);
        }
    }
}
