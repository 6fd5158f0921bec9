using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Device.Demo;
using System.Threading;
using Autofac;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Models;
using IXRIRIX.Localization;
using TalraDex.Shared;
using Xunit;

namespace Domain.Tests
{
    // The program as WinApp joins it: Windows platform, branding, preferences, areas and phrases, the root container and the
    // integrator scope; then a login through the code's own offline SampleProvider with the demo device added.
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<App>
    {
    }

    public sealed class App : IDisposable
    {
        public const string MockAddinId = "mock1";
        public readonly string Home = Path.Combine(Path.GetTempPath(), "Domain.Tests." + Guid.NewGuid().ToString("N"));
        public readonly IContainer Root;
        public readonly ILifetimeScope Scope;
        public readonly UcSession Session;

        public App()
        {
            Directory.CreateDirectory(Home);
            UcEnvironment.SystemAppDataPath = Home;
            UcEnvironment.WithDemoDevice = true;
            UcEnvironment.IsMemoryCache = true;
            Platform.Initialize(IXRIRIX.Common.Windows.Platform.WindowsPlatform.Default);
            Platform.Current.InitializeEncryptionKey(null);
            IXRIRIX.Common.Logging.Logger.AddTarget(new IXRIRIX.Common.Logging.FileLoggerTarget(new IXRIRIX.Common.IO.FileName(Path.Combine(Home, "app.log"))));
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (s, e) => IXRIRIX.Common.Logging.Logger.Exception(e.Exception);
            Preferences.Initialize(new JsonFilePreferences(Path.Combine(Home, "settings.json")));
            Branding.Load(new DictionaryBranding(new Dictionary<string, object>
            {
                { "PartnerIdString", "demo" },
                { "ProviderProfileStringArray", SampleProviderId },
                { "ProviderLicenseString", SampleProviderId },
                { "ProviderPolicyString", SampleProviderId },
                { "GeneralCallbackEmailEnabledBoolean", "false" },
                { "GeneralHeadsetAddinEnabledBoolean", "false" },
                { "GeneralMaxCrmAddinsInteger", "0" },
                { "LicenseCacheSecondsInteger", "0" },
                { "GeneralParseDialingBoolean", "false" },
                { "GeneralAssistedDialingEnabledBoolean", "false" },
                { "GeneralUpdateEnabledBoolean", "false" },
                { "PeerCacheTtlMillisecondsInteger", "0" },
                { "PeersFetchPeerDevicesStringArray", "Demo" },
                { "ProviderCredentialsString", "" },
                { "ProviderNotesString", "" },
                { "ProviderConfigurationString", "" },
                { "LicenseValidStringArray", "SampleProvider_L1" },
                { "LicenseToFeatureMap", "{\"LicensePacks\":{\"SampleProvider_L1\":{\"CrmAddins\":[\"CrmAddin.Mock.MockCrmAddin1\"]}}}" },
                { "InitialConfigString", "{\"CrmAddins\":{\"" + MockAddinId + "\":{\"CrmAddinTypeId\":\"CrmAddin.Mock.MockCrmAddin1\",\"CreateActivityOnCallEnd\":true},"
                    + "\"mock2\":{\"CrmAddinTypeId\":\"CrmAddin.Mock.MockCrmAddin1\"}}}" },
            }));
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            AreaProvider.Initialize(new SqliteAreaProvider(Path.Combine(bin, "Areas.db")));
            Translator.Initialize(new SqliteTranslatorProvider(Path.Combine(bin, "Languages.db")));
            BrowserStandIn();
            UiThread();
            TypeEnumerator2.Initialize();

            Root = Bootstrapper.BuildRootContainer();
            Scope = Root.BeginLifetimeScope(Bootstrapper.LifetimeScope, Bootstrapper.RegisterScoped);
            Session = Scope.Resolve<UcSession>();
            Session.Login(new LoginCredentials { Username = "alice", Password = "secret" }, false).Wait();
            Until(() => Demo != null && Demo.IsReady);
            Dump = () => string.Join(",", Demo.TelephonyFeature().Calls.Select(c => c.HostId + " " + c.CallState)) + " | " + string.Join("; ", Session.MergedCallHub.MergedCalls.Select(c => $"{c.Direction} {c.CallState} {c.CallerContact?.DialString}/{c.CalledContact?.DialString}/{c.CalledContact?.DisplayTel}"));
        }

        public DemoDevice Demo => Session.DeviceHub.AllDevices.OfType<DemoDevice>().FirstOrDefault();

        // The merged call whose other party has this number.
        public MergedCallModel Call(string tel) => Session.MergedCallHub.MergedCalls
            .FirstOrDefault(f => (f.Direction == CallDirection.Incoming ? f.CallerContact : f.CalledContact)?.DialString == tel);

        private const string SampleProviderId = IXRIRIX.Domain.Sample.SampleProvider.ProviderId;

        public string BrowserLog => Path.Combine(Home, "browser.log");

        // The desktop's URL opener (what Process.Start with shell execute runs on Linux) records each URL instead.
        private void BrowserStandIn()
        {
            var bin = Directory.CreateDirectory(Path.Combine(Home, "bin")).FullName;
            var script = Path.Combine(bin, "xdg-open");
            File.WriteAllText(script, "#!/bin/sh\necho \"$1\" >> '" + BrowserLog + "'\n");
            Process.Start("chmod", "+x " + script).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        // The program's UI thread: a WinForms message loop that UiContext marshals onto (views and the demo phone form live there).
        private static void UiThread()
        {
            var ready = new ManualResetEventSlim();
            var ui = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
                UiContext.Initialize();
                ready.Set();
                System.Windows.Forms.Application.Run();
            }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ready.Wait();
        }

        public static Func<string> Dump;
        public static void Until(Func<bool> condition, int timeoutMs = 15000)
        {
            var sw = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(sw.ElapsedMilliseconds < timeoutMs, "timed out" + Dump?.Invoke());
                Thread.Sleep(50); GC.Collect(); GC.WaitForPendingFinalizers();
            }
        }

        public void Dispose()
        {
            Scope.Dispose();
            Root.Dispose();
        }
    }
}
