using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Autofac;
using Domain.Tests;
using Integrator;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Domain;
using IXRIRIX.Localization;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.Windows;
using IXRIRIX.Presentation.Windows.Views;
using Xunit;

namespace Integrator.Tests
{
    [CollectionDefinition("Integrator")]
    public class IntegratorCollection : ICollectionFixture<IntegratorApp>
    {
    }

    // The Integrator as its Program joins it: its root container, the "integrator" scope with its Bootstrapper's views, view
    // service and WindowsApp (whose message loop opens the start view); behind the login, Domain.Tests' branding and session.
    public sealed class IntegratorApp : IDisposable
    {
        public readonly string Home = Path.Combine(Path.GetTempPath(), "Integrator.Tests." + Guid.NewGuid().ToString("N"));
        public readonly Desktop Desktop;
        public IContainer Root;
        public ILifetimeScope Scope;
        public readonly UcSession Session;
        public BrandingHub ProgramBranding, SignedInBranding;
        private readonly IBranding[] _resources;
        private readonly Thread _ui;

        public IntegratorApp()
        {
            Directory.CreateDirectory(Home);
            UcEnvironment.SystemAppDataPath = Home;
            UcEnvironment.WithDemoDevice = true;
            UcEnvironment.IsMemoryCache = true;
            Platform.Initialize(Desktop = new Desktop());
            Platform.Current.InitializeEncryptionKey(null);
            Preferences.Initialize(new JsonFilePreferences(Path.Combine(Home, "settings.json")));
            // As Program: the resource brandings next to the exe.
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            var resources = _resources = new[] { "Windows.", "" }.Select(s => (IBranding)new OptimizedResourceBranding(Path.Combine(bin, $"UC.Static.{s}Resources.resources"))).ToArray();
            ProgramBranding = new BrandingHub(resources);
            SignedInBranding = SignedInBrandingWith(App.BrandingValues);
            Branding.Load(ProgramBranding);
            AreaProvider.Initialize(new SqliteAreaProvider(Path.Combine(bin, "Areas.db")));
            Translator.Initialize(new SqliteTranslatorProvider(Path.Combine(bin, "Languages.db")));
            TypeEnumerator2.Initialize();

            var ready = new ManualResetEventSlim();
            _ui = new Thread(() =>
            {
                WindowsFormsSynchronizationContext.AutoInstall = false;
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                UiContext.Initialize();
                Application.ThreadException += (s, e) => IXRIRIX.Common.Logging.Logger.Exception(e.Exception);
                Root = Bootstrapper.BuildRootContainer();
                Scope = Root.BeginLifetimeScope("integrator", Bootstrapper.RegisterScoped);
                ready.Set();
                Scope.Resolve<IWindowsApp>().Run();
            }) { IsBackground = true };
            _ui.SetApartmentState(ApartmentState.STA);
            _ui.Start();
            ready.Wait();
            Session = Scope.Resolve<UcSession>();
        }

        // Behind the licence check: the session logged in through the offline SampleProvider, the demo device ready.
        public void SignedIn()
        {
            if (Session.IsLoggedIn)
                return;
            Branding.Load(SignedInBranding);
            Session.Login(new LoginCredentials { Username = "alice", Password = "secret" }, false).Wait();
            App.Until(() => Session.DeviceHub.AllDevices.Any(d => d.IsReady));
        }

        // The signed-in branding with these values (e.g. the profile providers that the login asks).
        public BrandingHub SignedInBrandingWith(IDictionary<string, object> values) => new BrandingHub(new IBranding[] { new DictionaryBranding(values) }.Concat(_resources));

        public Device.Demo.DemoDevice Demo => Session.DeviceHub.AllDevices.OfType<Device.Demo.DemoDevice>().FirstOrDefault();

        // Opens a screen as the program does (the view service, by role) and returns its form.
        public T Open<T>(string role) where T : FormView
        {
            UiContext.Execute(() => Scope.Resolve<IViewService>().NavigateTo(new NavigateOptions(role, null)));
            return Opened<T>();
        }

        // The newest open view of type T.
        public T Opened<T>() where T : FormView
        {
            T view = null;
            App.Until(() => (view = Ui(() => ((WindowsViewService)Scope.Resolve<IViewService>()).OpenedViews.OfType<T>().LastOrDefault(v => !v.IsDisposed))) != null);
            return view;
        }

        // Runs on the UI thread and returns the result.
        public static T Ui<T>(Func<T> func)
        {
            var result = default(T);
            UiContext.Execute(() => result = func());
            return result;
        }

        public void Dispose()
        {
            UiContext.Execute(() => Scope.Resolve<WindowsApp>().End());
            // The UI thread leaves its loop (closing the forms) before the container disposes them here: GDI+ on two threads at
            // once can corrupt Mono's native heap.
            _ui.Join(TimeSpan.FromSeconds(10));
            Scope.Dispose();
            Root.Dispose();
            Directory.Delete(Home, true);
        }
    }

    // The Windows platform with the desktop's browser and message boxes stood in for: the errors it is asked to show are kept.
    public class Desktop : App.BrowserStandIn, IPlatform
    {
        public readonly ConcurrentQueue<string> Errors = new ConcurrentQueue<string>();

        Task IPlatform.ShowError(string title, string message)
        {
            Errors.Enqueue(message);
            return Task.CompletedTask;
        }
    }
}
