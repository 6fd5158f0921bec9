/*
 * Starts the Mac desktop app. It sets the data and log folders, platform, preferences, branding
 * and logging, then parses the command line. From there it either runs a short post-install pass
 * that registers protocol handlers and quits, or builds an Autofac root container and runs the
 * Cocoa event loop. AppDelegate reads protocol-handler launch data, installs global exception
 * loggers and hands control to MacApp, which builds a fresh "integrator" lifetime scope for each
 * run or soft restart and opens the startup view. MacViewService decides whether to reuse or
 * create each view, tracks open views, restores and saves their visual state, and closes the old
 * root view when a new root opens.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using AppKit;
using Autofac;
using Foundation;
using TalraDex.Shared;
using MyWebWindow;
using MyWebWindow.Mac;
using MyWebWindow.Native;
using ObjCRuntime;
using ValteRel;
using ValteRel.Mac;
using IXRIRIX.Analytics.AppCenter;
using IXRIRIX.Common;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Mac;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Networking.SocketIo;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Utils;
using IXRIRIX.Common.X.Application;
using IXRIRIX.Common.X.OAuth;
using IXRIRIX.Extensibility.WebServer.Embedio;
using IXRIRIX.Graphics.Skia;
using IXRIRIX.Localization;
using IXRIRIX.Presentation;
using IXRIRIX.Presentation.Controls;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.X.Mac.Controls;
using IXRIRIX.Presentation.X.Mac.Views;
using IXRIRIX.Presentation.X.Views;


namespace TalraDexMac
{
    static class MainClass
    {
        /// <summary>
        /// Called from Main's finally block and from both delegates' WillTerminate handlers. The
        /// trace message is written before the flush so that it still reaches the targets.
        /// </summary>
        static void DestroyLogs()
        {
            Logger.Trace("Terminating the logs gracefully");
            Logger.FlushAllTargets();
            Logger.DiposeAndClearAllTargets();
            DataLogger.DisposeAndClearAllTargets();
			Serilog.Log.CloseAndFlush();
        }

        static int Main(string[] args)
        {
            UcEnvironment.IsX = true;

            // On macOS the Personal folder is the user's home directory, so program data and app
            // data both resolve to ~/Library/Application Support and logs to ~/Library/Logs.
            var appDataDir = Path.GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library", "Application Support"));
            UcEnvironment.SystemProgramDataPath = appDataDir;
            UcEnvironment.SystemAppDataPath = appDataDir;
            UcEnvironment.SystemLogsPath = Path.GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library", "Logs"));

            // Order matters: Platform must exist before Preferences, because the settings path
            // comes from Platform.Current.IntegratorAppDataFolder, and the log targets below need
            // IntegratorLogsFolder.
            NSApplication.Init();
            IXRIRIX.Common.Platform.Platform.Initialize(MacPlatform.Default);
            Preferences.Initialize(new JsonFilePreferences(Path.Combine(IXRIRIX.Common.Platform.Platform.Current.IntegratorAppDataFolder, "settings.json")));
            LoadBranding();

            // The log file is named after the local start time in ddMMyyyy_HHmmss form, so each
            // launch gets its own file unless two launches start within the same second.
            Logger.AddTarget(new PreferencesLoggerTarget(new SerilogTarget(Path.Combine(IXRIRIX.Common.Platform.Platform.Current.IntegratorLogsFolder, string.Format("{0:ddMMyyyy_HHmmss}.log", DateTime.Now)))));
            DataLogger.AddTarget(new PreferencesLoggerTarget(new DataFileLoggerTarget(IXRIRIX.Common.Platform.Platform.Current.IntegratorLogsFolder)));

            Logger.Info("Application started: " + Environment.CommandLine);
            Logger.Info("Temp folder: " + IXRIRIX.Common.Platform.Platform.Current.IntegratorTempFolder);
            Logger.Info("App data folder: " + IXRIRIX.Common.Platform.Platform.Current.IntegratorAppDataFolder);
            Logger.Info("Program data folder: " + IXRIRIX.Common.Platform.Platform.Current.IntegratorProgramDataFolder);
            Logger.Info("Logs folder: " + IXRIRIX.Common.Platform.Platform.Current.IntegratorLogsFolder);
			// Guards the finally block so the native web-window platform is destroyed only after
			// it was initialized.
			var initialized = false;

			try {
				var postInstall = false;

				// Options ending in '=' require a value, and a missing value raises
				// OptionException, which is handled below; the others are plain flags. Arguments
				// that Parse does not recognize are returned by it and ignored here.
				var options = new Mono.Options.OptionSet { 
					{ "nocloudconfig", "No cloud config", n => UcEnvironment.NoCloudConfig = true }, 
					{ "user=", "Partner user", u => UcEnvironment.PartnerUser = u }, 
					{ "tel=", "Partner tel", t => UcEnvironment.PartnerTel = t },
					{ "accesscode=", "Access code", h => UcEnvironment.ProductCodeOverride = h },
					{ "postinstall", "Performs postinstall logic", p => postInstall = true },
					{ "verbose", "Diagnostics logs", n => UcEnvironment.Verbose = true }
				};
				options.Parse(args);

				// Post-install returns before graphics and web-window setup, so initialized stays
				// false and the finally block only destroys the logs.
				if (postInstall)
					return PostInstall();

				if (UcEnvironment.Verbose) {
					// In verbose mode browser JavaScript logs go to a new timestamped subfolder
					// under Logs/Browser for each launch.
					MacBrowser.LogJavaScriptDir = Path.Combine(IXRIRIX.Common.Platform.Platform.Current.IntegratorLogsFolder, "Browser", DateTime.Now.ToString("ddMMyyyy_HHmmss"));
					MacBrowser.TryCatchEval = true;
				}
				GraphicsEngine.Initialize(new SkiaGraphics(null));
				MyWebWindow.Native.Platform.Initialize(new IXRIRIX.Presentation.X.Mac.XMacPlatform());
				IXRIRIX.Common.X.Resources.AddToPipeline(ResourceLocator.Pipeline);
				IXRIRIX.Presentation.X.Resources.AddToPipeline(ResourceLocator.Pipeline);

				// Set just before Run, so an exception thrown inside Run still leads to
				// Platform.Current.Destroy in the finally block.
				initialized = true;
				return Run();
			} catch (Mono.Options.OptionException ex) {
				// A malformed command line is reported in a dialog; any other failure is only
				// logged. Both return -1.
				IXRIRIX.Common.Platform.Platform.Current.ShowError("Bad command line", ex.Message);
				return -1;
			} catch (Exception ex) {
				Logger.Exception(ex);
				return -1;
			} finally {
				if (initialized) {
					MyWebWindow.Native.Platform.Current.Destroy();
				}
				DestroyLogs();
			}
        }

        /// <summary>
        /// WillFinishLaunching registers the protocol handlers and DidFinishLaunching terminates
        /// straight away, so the post-install run shows no UI. A registration exception is logged
        /// and swallowed so that termination still happens.
        /// </summary>
        [Register("PostInstallDelegate")]
        public class PostInstallDelegate : NSApplicationDelegate
        {
            public override void DidFinishLaunching(NSNotification notification)
            {
                NSApplication.SharedApplication.Terminate(null);
            }

            public override void WillFinishLaunching(NSNotification notification)
            {
                Logger.Info("Registering protocol handlers (postinstall)...");
                try
                {
                    ProtocolHandler.Create();
                    Logger.Info("Registering protocol handlers (postinstall)... Done!");
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                }
            }

            public override void WillTerminate(NSNotification notification)
            {
                DestroyLogs();
            }
        }

        /// <summary>
        /// app.Run blocks until the delegate terminates the application.
        /// </summary>
        private static int PostInstall()
        {
            var app = NSApplication.SharedApplication;
            app.Delegate = new PostInstallDelegate();
            app.Run();
            return 0;
        }

        /// <summary>
        /// Recomputed on every access from the main bundle path, giving
        /// &lt;bundle&gt;/Contents/Resources.
        /// </summary>
        static string ResourcesPath => Path.GetFullPath(Path.Combine(NSBundle.MainBundle.BundlePath, "Contents", "Resources"));

        /// <summary>
        /// Builds one branding per resource file, in the listed order, adds an
        /// ApplicationInfoBranding from application.info when that file has content, and loads all
        /// of them through a hub created with the "Mac" prefix.
        /// </summary>
        static void LoadBranding()
        {
            var brandings = new List<IBranding>();
            var resources = new List<string>
            {
				Path.Combine(ResourcesPath, "UC.Static.X.Resources.resources"),
				Path.Combine(ResourcesPath, "UC.Static.Windows.Resources.resources"),
                Path.Combine(ResourcesPath, "UC.Static.Resources.resources")
			};
            brandings.AddRange(resources.Select(s => new OptimizedResourceBranding(s)).Cast<IBranding>());

            var applicationInfoData = FileUtils.ReadAllTextIfExists(Path.Combine(ResourcesPath, "application.info"));
            // A missing or empty application.info file simply adds no application branding.
            if (!applicationInfoData.IsNullOrEmpty())
            {
                var applicationBranding = ApplicationInfoBranding.LoadFromString(applicationInfoData);
                brandings.Add(applicationBranding);
            }

            Branding.Load(new PrefixedBrandingHub("Mac", brandings));
        }

        /// <summary>
        /// Installs the process-wide services (analytics, area and translation databases, HTTP,
        /// socket.io, OAuth and ValteRel factories) before the container is built. The root
        /// container registers EmbedioWebServer as a single shared instance.
        /// </summary>
        static int Run()
        {
            TypeEnumerator.Initialize();

			Analyst.Initialize(new PrefixedAnalyticsEngine(new PreferencesAnalyticsEngine(new AppCenterAnalyticsEngine("<appcenter-app-secret>"))));
            AreaProvider.Initialize(new SqliteAreaProvider(Path.Combine(ResourcesPath, "Areas.db")));
            Translator.Initialize(new SqliteTranslatorProvider(Path.Combine(ResourcesPath, "Languages.db")));

            // The version checker is installed only when no debugger is attached.
            if (!Debugger.IsAttached)
            {
                VersionCheckerService.Default = new XVersionCheckerService();
            }
            HttpClientFactory.Default = new PreferencesHttpClientFactory();
            SocketIoFactory.Default = new PreferencesSocketIoFactory(new MacFriendlySocketIoFactory());
            OAuthProvider.Initialize(new XOAuthProvider());
            ValteRelLibFactory.Initialize(new MacValteRelLibFactory());

            // The autorelease pool and the root container are both disposed once app.Run returns.
            using (new NSAutoreleasePool())
            using (var container = Bootstrapper.BuildRootContainer(root =>
            {
                root.Register<EmbedioWebServer>(context => EmbedioWebServer.FromBranding()).AsImplementedInterfaces().SingleInstance();
            }))
            {
                var app = NSApplication.SharedApplication;
                // MacApp receives a factory, not a scope. Each call begins a new child
                // "integrator" scope with the Mac views registered under their role names. Views
                // are ExternallyOwned, so disposing the scope does not dispose them; the view
                // service and EventRaisingApplication are single instances within each scope.
                app.Delegate = new AppDelegate(new MacApp(() => container.BeginLifetimeScope("integrator", builder =>
                {
                    Bootstrapper.RegisterScoped(builder);
                    builder.RegisterType<MacTrayView>().AsSelf().Named<IView>("ViewRole.Main").ExternallyOwned();
                    builder.RegisterType<MacNotificationView>().AsSelf().Named<IView>("ViewRole.Notification").ExternallyOwned();
					builder.RegisterType<MacPresenceView>().AsSelf().Named<IView>("ViewRole.Presence").ExternallyOwned();
					builder.RegisterType<MacPeerInfoView>().AsSelf().Named<IView>("ViewRole.PeerInfo").ExternallyOwned();
					builder.RegisterType<MacViewService>().As<IViewService>().SingleInstance();
                    builder.RegisterType<EventRaisingApplication>().AsSelf().AsImplementedInterfaces().SingleInstance();
                })));
                app.Run();
            }

            return 0;
        }

        [Register("AppDelegate")]
        public class AppDelegate : NSApplicationDelegate
        {
            private readonly MacApp _app;
            /// <summary>
            /// Assigned in WillFinishLaunching, which Cocoa calls before DidFinishLaunching reads
            /// it.
            /// </summary>
            private ProtocolHandler _protocolHandler;

            public AppDelegate(MacApp app)
            {
                this._app = app;
            }

            /// <summary>
            /// Handles an optional protocol-handler launch, subscribes the global exception
            /// loggers, then starts MacApp. The handlers are attached before _app.Run so that
            /// errors during startup are logged.
            /// </summary>
            public override void DidFinishLaunching(NSNotification notification)
            {
                if (_protocolHandler.IsParsed)
                {
                    Logger.Info("Started from protocol handler: " + _protocolHandler.Raw);

                    if (_protocolHandler.IsCallTo)
                    {
                        Logger.Warning("CallTo protocol handler is only available for running application. Terminating.");
                        // Kill ends the process at once, so neither WillTerminate nor Main's
                        // finally block runs for this path.
                        global::System.Diagnostics.Process.GetCurrentProcess().Kill();
                        return;
                    }

                    // These assignments happen after Main parsed the command line, so values from
                    // the protocol handler replace the user, tel and access code given as options.
                    UcEnvironment.PartnerUser = _protocolHandler.User;
                    UcEnvironment.PartnerTel = _protocolHandler.Tel;
                    UcEnvironment.ProductCodeOverride = _protocolHandler.AccessCode;
                }

                AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
                {
                    var ex = e.ExceptionObject as Exception;
                    if (ex != null)
                    {
                        Logger.Exception(ex);
                    }
                };
                Runtime.MarshalManagedException += (sender, e) =>
                {
                    Logger.Exception(e.Exception);
                    if (UcEnvironment.Verbose)
                    {
                        // Each exception overwrites the same file, so only the latest managed
                        // exception is kept on disk.
                        File.WriteAllText(Path.Combine(IXRIRIX.Common.Platform.Platform.Current.IntegratorLogsFolder, "runtime_managed.err"), e.Exception.ToString());
                    }
                };
                Runtime.MarshalObjectiveCException += (sender, e) =>
                {
                    Logger.Error("ObjCRuntime", e.Exception.ToString());
                    if (UcEnvironment.Verbose)
                    {
                        // As with the managed case, only the most recent Objective-C exception is
                        // kept in runtime_objc.err.
                        File.WriteAllText(Path.Combine(IXRIRIX.Common.Platform.Platform.Current.IntegratorLogsFolder, "runtime_objc.err"), e.Exception.ToString());
                    }
                };
                TaskScheduler.UnobservedTaskException += (sender, e) =>
                {
                    // SetObserved stops the unobserved exception from escalating, and returning
                    // true from Handle marks every inner exception as handled after it is logged.
                    e.SetObserved();
                    e.Exception.Handle(ex =>
                    {
                        Logger.Exception(ex);
                        return true;
                    });
                };

                _app.Run();
            }

            public override void WillFinishLaunching(NSNotification notification)
            {
                _protocolHandler = ProtocolHandler.Create();
            }

            /// <summary>
            /// Returning false keeps the application running with no windows open.
            /// </summary>
            public override bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender)
            {
                return false;
            }

            public override void WillTerminate(NSNotification notification)
            {
                DestroyLogs();
            }
        }
    }

    /// <summary>
    /// Run builds a new scope, resolves its EventRaisingApplication, wires the end and soft-restart
    /// callbacks, and navigates to the startup view role. A soft restart calls Run again, and the
    /// previous scope is disposed only after the new one has shown its first view.
    /// </summary>
    public class MacApp
    {
        private readonly Func<ILifetimeScope> _scopeBuilder;
        private ILifetimeScope _scope;
        private EventRaisingApplication _app;

        public MacApp(Func<ILifetimeScope> scopeBuilder)
        {
            _scopeBuilder = scopeBuilder;
        }

        public void Run()
        {
            if (UcEnvironment.IsFirstRestart)
            {
                UcEnvironment.LoadDiscoveredBranding();
            }

            var oldScope = _scope;
            _scope = this._scopeBuilder();
            _app = _scope.Resolve<EventRaisingApplication>();
            _app.OnEnd = OnEnd;
            _app.OnSoftRestart = OnSoftRestart;

            var startupViewRole = AppStarter.PickStartupViewRole();
            _scope.Resolve<IViewService>().NavigateTo(new NavigateOptions(startupViewRole, null));

            // Disposing the old scope also disposes its MacViewService, because Autofac disposes
            // IDisposable components it created. That service's Dispose closes the old scope's
            // windows.
            oldScope?.Dispose();
        }

        private void OnSoftRestart()
        {
            Run();
        }

        private void OnEnd()
        {
            // Termination is routed through UiContext.Execute rather than called directly from the
            // callback.
            UiContext.Execute(() =>
            {
                NSApplication.SharedApplication.Terminate(null);
            });
        }
    }

    /// <summary>
    /// Keeps the set of open views and chooses between reusing and creating a view according to its
    /// ViewBehaviourAttribute. It also loads and saves visual state for restorable views and keeps
    /// at most one root view open by closing the previous root after the new one is set up.
    /// </summary>
    public class MacViewService : IViewService, IDisposable
    {
        private readonly IViewFactory _viewFactory;
        /// <summary>
        /// While CreateView runs, these hold the type and state being created, so a nested
        /// NavigateTo for the same type or state returns early instead of creating a duplicate.
        /// </summary>
        private Type _pendingViewType = null;
        private StateObject _pendingStateObject = null;
        private readonly HashSet<IView> _openedForms = new HashSet<IView>();
        private readonly ViewPersistence _viewPersistence = ViewPersistence.FromPreferences();

        public MacViewService(IViewFactory viewFactory)
        {
            _viewFactory = viewFactory;
        }

        public void Restore(object context)
        {
            _viewPersistence.Restore(this, context);
        }

        public void NavigateTo(NavigateOptions options)
        {
            // A non-empty role takes precedence; the explicit ViewType is used only when the role
            // is null or empty.
            var viewType = options.ViewRole.IsNullOrEmpty() ? options.ViewType : _viewFactory.GetViewTypeByRole(options.ViewRole);
            var state = options.State;
            // A view type with no attribute is treated as one instance per application that is
            // shown on navigation.
            var attr = (ViewBehaviourAttribute)viewType.GetCustomAttribute(typeof(ViewBehaviourAttribute)) ?? new ViewBehaviourAttribute(ViewCreationMethod.OncePerApplication) { ShowOnNavigate = true };
            var needToInitializeView = false;
            IView navigateToView = null;
            IView closeRootView = null;

            // Creation methods not listed here leave navigateToView null, so a new view is created
            // on every call.
            switch (attr.ViewCreationMethod)
            {
                case ViewCreationMethod.OncePerApplication:
                {
                    if (_pendingViewType != null && viewType == _pendingViewType)
                    {
                        return;
                    }
                    // Reuses the first open view of this type or of any subclass, since
                    // IsInstanceOfType also matches derived types.
                    navigateToView = _openedForms.FirstOrDefault(viewType.IsInstanceOfType);
                    break;
                }
                case ViewCreationMethod.OncePerObject:
                {
                    // A per-object view needs a state to identify it, so navigation with null
                    // state does nothing.
                    if (state == null)
                    {
                        return;
                    }
                    if (_pendingStateObject != null && state.Equals(_pendingStateObject))
                    {
                        return;
                    }
                    // Matching uses Equals, so two different state instances that compare equal
                    // share one view.
                    navigateToView = _openedForms.Where(w => w.State != null).FirstOrDefault(w => w.State != null && w.State.Equals(state));
                    break;
                }
            }

            if (navigateToView == null)
            {
                _pendingViewType = viewType;
                _pendingStateObject = state;

                navigateToView = _viewFactory.CreateView(viewType);
                navigateToView.State = state;
                if (navigateToView is BaseView nb)
                {
                    // Gone removes the view from the open set and saves its final visual state, as
                    // handled in NavigateToView_Gone.
                    nb.Gone += NavigateToView_Gone;
                }
                needToInitializeView = true;

                _pendingViewType = null;
                _pendingStateObject = null;

                // The previous root is looked up before the new view is added, so the new root is
                // not picked up; it is closed at the end of this method.
                if (navigateToView.IsRoot)
                {
                    closeRootView = _openedForms.FirstOrDefault(f => f.IsRoot);
                }

                _openedForms.Add(navigateToView);
            }
            else
            {
                // A reused view receives the new state, which may be null for a per-application
                // view.
                navigateToView.State = state;
            }

            // A new view is shown only when ShowOnNavigate is set, while a reused view is always
            // shown (force is true). Views that are not BaseView are never shown here.
            void show(bool force = false)
            {
                if (attr.ShowOnNavigate | force)
                {
                    if (navigateToView is BaseView bw)
                    {
                        bw.Show();
                    }
                }
            }
            if (needToInitializeView)
            {
                if (attr.Restorable)
                {
                    if (navigateToView is BaseView nw)
                    {
                        // Unsubscribing before subscribing keeps exactly one VisualStateChanged
                        // handler. Saved state is applied before the view is shown, and the whole
                        // step waits for Loaded if the view is not loaded yet.
                        void vsiChanged()
                        {
                            nw.VisualStateChanged -= View_VisualStateChanged;
                            nw.VisualStateChanged += View_VisualStateChanged;
                            _viewPersistence.LoadVisualState(navigateToView);
                            show();
                        }

                        if (nw.IsLoaded)
                        {
                            vsiChanged();
                        }
                        else
                        {
                            nw.Loaded += (sender, args) => vsiChanged();
                        }
                    }
                    else
                    {
                        _viewPersistence.LoadVisualState(navigateToView);
                        show();
                    }
                }
                else
                {
                    show();
                }
            }
            else
            {
                show(true);
            }

            if (!options.CustomTitle.IsNullOrEmpty())
            {
                navigateToView.Title = options.CustomTitle;
            }

            // The old root is closed last, after the new root has been created, added and possibly
            // shown.
            if (closeRootView is BaseView b)
            {
                b.Close();
            }
        }

        private void View_VisualStateChanged(object sender, EventArgs e)
        {
            var window = (BaseView)sender;
            _viewPersistence.SaveVisualState(window);
        }

        /// <summary>
        /// Unhooks both handlers so a closed view is never saved again, removes it from the open
        /// set, and calls SaveVisualState with remove set to true.
        /// </summary>
        private void NavigateToView_Gone(object sender, EventArgs e)
        {
            var window = (BaseView)sender;
            window.Gone -= this.NavigateToView_Gone;
            _openedForms.Remove(window);
            var ivw = (IView)window;
            ivw.VisualStateChanged -= this.View_VisualStateChanged;
            _viewPersistence.SaveVisualState(ivw, remove: true);
        }

        /// <summary>
        /// Gone is unhooked before each Close, so closing does not remove entries or save state
        /// through NavigateToView_Gone. The loop runs over a copied list, and _openedForms itself
        /// is not cleared.
        /// </summary>
        public void Dispose()
        {
            var forms = _openedForms.OfType<BaseView>().ToList();
            foreach (var window in forms)
            {
                window.Gone -= NavigateToView_Gone;
                window.Close();
                (window as IDisposable)?.Dispose();
            }
        }
    }
}
