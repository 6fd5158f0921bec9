/*
 * Entry point for the macOS build: it sets up folder paths, the platform, preferences, branding
 * and logging, then parses command-line options and either runs a one-shot post-install pass or
 * starts the full application. Both paths hand control to AppKit through an NSApplicationDelegate
 * whose launch callbacks do the remaining work. Log teardown is shared by several exit hooks and
 * guarded so it runs once. In the normal path Run fills static service singletons and builds an
 * Autofac root container, and the delegate's MacApp opens a per-run "integrator" scope in which
 * the views and services are registered.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Helpers;
using System.Collections.Generic;
using TalraDex.Shared;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Graphics.Skia;
using MyWebWindow.Native;
using IXRIRIX.Presentation.X.Mac;
using IXRIRIX.Common.X;
using IXRIRIX.Presentation.X;
using MyWebWindow;
using Foundation;
using CoreServices;
using AppKit;
using System.Threading;
using Autofac;
using Serilog;
using CommandLine;
using IXRIRIX.Common.Presentation;
using MyWebWindow.Mac;
using System;
using System.IO;
using ObjCRuntime;
using IXRIRIX.Common.Utils;
using System.Linq;
using IXRIRIX.Common.Mac;
using IXRIRIX.Extensibility.WebServer.Embedio;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Analytics.AppCenter;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Networking.SocketIo;
using IXRIRIX.Presentation.X.Mac.Views;
using IXRIRIX.Localization;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.X.OAuth;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.Services;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Common.X.Application;
using IXRIRIX.Common.Extensions;
using ValteRel;
using ValteRel.Mac;
using Platform = IXRIRIX.Common.Platform.Platform;

namespace TalraDexMac
{
    internal static class MainClass
    {
        /// <summary>
        /// Set to 1 by the first DestroyLogs call; 0 means the logs are still open.
        /// </summary>
        private static int _destroyLogsOnce;

        private static void DestroyLogs()
        {
            // Several exit hooks (process exit, unloading, Ctrl+C, WillTerminate, Main's finally)
            // all call this, so the atomic swap lets only the first caller flush and dispose
            // targets, and later calls return at once instead of touching disposed loggers.
            if (Interlocked.Exchange(ref _destroyLogsOnce, 1) != 0)
                return;

            BaseIpcHelper.PrintToStdOut("EXIT - Closing the application.");
            Logger.Trace("Terminating the logs gracefully");

            // Targets are flushed before being disposed so buffered entries are written first;
            // Serilog's static log is closed last.
            Logger.FlushAllTargets();
            Logger.DiposeAndClearAllTargets();
            DataLogger.DisposeAndClearAllTargets();
            Log.CloseAndFlush();
        }

        private static int ExitNow(int exitCode)
        {
            // Environment.Exit sits in finally so the process ends with the given code even if
            // destroying the native platform or the logs throws.
            try
            {
                MyWebWindow.Native.Platform.Current?.Destroy();
                DestroyLogs();
            }
            finally
            {
                Environment.Exit(exitCode);
            }

            return exitCode;
        }

        private static int Main(string[] args)
        {
            // Hooks are attached before anything else so the logs are torn down on every way the
            // process can end, including Ctrl+C.
            AppDomain.CurrentDomain.ProcessExit += (_, _) => { DestroyLogs(); };
            System.Runtime.Loader.AssemblyLoadContext.Default.Unloading += _ => { DestroyLogs(); };
            Console.CancelKeyPress += (_, _) => { DestroyLogs(); };

            UcEnvironment.IsX = true;
            // MyDocuments/../Library/Application Support resolves, for example, ~/Documents to
            // ~/Library/Application Support; program data and user app data share this one folder.
            var systemAppData = Path.GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library", "Application Support"));
            UcEnvironment.SystemProgramDataPath = systemAppData;
            UcEnvironment.SystemAppDataPath = systemAppData;
            UcEnvironment.SystemLogsPath = Path.GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library", "Logs"));

            NSApplication.Init();

            Platform.Initialize(MacPlatform.Default);
            Platform.Current.InitializeEncryptionKey();

            // Default settings location can be overriden here.
            Preferences.Initialize(new JsonFilePreferences(Path.Combine(Platform.Current.IntegratorAppDataFolder, "settings.json")));

            LoadBranding();

            // Each start gets its own log file named by day-month-year_hour-minute-second, so runs
            // never append to each other.
            Logger.AddTarget(new PreferencesLoggerTarget(new SerilogTarget(Path.Combine(Platform.Current.IntegratorLogsFolder, $"{DateTime.Now:ddMMyyyy_HHmmss}.log"))));
            DataLogger.AddTarget(new PreferencesLoggerTarget(new DataFileLoggerTarget(Platform.Current.IntegratorLogsFolder)));
            Logger.Info($"Application started: {Environment.CommandLine}");
            Logger.Info($"Temp folder: {Platform.Current.IntegratorTempFolder}");
            Logger.Info($"App data folder: {Platform.Current.IntegratorAppDataFolder}");
            Logger.Info($"Program data folder: {Platform.Current.IntegratorProgramDataFolder}");
            Logger.Info($"Logs folder: {Platform.Current.IntegratorLogsFolder}");

            try
            {
                // A parse failure maps to exit code 1, an exception to -1; either way the finally
                // block destroys the native platform and closes the logs.
                return Parser.Default.ParseArguments<Options>(args).MapResult(MainWithOpts, err => 1);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                return -1;
            }
            finally
            {
                MyWebWindow.Native.Platform.Current?.Destroy();
                DestroyLogs();
            }
        }

        private static int MainWithOpts(Options opts)
        {
            if (opts.ArgStandardStream == true)
            {
                // With the standard-stream flag, the real options are read asynchronously from
                // standard input and replace the parsed ones; the call blocks until they arrive.
                var task = StandardStreamIpcHelper.HandlerAsync(opts);
                opts = task.GetAwaiter().GetResult();

                if (opts == null)
                {
                    Logger.Error("No options received on standard input (timeout or error).");
                    BaseIpcHelper.PrintToStdOut("ERR - Closing the application.");

                    // ExitNow ends the process itself, so Main's finally does not run on this
                    // path; the logs are closed inside ExitNow instead.
                    return ExitNow(1);
                }

                BaseIpcHelper.PrintToStdOut("OK - Options received, attempting to start the application.");
            }

            if (opts.PostInstall)
            {
                return PostInstall();
            }
            else
            {
                // Option values are copied into the shared environment before Run, so services
                // created later read them from there.
                UcEnvironment.NoCloudConfig = opts.NoCloudConfig;
                UcEnvironment.VersionOverride = opts.Version;
                UcEnvironment.PartnerUser = opts.PartnerUser;
                UcEnvironment.PartnerTel = opts.PartnerTel;
                UcEnvironment.ProductCodeOverride = opts.AccessCode;
                UcEnvironment.Verbose = opts.Verbose;

                MacBrowser.DevTools = opts.DevTools;

                if (UcEnvironment.Verbose == true)
                {
                    // With verbose on, browser JavaScript logs go to a Browser subfolder named
                    // after this start time.
                    MacBrowser.LogJavaScriptDir = Path.Combine(Platform.Current.IntegratorLogsFolder, "Browser", DateTime.Now.ToString("ddMMyyyy_HHmmss"));
                    MacBrowser.TryCatchEval = true;
                }

                GraphicsEngine.Initialize(new SkiaGraphics());

                // The graphics engine and native window platform are set before the resource
                // pipelines are filled and before Run builds the container.
                MyWebWindow.Native.Platform.Initialize(new XMacPlatform());
                IXRIRIX.Common.X.Resources.AddToPipeline(ResourceLocator.Pipeline);
                IXRIRIX.Presentation.X.Resources.AddToPipeline(ResourceLocator.Pipeline);

                return Run();
            }
        }

        /// <summary>
        /// Runs the post-install work inside an AppKit launch cycle: protocol handlers are
        /// registered while launching, SSL is enabled once launch has finished, and then the
        /// application terminates itself.
        /// </summary>
        [Register("PostInstallDelegate")]
        public class PostInstallDelegate : NSApplicationDelegate
        {
            public override void DidFinishLaunching(NSNotification notification)
            {
                Logger.Info("Enabling SSL certificates (PostInstall)...");
                // Failures are only logged, so termination below always happens and post-install
                // never leaves the app running.
                try
                {
                    Platform.Current.EnableSsl(-1, true).GetAwaiter().GetResult();

                    Logger.Info("Enabling SSL certificates (PostInstall)... Done!");
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                }

                Logger.Info("PostInstall completed. Terminating the application.");
                NSApplication.SharedApplication.Terminate(null);
            }

            public override void WillFinishLaunching(NSNotification notification)
            {
                Logger.Info("Registering protocol handlers (PostInstall)...");
                try
                {
                    ProtocolHandler.Create();
                    Logger.Info("Registering protocol handlers (PostInstall)... Done!");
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

        [Register("AppDelegate")]
        public class AppDelegate : NSApplicationDelegate
        {
            private readonly MacApp _app;
            private ProtocolHandler _protocolHandler;

            /// <summary>
            /// The app is kept and only run after launch finishes and the protocol handler result
            /// has been read.
            /// </summary>
            public AppDelegate(MacApp app)
            {
                _app = app;
            }

            public override void DidFinishLaunching(NSNotification notification)
            {
                // _protocolHandler is set in WillFinishLaunching, which AppKit calls first; a URL
                // that launched the app is handled in between, so its parsed values are ready
                // here.
                if (_protocolHandler.IsParsed == true)
                {
                    Logger.Info($"Started from protocol handler: {_protocolHandler.Raw}");
                    if (_protocolHandler.IsCallTo == true)
                    {
                        Logger.Warning("CallTo protocol handler is only available for running application. Terminating.");

                        // A call-to URL at launch cannot be served by a fresh process, so it is
                        // killed at once, skipping the normal termination path.
                        System.Diagnostics.Process.GetCurrentProcess().Kill();
                        return;
                    }

                    // Values from an IntegratorLaunch URL overwrite any user, tel and access code
                    // that came from the command line.
                    UcEnvironment.PartnerUser = _protocolHandler.User;
                    UcEnvironment.PartnerTel = _protocolHandler.Tel;
                    UcEnvironment.ProductCodeOverride = _protocolHandler.AccessCode;
                }

                AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
                {
                    if (e.ExceptionObject is Exception ex)
                        Logger.Exception(ex);
                };

                // Managed exceptions crossing into native code are logged; in verbose mode the
                // latest one also overwrites a fixed file in the logs folder.
                Runtime.MarshalManagedException += (sender, e) =>
                {
                    Logger.Exception(e.Exception);

                    if (UcEnvironment.Verbose)
                    {
                        File.WriteAllText(Path.Combine(Platform.Current.IntegratorLogsFolder, "runtime_managed.err"), e.Exception.ToString());
                    }
                };

                Runtime.MarshalObjectiveCException += (sender, e) =>
                {
                    // Sometimes this happens for no visible reason, so let's lower things a bit in case if its false positive.
                    Logger.Error("ObjCRuntime", $"{e.Exception}");

                    if (UcEnvironment.Verbose)
                    {
                        File.WriteAllText(Path.Combine(Platform.Current.IntegratorLogsFolder, "runtime_objc.err"), $"{e.Exception}");
                    }
                };

                System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (sender, e) =>
                {
                    // Marking the exception observed and handling every inner exception stops
                    // unobserved task failures from escalating; each one is logged.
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

            public override bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender)
            {
                // Returning false keeps the process running after every window is closed.
                return false;
            }

            public override void WillTerminate(NSNotification notification)
            {
                DestroyLogs();
            }
        }

        private static int PostInstall()
        {
            var app = NSApplication.SharedApplication;
            app.Delegate = new PostInstallDelegate();
            // Blocks in the AppKit run loop until PostInstallDelegate terminates the application.
            app.Run();

            return 0;
        }

        /// <summary>
        /// Resolves to the app bundle's Contents/Resources folder, where the branding resources and
        /// databases are read from.
        /// </summary>
        private static string ResourcesPath => Path.GetFullPath(Path.Combine(NSBundle.MainBundle.BundlePath, "Contents", "Resources"));

        private static void LoadBranding()
        {
            var list = new List<IBranding>();

            // Three resource bundles are always added in this order; application.info is optional
            // and, when present, appended after them.
            var resourcePaths = new List<string>
            {
                Path.Combine(ResourcesPath, "UC.Static.X.Resources.resources"),
                Path.Combine(ResourcesPath, "UC.Static.Windows.Resources.resources"),
                Path.Combine(ResourcesPath, "UC.Static.Resources.resources"),
            };
            list.AddRange(resourcePaths.Select(s => new OptimizedResourceBranding(s)).Cast<IBranding>());

            var applicationBranding = FileUtils.ReadAllTextIfExists(Path.Combine(ResourcesPath, "application.info"));
            if (applicationBranding.IsNullOrEmpty() == false)
            {
                var data = ApplicationInfoBranding.LoadFromString(applicationBranding);
                list.Add(data);
            }

            Branding.Load(new PrefixedBrandingHub("Mac", list));
        }

        private static int Run()
        {
            // Assemblies are resolved from the bundle's MonoBundle folder before type enumeration
            // scans the extra folder, so types there can load their dependencies.
            TypeEnumerator2.AssemblyResolve(Path.Combine(NSBundle.MainBundle.BundlePath, "Contents", "MonoBundle"));
            TypeEnumerator2.Initialize(Platform.Current.ExtraCrmsFolder);

            Analyst.Initialize(new PrefixedAnalyticsEngine(new PreferencesAnalyticsEngine(new AppCenterAnalyticsEngine("<appcenter-app-secret>"))));
            AreaProvider.Initialize(new SqliteAreaProvider(Path.Combine(ResourcesPath, "Areas.db")));
            Translator.Initialize(new SqliteTranslatorProvider(Path.Combine(ResourcesPath, "Languages.db")));

            VersionCheckerService.Default = new XVersionCheckerService();

            HttpClientFactory.Default = new PreferencesHttpClientFactory();
            SocketIoFactory.Default = new PreferencesSocketIoFactory(new MacFriendlySocketIoFactory());

            OAuthProvider.Initialize(new XOAuthProvider());

            ValteRelLibFactory.Initialize(new MacValteRelLibFactory());

            // The pool and the container live until app.Run returns, so the container is disposed
            // only after the run loop ends.
            using var _ = new NSAutoreleasePool();
            using var container = Bootstrapper.BuildRootContainer(root =>
            {
                // Builtin web server
                root.Register(context => EmbedioWebServer.FromBranding()).AsImplementedInterfaces().SingleInstance();
            });
            {
                var app = NSApplication.SharedApplication;
                // MacApp gets a factory rather than a scope, so each call opens a fresh
                // "integrator" child scope of the root container with the per-run registrations
                // below.
                app.Delegate = new AppDelegate(new MacApp(() => container.BeginLifetimeScope("integrator", builder =>
                {
                    {
                        Bootstrapper.RegisterScoped(builder);

                        // Each view is named by its role for lookup and marked ExternallyOwned, so
                        // disposing the scope does not dispose the views.
                        builder.RegisterType<MacTrayView>().AsSelf().Named<IView>("ViewRole.Main").ExternallyOwned();
                        builder.RegisterType<MacNotificationView>().AsSelf().Named<IView>("ViewRole.Notification").ExternallyOwned();
                        builder.RegisterType<MacPresenceView>().AsSelf().Named<IView>("ViewRole.Presence").ExternallyOwned();
                        builder.RegisterType<MacPeerInfoView>().AsSelf().Named<IView>("ViewRole.PeerInfo").ExternallyOwned();

                        builder.RegisterType<MacViewService>().As<IViewService>().SingleInstance();

                        builder.RegisterType<EventRaisingApplication>().AsSelf().AsImplementedInterfaces().SingleInstance();
                    }
                })));
                app.Run();
            }

            return 0;
        }
    }
}
