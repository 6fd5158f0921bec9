using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain;
using IXRIRIX.Localization;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.X.Views;
using IXRIRIX.Presentation.X.Windows;
using IXRIRIX.Presentation.X.Windows.Views;
using MyWebWindow;

using MyWebWindow.WinformsCef;
using TalraDex;
using TalraDex.Shared;
using Xunit;

namespace Ui.Tests
{
    [CollectionDefinition("Ui")]
    public class UiCollection : ICollectionFixture<UiApp>
    {
    }

    // The program as Program.MainWithOpts and WinApp.RunForever join it: views on the browser-engine stand-in, the view
    // service, WinApp's own message loop (which opens the start view); the branding and login of Domain.Tests' App.
    public sealed class UiApp : IDisposable
    {
        public readonly string Home = Path.Combine(Path.GetTempPath(), "Ui.Tests." + Guid.NewGuid().ToString("N"));
        public readonly Desktop Desktop;
        public readonly Engine Engine = new Engine();
        public IContainer Root;
        public ILifetimeScope Scope;
        public readonly UcSession Session;
        // Set once WinApp's loop has ended (Run returned).
        public readonly ManualResetEventSlim Ended = new ManualResetEventSlim();

        // One UI thread for every UiApp of the process, each app's loop in turn: under Mono every WindowsFormsSynchronizationContext
        // posts to the thread that made the first one.
        private static readonly BlockingCollection<Action> UiWork = new BlockingCollection<Action>();

        static UiApp()
        {
            // Once: a new provider tells every view made so far, those of an ended app too.
            Translator.Initialize(new SqliteTranslatorProvider(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages.db")));
            var ui = new Thread(() => { foreach (var work in UiWork.GetConsumingEnumerable()) work(); }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        // The program's branding (as Program.LoadBranding) for the start screens; behind the login, Domain.Tests' values over it.
        public BrandingHub ProgramBranding, SignedInBranding;

        public UiApp()
        {
            Directory.CreateDirectory(Home);
            UcEnvironment.SystemAppDataPath = Home;
            UcEnvironment.WithDemoDevice = true;
            UcEnvironment.IsMemoryCache = true;
            UcEnvironment.IsX = true;
            Platform.Initialize(Desktop = new Desktop());
            Platform.Current.InitializeEncryptionKey(null);
            Preferences.Initialize(new JsonFilePreferences(Path.Combine(Home, "settings.json")));
            // As Program.LoadBranding: the program's resource brandings, after the test's values.
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            BrandingValueConverter.Current = IXRIRIX.Presentation.X.Misc.XBrandingConverter.Default;
            var resources = new[] { "X.", "Windows.", "" }.Select(s => (IBranding)new OptimizedResourceBranding(Path.Combine(bin, $"UC.Static.{s}Resources.resources"))).ToArray();
            ProgramBranding = new BrandingHub(resources);
            // The configuration provider is the one the program's branding names.
            var signedIn = new Dictionary<string, object>(App.BrandingValues);
            signedIn.Remove("ProviderConfigurationString");
            SignedInBranding = new BrandingHub(new IBranding[] { new DictionaryBranding(signedIn) }.Concat(resources));
            Branding.Load(ProgramBranding);
            AreaProvider.Initialize(new SqliteAreaProvider(Path.Combine(bin, "Areas.db")));
            TypeEnumerator2.Initialize();
            MyWebWindow.Native.Platform.Initialize(Engine);
            IXRIRIX.Common.X.Resources.AddToPipeline(ResourceLocator.Pipeline);
            IXRIRIX.Presentation.X.Resources.AddToPipeline(ResourceLocator.Pipeline);

            var ready = new ManualResetEventSlim();
            UiWork.Add(() =>
            {
                System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
                SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
                UiContext.Initialize();
                System.Windows.Forms.Application.ThreadException += (s, e) => IXRIRIX.Common.Logging.Logger.Exception(e.Exception);
                Root = Bootstrapper.BuildRootContainer();
                Scope = Root.BeginLifetimeScope(Bootstrapper.LifetimeScope, builder =>
                {
                    Bootstrapper.RegisterScoped(builder);
                    builder.RegisterType<WindowsTrayView>().AsSelf().Named<IView>("ViewRole.Main").ExternallyOwned();
                    builder.RegisterType<WindowsNotificationView>().AsSelf().Named<IView>("ViewRole.Notification").ExternallyOwned();
                    builder.RegisterType<WindowsPresenceView>().AsSelf().Named<IView>("ViewRole.Presence").ExternallyOwned();
                    builder.RegisterType<WindowsXViewService>().As<IViewService>().SingleInstance();
                    builder.RegisterType<WinApp>().AsSelf().AsImplementedInterfaces().SingleInstance();
                });
                ready.Set();
                Scope.Resolve<WinApp>().Run();
                // A send that comes after the loop (a CRM search's late answer to the tray's call history) runs where it comes:
                // under Mono it would wait for ever on the ended loop, and the test domain never unloaded.
                // One that came while the loop ended is answered here.
                SynchronizationContext.SetSynchronizationContext(null);
                UiContext.Initialize();
                System.Windows.Forms.Application.DoEvents();
                Ended.Set();
            });
            ready.Wait();

            Session = Scope.Resolve<UcSession>();
        }

        // Where the screens behind the login begin: the session logged in through the offline SampleProvider, the demo device ready.
        public void SignedIn()
        {
            if (Session.IsLoggedIn)
                return;
            Branding.Load(SignedInBranding);
            Session.Login(new LoginCredentials { Username = "alice", Password = "secret" }, false).Wait();
            App.Until(() => Session.DeviceHub.AllDevices.Any(d => d.IsReady));
        }

        // Opens a screen as the program does (the view service, by role and state) and waits for its page.
        public T Open<T>(string role, StateObject state = null) where T : BaseView
        {
            UiContext.Execute(() => Scope.Resolve<IViewService>().NavigateTo(new NavigateOptions(role, null) { State = state }));
            return Loaded<T>();
        }

        // The newest view (or other web window) of type T, once its page has loaded.
        public T Loaded<T>() where T : WebWindow
        {
            T view = null;
            App.Until(() =>
            {
                WebWindow[] made;
                lock (Engine.Views)
                    made = Engine.Views.ToArray();
                view = made.Concat(OpenedViews()).OfType<T>().LastOrDefault(v => (v.NativeWebWindow as System.Windows.Forms.Form)?.IsDisposed == false);
                return view != null && view.IsLoaded;
            });
            return view;
        }

        // The views the view service keeps open; the tray makes its own window, not through the engine.
        private WebWindow[] OpenedViews()
        {
            WebWindow[] views = null;
            UiContext.Execute(() => views = ((IEnumerable<BaseView>)typeof(WindowsXViewService).GetField("_openedForms", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(Scope.Resolve<IViewService>())).ToArray<WebWindow>());
            return views;
        }

        // Runs a script in the view's page (jsdom) and returns its result as text.
        public static string Js(WebWindow view, string script) => ((CefBrowserControl)view.NativeWebWindow.Browser).EvaluateJavaScript(script);

        public static string Text(WebWindow view) => Js(view, "document.body.textContent");

        public void Dispose()
        {
            if (!Ended.IsSet)
                UiContext.Execute(() => Scope.Resolve<WinApp>().End());
            // The domain's unload must not stop the UI thread before it has left the loop (a late send would then wait for ever).
            Ended.Wait(TimeSpan.FromSeconds(10));
            Scope.Dispose();
            Root.Dispose();
            // As Program's end: the views platform's teardown.
            MyWebWindow.Native.Platform.Current?.Destroy();
            Directory.Delete(Home, true);
        }
    }

    // The Windows platform with the desktop's browser, message boxes and installer stood in for: what they are asked is kept.
    public class Desktop : App.BrowserStandIn, IXRIRIX.Common.Platform.IPlatform
    {
        public readonly ConcurrentQueue<string> Errors = new ConcurrentQueue<string>();
        public readonly ConcurrentQueue<IXRIRIX.Common.Application.VersionResult> Installed = new ConcurrentQueue<IXRIRIX.Common.Application.VersionResult>();

        void IXRIRIX.Common.Platform.IPlatform.InstallUpdates(IXRIRIX.Common.Application.VersionResult version) => Installed.Enqueue(version);

        Task IXRIRIX.Common.Platform.IPlatform.ShowError(string title, string message)
        {
            Errors.Enqueue(message);
            return Task.CompletedTask;
        }
    }

    // The program's views platform (IXRIRIX.Presentation.X.Windows) that keeps each web window it makes a window for.
    public class Engine : XWindowsPlatform
    {
        public readonly List<WebWindow> Views = new List<WebWindow>();

        public override MyWebWindow.Native.INativeWebWindow CreateWindow(object state, MyWebWindow.Native.NativeWindowConfiguration cfg)
        {
            lock (Views)
                Views.Add((WebWindow)state);
            return base.CreateWindow(state, cfg);
        }
    }
}
