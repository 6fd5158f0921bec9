/*
 * Parses command-line options, stops a second instance from starting, initializes process-wide
 * services in a fixed order, and then runs the Windows app inside an Autofac scope that is rebuilt
 * whenever the app asks to restart. Main sets up the platform and translator before the instance
 * check, so both the TAPI-configuration path and the normal path have them. MainWithOpts copies
 * the options into UcEnvironment, then loads preferences, analytics, branding with optional port
 * overrides, logging targets, and network and OAuth services, and finally builds the root
 * container. The process exits with 0 after a normal run, 1 in preflight mode, -1 when another
 * instance is running, -2 on a bad command line and -3 on any exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Autofac;
using CommandLine;
using IXRIRIX.Analytics.AppCenter;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.IO;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Windows;
using IXRIRIX.Common.Windows.Misc;
using IXRIRIX.Common.Windows.Platform;
using IXRIRIX.Common.Windows.Utils;
using IXRIRIX.Localization;
using IXRIRIX.Presentation.Windows;

namespace Integrator
{
    static class Program
    {
        /// <summary>
        /// Names the system-wide mutex that Main uses to detect another running instance.
        /// </summary>
        private const string AppUid = "{66B45486-7AB0-46A2-B08A-47DE9A40272D}";
        private const string AppCenterId = "APP_CENTER_APP_ID";

        /// <summary>
        /// A static constructor runs before Main's body, so DllLoader.Init has finished before any
        /// option is parsed.
        /// </summary>
        static Program() => DllLoader.Init();

        /// <summary>
        /// The command-line parser binds each switch by the long name in its attribute. Flags
        /// default to false, strings stay null when absent, and the ports are nullable so that an
        /// omitted port differs from 0.
        /// </summary>
        public class Options
        {
            [Option("nocloudconfig", Required = false, Default = false)]
            public bool NoCloudConfig { get; set; }

            [Option("user", Required = false)]
            public string PartnerUser { get; set; }

            [Option("previoususer", Required = false)]
            public string PartnerPreviousUser { get; set; }

            [Option("apiaddress", Required = false)]
            public string PartnerApiAddress { get; set; }

            [Option("tel", Required = false)]
            public string PartnerTel { get; set; }

            [Option("accesscode", Required = false)]
            public string AccessCode { get; set; }

            [Option("verbose", Required = false, Default = false)]
            public bool Verbose { get; set; }

            [Option("newaccesscode", Required = false, Default = false)]
            public bool NewAccessCode { get; set; }

            [Option("disablebusylight", Required = false, Default = false)]
            public bool DisableBusyLight { get; set; }

            [Option("tapiconfiguration", Required = false, Default = false)]
            public bool TapiConfiguration { get; set; }

            [Option("noui", Required = false, Default = false)]
            public bool NoUi { get; set; }

            [Option("settingsfile", Required = false)]
            public string SettingsFile { get; set; }

            [Option("pipename", Required = false)]
            public string PipeName { get; set; }

            [Option("memorycache", Required = false, Default = false)]
            public bool MemoryCache { get; set; }

            [Option("preflight", Required = false, Default = false)]
            public bool Preflight { get; set; }

            [Option("demodevice", Required = false, Default = false)]
            public bool WithDemoDevice { get; set; }
            
            [Option("httpport", Required = false)]
            public int? HttpPort { get; set; }
            
            [Option("httpsport", Required = false)]
            public int? HttpsPort { get; set; }
        }

        [STAThread]
        private static int Main(string[] args)
        {
            try
            {
                // MapResult returns the success lambda's exit code. With Parser.Default, parse
                // errors (and help or version requests) print their text and take the errors
                // lambda, which returns -2.
                return Parser.Default.ParseArguments<Options>(args).MapResult(opts =>
                {
                    Platform.Initialize(WindowsPlatform.Default);

                    var applicationFolder = new FileName(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
                    string languageFilename;
                    // Outside a debugger, Languages.db is read from the ProgramData folder; under
                    // a debugger it is read from the executable's folder, so development runs use
                    // the build output's copy.
                    if (!Debugger.IsAttached)
                    {
                        languageFilename = FileName.ProgramData.ChangeKey("Languages.db").ToFileInfo().FullName ?? "";
                    }
                    else
                    {
                        languageFilename = applicationFolder.ChangeKey("Languages.db").ToFileInfo().FullName ?? "";
                    }
                    Translator.Initialize(new SqliteTranslatorProvider(languageFilename));

                    // A TAPI-configuration run skips the mutex, so it can start while a normal
                    // instance is already running.
                    if (opts.TapiConfiguration)
                    {
                        return MainWithOpts(opts);
                    }

                    // The mutex is created unowned and WaitOne(0) only tries to take it without
                    // waiting. Because MainWithOpts runs inside the using block, the mutex stays
                    // held for the whole run.
                    using (var mutex = new Mutex(false, AppUid))
                    {
                        if (!mutex.WaitOne(0, false))
                        {
                            MessageBoxUtils.Show("An instance of Integrator is already running", "Already running", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return -1;
                        }
                        return MainWithOpts(opts);
                    }

                }, errors =>
                {
                    Logger.Error("Bad command line");
                    return -2;
                });

            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                return -3;
            }
        }

        private static int MainWithOpts(Options opts)
        {
            Logger.Debug("Application started: " + Environment.CommandLine);

            FileName settingsFile;
            // With no --settingsfile, settings.json is used under the default AppData folder.
            // Otherwise AppDataPath is rebased to the file's directory, so other AppData-relative
            // files land beside it: C:\cfg\a.json gives AppDataPath C:\cfg.
            if (opts.SettingsFile.IsNullOrEmpty())
            {
                settingsFile = FileName.AppData.ChangeKey("settings.json");
            }
            else
            {
                Logger.Info("Rebasing to " + opts.SettingsFile);

                FileName.AppDataPath = Path.GetDirectoryName(opts.SettingsFile);
                settingsFile = FileName.FromPathString(opts.SettingsFile);
            }

            Platform.Current.InitializeEncryptionKey();
            // The runtime calls this handler only after its normal probing has failed. The handler
            // ignores requests that have no requesting assembly and returns null when nothing is
            // found, which lets the load fail as usual.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                if (args.RequestingAssembly == null)
                {
                    return null;
                }

                // CodeBase is a file URI whose path is percent-escaped, so it must be unescaped
                // before Path can use it; a %20 in the path becomes a space.
                UriBuilder codeBase = new UriBuilder(args.RequestingAssembly.CodeBase);
                string baseFolder = Path.GetDirectoryName(Uri.UnescapeDataString(codeBase.Path));

                List<string> paths = new List<string>();
                paths.Add(Application.StartupPath);
                paths.Add(Path.Combine(Application.StartupPath, "Plus Addins"));

                // The requester's own folder is probed first, followed by the startup folder and
                // then Plus Addins. The Contains check stops a folder from being probed twice when
                // the requester lives in the startup folder.
                if (!paths.Contains(baseFolder))
                    paths.Insert(0, baseFolder);


                // Only the simple name is used, so version, culture and public key are ignored:
                // the first file named <name>.dll that loads is returned.
                string name = new AssemblyName(args.Name).Name;

                foreach (var ext in paths)
                {
                    string fileName = Path.Combine(ext, name + ".dll");
                    if (!File.Exists(fileName))
                    {
                        continue;
                    }
                    try
                    {
                        return Assembly.LoadFile(fileName);
                    }
                    catch
                    {
                        continue;
                    }
                }

                return null;
            };

            // The parsed options are copied into the static UcEnvironment settings before
            // preferences, analytics and the container are set up.
            UcEnvironment.WithDemoDevice = opts.WithDemoDevice;
            UcEnvironment.IsMemoryCache = opts.MemoryCache;
            UcEnvironment.TapiConfiguration = opts.TapiConfiguration;
            UcEnvironment.NoUi = opts.NoUi;
            UcEnvironment.NoCloudConfig = opts.NoCloudConfig;
            UcEnvironment.PartnerUser = opts.PartnerUser;
            UcEnvironment.PartnerPreviousUser = opts.PartnerPreviousUser;
            UcEnvironment.PartnerApiAddress = opts.PartnerApiAddress;
            UcEnvironment.PartnerTel = opts.PartnerTel;
            UcEnvironment.ProductCodeOverride = opts.AccessCode;
            UcEnvironment.Verbose = opts.Verbose;
            UcEnvironment.NewAccessCode = opts.NewAccessCode;
            UcEnvironment.DisableBusyLight = opts.DisableBusyLight;
            UcEnvironment.PipeNameOverride = opts.PipeName;

            Preferences.Initialize(new JsonFilePreferences(settingsFile));
            // The analytics engine is built as a chain of wrappers: the outer prefixed engine
            // wraps the preferences-aware engine, which wraps the base engine.
            Analyst.Initialize(new PrefixedAnalyticsEngine(new PreferencesAnalyticsEngine( new AppCenterAnalyticsEngine(AppCenterId))));

            Logger.Trace("");

            var resourceBrandings = new List<IBranding>();
            var resourceFiles = new List<FileName>();
            var applicationFolder = new FileName(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));

            // Branding sources go into the hub in this order: Windows resources, static resources,
            // then application.info if that file exists and is not empty.
            resourceFiles.AddRange(new[]
            {
                applicationFolder.ChangeKey("UC.Static.Windows.Resources.resources"),
                applicationFolder.ChangeKey("UC.Static.Resources.resources"),
            });

            resourceBrandings.AddRange(resourceFiles.Select(s => new OptimizedResourceBranding(s)));

            var applicationInfoFilename = applicationFolder.ChangeKey("application.info");
            var applicationInfoContent = applicationInfoFilename.ReadAllTextIfExists();
            if (!applicationInfoContent.IsNullOrEmpty())
            {
                var applicationInfoBranding = ApplicationInfoBranding.LoadFromString(applicationInfoContent);
                resourceBrandings.Add(applicationInfoBranding);
            }

            var brandingHub = new BrandingHub(resourceBrandings);
            Branding.Load(brandingHub);

            Logger.Trace("");

            if (opts.HttpPort.HasValue || opts.HttpsPort.HasValue)
            {
                try
                {
                    var urls = Branding.Current.GetStringArray("ExtensibilityWebServerUrlsStringArray").Select(value =>
                        {
                            if (!Uri.TryCreate(value, UriKind.Absolute, out var url))
                            {
                                return value;
                            }

                            if (url.Scheme.Equals("http", StringComparison.OrdinalIgnoreCase) && opts.HttpPort.HasValue && opts.HttpPort.Value > 0)
                            {
                                var u = new UriBuilder(url);
                                u.Port = opts.HttpPort.Value;
                                return u.Uri.ToString();
                            }

                            if (url.Scheme.Equals("https", StringComparison.OrdinalIgnoreCase) && opts.HttpsPort.HasValue && opts.HttpsPort.Value > 0)
                            {
                                var u = new UriBuilder(url);
                                u.Port = opts.HttpsPort.Value;
                                return u.Uri.ToString();
                            }
                            return value;
                        });
                    // The Select is lazy, so URL rewriting really happens inside string.Join,
                    // still within the try block. The rewritten list is pushed back under the same
                    // key as a comma-joined string. On failure a warning is logged and the
                    // original branding stays in effect.
                    var dictionaryBranding = new DictionaryBranding(new Dictionary<string, object>
                    {
                        { "ExtensibilityWebServerUrlsStringArray", string.Join(",", urls) }
                    });
                    brandingHub.PushDynamicBranding(dictionaryBranding);
                }
                catch (Exception e)
                {
                    Logger.Warning("Failed to apply web server port overrides: " + e.Message);
                }
            }

            // The list stays empty, so CheckSigned receives no thumbprint, when a debugger is
            // attached or the platform reports none.
            var signedThumbrints = new List<string>();

            if (!Debugger.IsAttached && !Platform.Current.SignedThumbrint.IsNullOrEmpty())
            {
                signedThumbrints.Add(Platform.Current.SignedThumbrint);
            }

            DllLoader.CheckSigned(signedThumbrints.ToArray());

            TypeEnumerator2.Initialize(new[] { Platform.Current.ExtraCrmsFolder });

            DataLogger.Targets.Add(new PreferencesLoggerTarget(new SerilogDataLoggerTarget()));
            // Each run writes a new main log file under the temp folder's logs directory, named by
            // its start time as day, month, year, then hour, minute and second. Both log targets
            // are wrapped in PreferencesLoggerTarget.
            Logger.AddTarget(new PreferencesLoggerTarget(new SerilogTarget(FileName.Temp.ChangeKey($"logs/{DateTime.Now:ddMMyyyy_HHmmss}.log").ToPathString())));

            Logger.Trace("");

            // Areas.db is located by the same debugger rule as Languages.db and is wrapped in a
            // caching provider.
            AreaProvider.Initialize(new CachedAreaProvider(new SqliteAreaProvider((Debugger.IsAttached ? applicationFolder : FileName.ProgramData).ChangeKey("Areas.db").ToFileInfo().FullName ?? "")));
            HttpClientFactory.Default = new PreferencesHttpClientFactory();
            TcpClientFactory.Default = new PreferencesTcpClientFactory();

            IXRIRIX.Common.Application.VersionCheckerService.Initialize(new IXRIRIX.Common.Windows.Application.WindowsDefaultVersionCheckerService());
            IXRIRIX.Common.OAuth.OAuthProvider.Initialize(new IXRIRIX.Common.Windows.OAuth.WindowsOAuthProvider()); 

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Exceptions from faulted tasks that nobody observed are marked observed, and every
            // inner exception is treated as handled, so they are dropped without being logged.
            TaskScheduler.UnobservedTaskException += (sender, e) =>
            {
                e.SetObserved();
                e.Exception.Handle(ex => true);
            };

            Logger.Trace("");

            // The root container is built once per process; only the child scope below is rebuilt
            // on each pass of the restart loop.
            using (var container = Bootstrapper.BuildRootContainer())
            {
                bool restart;
                do
                {
                    Logger.Trace("");

                    using (var scope = container.BeginLifetimeScope("integrator", Bootstrapper.RegisterScoped))
                    {
                        // Preflight exits with 1 after the root container and the scoped
                        // registrations have been built, without creating the app. The log is
                        // flushed first, and the using blocks dispose the scope and container on
                        // return.
                        if (opts.Preflight)
                        {
                            Logger.Warning("Preflight mode!");
                            Logger.FlushAllTargets();
                            return 1;
                        }

                        Logger.Trace("");

                        // Run returning true means restart: the scope is disposed and a fresh one
                        // is built, so every scoped component is created anew.
                        var app = scope.Resolve<IWindowsApp>();
                        restart = app.Run();
                    }
                }
                while (restart);

            }
            return 0;
        }
    }
}
