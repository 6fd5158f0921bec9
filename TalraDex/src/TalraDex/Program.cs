/*
 * Starts the desktop process: it installs the platform layer, takes options from the command line
 * or standard input, copies them onto the static UcEnvironment, uses a named mutex to stop a
 * second instance, and sets the global service factories before handing control to
 * WinApp.RunForever. Main owns the mutex and the outer cleanup, and MainWithOpts does the ordered
 * setup. That setup depends on Platform.Current being set first, because the preferences, log and
 * database paths are read from it. Several exit paths route log shutdown through DestroyLogs,
 * which runs its body only once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommandLine;
using TalraDex.Shared;
using MyWebWindow;
using MyWebWindow.WinformsCef;
using Serilog;
using ValteRel;
using ValteRel.Windows;
using UC;
using IXRIRIX.Analytics.AppCenter;
using IXRIRIX.Common;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Helpers;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Networking.SocketIo;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Utils;
using IXRIRIX.Common.Windows.Misc;
using IXRIRIX.Common.Windows.OAuth;
using IXRIRIX.Common.X;
using IXRIRIX.Common.X.Application;
using IXRIRIX.Localization;
using IXRIRIX.Presentation.X;
using IXRIRIX.Presentation.X.Misc;
using IXRIRIX.Presentation.X.Windows;
using IXRIRIX.Presentation.X.Windows.Misc;
using WinApplication = System.Windows.Forms.Application;
using IXRIRIX.Common.Extensions;

namespace TalraDex
{
    internal static class Program
    {
        /// <summary>
        /// Name of the system-wide mutex that detects a second running instance; every process that
        /// opens a mutex with this name gets the same kernel object.
        /// </summary>
        private const string AppUid = "{66B45486-7AB0-46A2-B08A-47DE9A40272F}";

        /// <summary>
        /// Runs DllLoader.Init before Main's body and before any other static member of Program is
        /// touched.
        /// </summary>
        static Program()
        {
            DllLoader.Init();
        }

        /// <summary>
        /// Created in Main, tested with WaitOne(0) in MainWithOpts, and disposed when Main returns.
        /// </summary>
        private static Mutex _instanceRunning;

        [STAThread]
        static int Main(string[] args)
        {
            // These two hooks, Main's finally, ExitNow and the WinForms ThreadExit handler can all
            // reach DestroyLogs; its Interlocked guard lets only the first caller do the work.
            AppDomain.CurrentDomain.ProcessExit += (_, __) => DestroyLogs();
            Console.CancelKeyPress += (_, __) => DestroyLogs();

            UcEnvironment.IsX = true;
            UcEnvironment.AppFriendlyName = "TalraDex";

            // initiallyOwned is false, so creating the mutex never blocks and never takes
            // ownership; ownership is only attempted later by WaitOne(0).
            _instanceRunning = new Mutex(false, AppUid);
            try
            {
                // Must come before anything that reads Platform.Current, including the encryption
                // key call below and every folder path used in MainWithOpts.
                Platform.Initialize(IXRIRIX.Common.Windows.Platform.WindowsPlatform.Default);
                Platform.Current.InitializeEncryptionKey(null);
                try
                {
                    // A parse failure, such as an unknown argument, maps to -1 without running
                    // MainWithOpts; otherwise MainWithOpts' return value becomes the process exit
                    // code.
                    return Parser.Default.ParseArguments<Options>(args).MapResult(
                      MainWithOpts,
                      _ => -1);
                }
                catch (Exception ex)
                {
                    IXRIRIX.Common.Logging.Logger.Exception(ex, source: FS.GetSourceInfo());
                    return -1;
                }
                finally
                {
                    // Runs on normal return and on exceptions alike; the null-conditional covers
                    // runs that ended before the native window platform was initialized in
                    // MainWithOpts.
                    MyWebWindow.Native.Platform.Current?.Destroy();
                    DestroyLogs();
                }
            }
            finally
            {
                _instanceRunning.Dispose();
            }
        }

        static int PostInstall()
        {
            IXRIRIX.Common.Logging.Logger.Info($"PostInstall requested but no work to do on Windows.", source: IXRIRIX.Common.FS.GetSourceInfo());
            return 0;
        }

        /// <summary>
        /// Does the same cleanup as Main's finally, then calls Environment.Exit inside a finally so
        /// the process still terminates if cleanup throws.
        /// </summary>
        private static int ExitNow(int exitCode)
        {
            try
            {
                MyWebWindow.Native.Platform.Current?.Destroy();
                DestroyLogs();
            }
            finally
            {
                Environment.Exit(exitCode);
            }

            // Environment.Exit will not return normally, but this return keeps the method flow coherent
            return exitCode;
        }

        /// <summary>
        /// Directory of the entry executable; it is the base for the branding resource files and,
        /// when a debugger is attached, for the two SQLite databases.
        /// </summary>
        public static string EntryLocation
        {
            get
            {
                return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            }
        }

        /// <summary>
        /// Builds one BrandingHub from three resource files beside the executable (X, then Windows,
        /// then generic) followed by application.info, passed in that list order.
        /// </summary>
        private static void LoadBranding()
        {
            var brandings = new List<IBranding>();

            var rcs = new List<string>();

            rcs.AddRange(new[]
                         {
                            Path.Combine(EntryLocation, "UC.Static.X.Resources.resources"),
                            Path.Combine(EntryLocation, "UC.Static.Windows.Resources.resources"),
                            Path.Combine(EntryLocation, "UC.Static.Resources.resources"),
                         });

            brandings.AddRange(rcs.Select(s => new OptimizedResourceBranding(s)));

            var appInfo = ApplicationInfoBranding.LoadFromString(FileUtils.ReadAllTextIfExists(Path.Combine(EntryLocation, "application.info")));
            brandings.Add(appInfo);

            var brandingHub = new BrandingHub(brandings);
            BrandingValueConverter.Current = XBrandingConverter.Default;
            Branding.Load(brandingHub);
        }

        /// <summary>
        /// Stays 0 until the first DestroyLogs call; Interlocked.Exchange swaps in 1 atomically, so
        /// any concurrent or later caller sees a non-zero old value and returns.
        /// </summary>
        private static int _destroyLogsOnce;
        private static void DestroyLogs()
        {
            if (Interlocked.Exchange(ref _destroyLogsOnce, 1) != 0)
                return;

            // Status line on standard output, the same channel that carries the OK and ERR lines
            // of the standard-input handshake in MainWithOpts.
            BaseIpcHelper.PrintToStdOut("EXIT - Closing the application.");

            IXRIRIX.Common.Logging.Logger.Trace($"Terminating the logs gracefully",
                source: IXRIRIX.Common.FS.GetSourceInfo());

            // Targets are flushed before they are disposed so buffered entries reach disk;
            // Serilog's static logger is closed last.
            IXRIRIX.Common.Logging.Logger.FlushAllTargets();
            IXRIRIX.Common.Logging.Logger.DiposeAndClearAllTargets();

            IXRIRIX.Common.Logging.DataLogger.DisposeAndClearAllTargets();

            Log.CloseAndFlush();
        }

        private static void SetupLogger()
        {
            // The debug log file is named from the start time in ddMMyyyy_HHmmss form, so each run
            // writes its own file in the logs folder.
            var debugger = new PreferencesLoggerTarget(new SerilogTarget(Path.Combine(Platform.Current.IntegratorLogsFolder, $"{DateTime.Now:ddMMyyyy_HHmmss}.log")));
            // Path.Combine with a single argument returns the folder unchanged, so the data logger
            // targets the logs folder itself.
            var dataLogger = new PreferencesLoggerTarget(new DataFileLoggerTarget(Path.Combine(Platform.Current.IntegratorLogsFolder)));

            Logger.AddTarget(debugger);
            Logger.AddTarget(new ListLoggerTarget());
            DataLogger.AddTarget(dataLogger);
        }

        /// <summary>
        /// Applies the options, then performs setup in a fixed order: preferences, instance check,
        /// branding, logging, signing check, type discovery, analytics, WinForms, global factories,
        /// and finally the message loop in WinApp.
        /// </summary>
        private static int MainWithOpts(Options opts)
        {
            // Interprocess-communication: receive options via standard input
            if (opts.ArgStandardStream)
            {
                // Read opts from standard input with timeout to avoid blocking forever
                opts = StandardStreamIpcHelper.HandlerAsync(opts).GetAwaiter().GetResult();

                // A null result means no options arrived on standard input; ExitNow(1) ends the
                // process through Environment.Exit rather than returning normally.
                if (opts == null)
                {
                    IXRIRIX.Common.Logging.Logger.Error("No options received on standard input (timeout or error).",
                        source: IXRIRIX.Common.FS.GetSourceInfo());
                    BaseIpcHelper.PrintToStdOut("ERR - Closing the application.");
                    return ExitNow(1);
                }

                BaseIpcHelper.PrintToStdOut("OK - Options received, attempting to start the application.");
            }

            // Returns 0 before the single-instance check, so a post-install run works while
            // another instance is open.
            if (opts.PostInstall)
            {
                return PostInstall();
            }

            IXRIRIX.Common.Logging.Logger.Info($"Application started: {Environment.CommandLine}",
                source: IXRIRIX.Common.FS.GetSourceInfo());

            UcEnvironment.VersionOverride = opts.Version;

            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                if (args.RequestingAssembly == null)
                    return null;

                // Probe directories: requesting assembly dir + standard runtime folders
                var requestingDir = System.IO.Path.GetDirectoryName(Uri.UnescapeDataString(new UriBuilder(args.RequestingAssembly.CodeBase).Path));
                var dirs = new List<string>
                        {
                            Application.StartupPath,
                            System.IO.Path.Combine(Application.StartupPath, "Plus Addins")
                        };
                // The requesting folder is probed first unless it already equals one of the two
                // fixed folders; the match is an exact string comparison.
                if (!dirs.Contains(requestingDir))
                    dirs.Insert(0, requestingDir);

                var asmName = new AssemblyName(args.Name).Name;
                foreach (var dir in dirs)
                {
                    var candidate = System.IO.Path.Combine(dir, asmName + ".dll");
                    if (File.Exists(candidate))
                    {
                        try
                        {
                            // A file that exists but fails to load is skipped and the next folder
                            // is tried.
                            return Assembly.LoadFile(candidate);
                        }
                        catch { }
                    }
                }

                return null;
            };

            CefBrowserControl.ShowDevTools = opts.DevTools;
            UcEnvironment.NoCloudConfig = opts.NoCloudConfig;
            UcEnvironment.PartnerUser = opts.PartnerUser;
            UcEnvironment.PartnerPreviousUser = opts.PartnerPreviousUser;
            UcEnvironment.PartnerApiAddress = opts.PartnerApiAddress;
            UcEnvironment.PartnerTel = opts.PartnerTel;
            UcEnvironment.ProductCodeOverride = opts.AccessCode;
            UcEnvironment.Verbose = opts.Verbose;
            UcEnvironment.NewAccessCode = opts.NewAccessCode;
            UcEnvironment.DisableBusyLight = opts.DisableBusyLight;
            UcEnvironment.IsMemoryCache = opts.MemoryCache;
            UcEnvironment.WithDemoDevice = opts.WithDemoDevice;
            UcEnvironment.TapiConfiguration = opts.TapiConfiguration;
            UcEnvironment.NoUi = opts.NoUi;
            UcEnvironment.PipeNameOverride = opts.PipeName;

            Preferences.Initialize(new JsonFilePreferences(Path.Combine(Platform.Current.IntegratorAppDataFolder, "settings.json")));

            // WaitOne(0) returns at once, and false means another process holds the mutex.
            // Launches with a partner user or phone number only log a warning, while others show a
            // message box. Both cases exit with -1. On success this process owns the mutex until
            // Main disposes it.
            if (!_instanceRunning.WaitOne(0, false))
            {
                if (!opts.PartnerUser.IsNullOrEmpty() || !opts.PartnerTel.IsNullOrEmpty())
                    IXRIRIX.Common.Logging.Logger.Warning("An instance of Integrator is already running", source: IXRIRIX.Common.FS.GetSourceInfo());
                else
                {
                    MessageBox.Show("An instance of Integrator is already running", "Already running", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                return -1;
            }

            LoadBranding();

            SetupLogger();

            var signedProducts = new List<string>();

            // With a debugger attached or no thumbprint configured, CheckSigned receives an empty
            // array.
            if (!System.Diagnostics.Debugger.IsAttached && !Platform.Current.SignedThumbrint.IsNullOrEmpty())
                signedProducts.Add(Platform.Current.SignedThumbrint);

            DllLoader.CheckSigned(signedProducts.ToArray());

            TypeEnumerator2.Initialize(new []{ Platform.Current.ExtraCrmsFolder });

            IXRIRIX.Common.Logging.Logger.Info($"Application started: {Environment.CommandLine}",
                source: IXRIRIX.Common.FS.GetSourceInfo());

            IXRIRIX.Common.Logging.Logger.Info($"Temp folder: {Platform.Current.IntegratorTempFolder}",
                source: IXRIRIX.Common.FS.GetSourceInfo());
            IXRIRIX.Common.Logging.Logger.Info($"App data folder: {Platform.Current.IntegratorAppDataFolder}",
                source: IXRIRIX.Common.FS.GetSourceInfo());
            IXRIRIX.Common.Logging.Logger.Info($"Program data folder: {Platform.Current.IntegratorProgramDataFolder}",
                source: IXRIRIX.Common.FS.GetSourceInfo());
            IXRIRIX.Common.Logging.Logger.Info($"Logs folder: {Platform.Current.IntegratorLogsFolder}",
                source: IXRIRIX.Common.FS.GetSourceInfo());

            if (UcEnvironment.Verbose)
            {
                // Verbose runs give the browser JavaScript log its own time-stamped folder under
                // logs\Browser.
                CefBrowserControl.LogJavaScriptDir = Path.Combine(Platform.Current.IntegratorLogsFolder, "Browser", DateTime.Now.ToString("ddMMyyyy_HHmmss"));
                CefBrowserControl.TryCatchEval = true;
            }

            IXRIRIX.Common.Analytics.Analyst.Initialize(
            new PrefixedAnalyticsEngine(new PreferencesAnalyticsEngine(new AppCenterAnalyticsEngine("APPCENTER_APP_SECRET"))));

            WinApplication.EnableVisualStyles();
            WinApplication.SetCompatibleTextRenderingDefault(false);

            // THIS is the correct place to register exit handlers (ApplicationContext will call ExitThread on Application.Exit)
            WinApplication.ThreadExit += delegate
            {
                DestroyLogs();
            };

            WinApplication.ThreadException += (sender, args) =>
            {
                IXRIRIX.Common.Logging.Logger.Exception(args.Exception, source: FS.GetSourceInfo());
            };

            MyWebWindow.Native.Platform.Initialize(new IXRIRIX.Presentation.X.Windows.XWindowsPlatform());
            IXRIRIX.Common.X.Resources.AddToPipeline(ResourceLocator.Pipeline);
            IXRIRIX.Presentation.X.Resources.AddToPipeline(ResourceLocator.Pipeline);

            // AutoInstall is turned off so WinForms does not install its own context when controls
            // are created; the one set explicitly here makes awaits on this STA thread resume
            // through the message loop.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());


            ValteRel.ValteRelLibFactory.Initialize(new WindowsValteRelLibFactory());
            CrmContentProviderFactory.Default =
                new WindowsCrmContentProviderFactory();


            // Under a debugger both databases are read from beside the executable; otherwise they
            // are read from the program data folder.
            AreaProvider.Initialize(new
                SqliteAreaProvider(Path.Combine(System.Diagnostics.Debugger.IsAttached ? EntryLocation : Platform.Current.IntegratorProgramDataFolder, "Areas.db")));
            Translator.Initialize(new
                SqliteTranslatorProvider(Path.Combine(System.Diagnostics.Debugger.IsAttached ? EntryLocation : Platform.Current.IntegratorProgramDataFolder, "Languages.db")));
            HttpClientFactory.Default = new PreferencesHttpClientFactory();
            SocketIoFactory.Default = new PreferencesSocketIoFactory(new DefaultSocketIoFactory());
            TcpClientFactory.Default = new PreferencesTcpClientFactory();
            VersionCheckerService.Default = new XVersionCheckerService();
            OAuthProvider.Initialize(new WindowsOAuthProvider());

            TaskScheduler.UnobservedTaskException += (sender, e) =>
            {
                // SetObserved plus a Handle callback that returns true for every inner exception
                // means each one is logged and none is rethrown.
                e.SetObserved();
                e.Exception.Handle(ex =>
                {
                    IXRIRIX.Common.Logging.Logger.Exception(ex, source: FS.GetSourceInfo());
                    return true;
                });
            };

            // The return value becomes Main's exit code: 0 after the restart loop ends, or 1 in
            // preflight mode.
            return WinApp.RunForever(opts.Preflight);
        }
    }
}
