using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Device.Demo;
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

    public sealed class App : IDisposable, IXRIRIX.Common.Application.IApplication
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
            Platform.Initialize(Desktop = new BrowserStandIn());
            Platform.Current.InitializeEncryptionKey(null);
            IXRIRIX.Common.Logging.Logger.AddTarget(new IXRIRIX.Common.Logging.FileLoggerTarget(new IXRIRIX.Common.IO.FileName(Path.Combine(Home, "app.log"))));
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (s, e) => IXRIRIX.Common.Logging.Logger.Exception(e.Exception);
            Preferences.Initialize(new JsonFilePreferences(Path.Combine(Home, "settings.json")));
            Branding.Load(new DictionaryBranding(BrandingValues));
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            AreaProvider.Initialize(new SqliteAreaProvider(Path.Combine(bin, "Areas.db")));
            Translator.Initialize(new SqliteTranslatorProvider(Path.Combine(bin, "Languages.db")));
            UiThread();
            TypeEnumerator2.Initialize();

            // As WinApp does: the callback factory, the built-in web server (add-ins with a sign-in redirect use it) and the named-pipes server.
            Root = Bootstrapper.BuildRootContainer(root =>
            {
                root.RegisterType<IXRIRIX.Common.Windows.CrmAddins.WindowsCallbackFactory>().As<IXRIRIX.Common.CrmAddin.ICallbackFactory>().SingleInstance();
                root.Register(ctx => IXRIRIX.Extensibility.WebServer.Embedio.EmbedioWebServer.FromBranding()).AsImplementedInterfaces().SingleInstance();
                root.Register(c => new IXRIRIX.Extensibility.Pipes.NetFramework.NetFrameworkNamedPipesServer()).AsImplementedInterfaces().SingleInstance();
            });
            Scope = Root.BeginLifetimeScope(Bootstrapper.LifetimeScope, b => { Bootstrapper.RegisterScoped(b); b.RegisterInstance(this).As<IXRIRIX.Common.Application.IApplication>().ExternallyOwned(); });
            Session = Scope.Resolve<UcSession>();
            Session.Login(new LoginCredentials { Username = "alice", Password = "secret" }, false).Wait();
            Until(() => Demo != null && Demo.IsReady);
        }

        public DemoDevice Demo => Session.DeviceHub.AllDevices.OfType<DemoDevice>().FirstOrDefault();

        // The merged call whose other party has this number.
        public MergedCallModel Call(string tel) => Session.MergedCallHub.MergedCalls
            .FirstOrDefault(f => (f.Direction == CallDirection.Incoming ? f.CallerContact : f.CalledContact)?.DialString == tel);

        // The branding keys the login and the managers read: the code's own offline SampleProvider gives the profile and
        // licences (the licence check stays on), the demo device serves and monitors peers, and the initial configuration
        // adds two Mock CRM add-ins, of which only mock1 asks for call activities.
        public static readonly Dictionary<string, object> BrandingValues = new Dictionary<string, object>
        {
            { "PartnerIdString", "demo" },
            { "ExtensibilityWebServerUrlsStringArray", "http://localhost:10080/" },
            { "ProviderProfileStringArray", IXRIRIX.Domain.Sample.SampleProvider.ProviderId },
            { "ProviderLicenseString", IXRIRIX.Domain.Sample.SampleProvider.ProviderId },
            { "ProviderPolicyString", IXRIRIX.Domain.Sample.SampleProvider.ProviderId },
            { "GeneralCallbackEmailEnabledBoolean", "false" },
            { "GeneralHeadsetAddinEnabledBoolean", "false" },
            { "GeneralMaxCrmAddinsInteger", "0" },
            { "LicenseCacheSecondsInteger", "0" },
            { "GeneralParseDialingBoolean", "false" },
            { "GeneralAssistedDialingEnabledBoolean", "false" },
            { "GeneralUpdateEnabledBoolean", "false" },
            { "GeneralSupportedAudioCodecsStringArray", "PCMU,PCMA,G722,G729,GSM,Opus" },
            { "PeerCacheTtlMillisecondsInteger", "0" },
            { "PeersFetchPeerDevicesStringArray", "Demo" },
            { "PeersMonitorPeerDevicesStringArray", "Demo" },
            { "ProviderCredentialsString", "" },
            { "ProviderNotesString", "" },
            { "ProviderConfigurationString", "" },
            { "LicenseValidStringArray", "SampleProvider_L1" },
            { "LicenseToFeatureMap", "{\"LicensePacks\":{\"SampleProvider_L1\":{\"CrmAddins\":[\"CrmAddin.Mock.MockCrmAddin1\"]}}}" },
            // The older version's settings are looked for in this folder (ImportV3Manager); it holds none unless a test puts one there.
            { "ImportCrmConfigurationDirectoryStringArray", "Domain.Tests.V3." + Guid.NewGuid().ToString("N") },
            { "DiscoveryUrlString", "https://discovery.ixririx.com/discovery" },
            { "ImportCredentialsBoolean", "true" },
            { "ImportEventsBoolean", "true" },
            { "InitialConfigString", "{\"CrmAddins\":{\"mock1\":{\"CrmAddinTypeId\":\"CrmAddin.Mock.MockCrmAddin1\",\"CreateActivityOnCallEnd\":true},"
                + "\"mock2\":{\"CrmAddinTypeId\":\"CrmAddin.Mock.MockCrmAddin1\"}}}" },
        };

        public readonly BrowserStandIn Desktop;

        // The Windows platform with the desktop browser stood in for: the URLs it is asked to open are kept.
        public class BrowserStandIn : IXRIRIX.Common.Windows.Platform.WindowsPlatform, IPlatform
        {
            public readonly ConcurrentQueue<string> Opened = new ConcurrentQueue<string>();

            void IPlatform.OpenUrlInBrowser(string url) => Opened.Enqueue(url);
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

        public static void Until(Func<bool> condition, int timeoutMs = 15000)
        {
            var sw = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(sw.ElapsedMilliseconds < timeoutMs, "timed out");
                Thread.Sleep(50);
            }
        }

        // The program as WinApp registers it (add-ins that take the add-in host need it); the tests neither restart nor end it.
        void IXRIRIX.Common.Application.IApplication.SoftRestart() { }

        void IXRIRIX.Common.Application.IApplication.End() { }

        public void Dispose()
        {
            Scope.Dispose();
            Root.Dispose();
            Directory.Delete(Home, true);
        }
    }
}
