/*
 * Hosts the WinForms message loop inside an Autofac container and supports in-process restarts.
 * RunForever builds a root container once with process-wide singletons: the embedded web server,
 * the named-pipes server and the legacy addin descriptors. It then repeatedly opens an
 * "integrator" lifetime scope, resolves a WinApp from it and calls Run. A true result disposes
 * that scope and opens a fresh one, while false ends the loop. SoftRestart and End decide that
 * result by setting _restartFlag before the loop stops, and the static Context links them to the
 * running loop.
 */
using System;
using System.Windows.Forms;
using Autofac;
using CrmAddin.Legacy;
using TalraDex.Shared;
using MyWebWindow;
using IXRIRIX.Common;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Extensibility.Pipes.NetFramework;
using IXRIRIX.Extensibility.WebServer.Embedio;
using IXRIRIX.Common.Windows.CrmAddins;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.X.Windows.Views;
using WindowsApplication = System.Windows.Forms.Application;
using ApplicationContext = System.Windows.Forms.ApplicationContext;

namespace TalraDex
{
    public class WinApp : IXRIRIX.Common.Application.IApplication
    {
        private readonly IXRIRIX.Common.Presentation.IViewFactory _viewFactory;
        private readonly IViewService _viewService;
        /// <summary>
        /// Per instance; each restart resolves a new WinApp from a new scope, so the flag starts
        /// false every time.
        /// </summary>
        private bool _restartFlag = false;

        public static int RunForever(bool preflight = false)
        {
            using (var root = Bootstrapper.BuildRootContainer(root =>
            {
                root.RegisterType<WindowsCallbackFactory>().As<IXRIRIX.Common.CrmAddin.ICallbackFactory>().SingleInstance();

                // Register built-in HTTP server as a root-level singleton.
                root.Register(ctx => EmbedioWebServer.FromBranding()).AsImplementedInterfaces().SingleInstance();
                root.Register(c => new NetFrameworkNamedPipesServer()).AsImplementedInterfaces().SingleInstance();

                // Register classic/legacy (WinForms/ActiveX) addins discovered on disk as root-level singletons.
                try
                {
                    // One-based counter that numbers the log lines, so the third descriptor logs
                    // as [3].
                    var idx = 0;
                    var addinInfos = WindowsLegacyClient.EnumerateAddinsSync();
                    foreach (var info in addinInfos)
                    {
                        idx++;
                        try
                        {
                            // The foreach variable is fresh in each iteration, so each lambda
                            // returns its own descriptor; all registrations of the same type are
                            // kept, and the last one wins for a single resolve.
                            root.Register(ctx => info).SingleInstance();
                            IXRIRIX.Common.Logging.Logger.Debug(
                                $"[{idx}] Registered legacy addin: {info.Type.TypeFullName}",
                                source: IXRIRIX.Common.FS.GetSourceInfo());
                        }
                        catch (Exception ex)
                        {
                            IXRIRIX.Common.Logging.Logger.Debug(
                                $"[{idx}] Failed to register legacy addin: {info.Type.TypeFullName} - {ex}",
                                source: IXRIRIX.Common.FS.GetSourceInfo());
                        }
                    }
                }
                catch (Exception)
                {
                    // ignored
                }

                // Registered without SingleInstance, so each resolve creates a new LegacyAddin;
                // CrmAddinLegacyFactory supplies its constructor arguments.
                root.RegisterType<LegacyAddin>().AsSelf();
            }))
            {
                var doRestart = false;

                do
                {
                    // SingleInstance registrations made here are single per scope, so each restart
                    // gets a new view service, factory and WinApp, and disposing the scope at the
                    // end of the iteration releases them.
                    using (var scope = root.BeginLifetimeScope("integrator", builder =>
                    {
                        // Register services that must be created on UI (STA) thread.
                        Bootstrapper.RegisterScoped(builder);
                        builder.RegisterType<CrmAddinLegacyFactory>().As<IXRIRIX.Common.CrmAddin.ICrmAddinLegacyFactory>().SingleInstance();

                        // ExternallyOwned keeps Autofac from disposing these views when the scope
                        // ends; each view is also resolvable by its role name.
                        builder.RegisterType<WindowsTrayView>().AsSelf().Named<IXRIRIX.Common.Presentation.IView>("ViewRole.Main").ExternallyOwned();
                        builder.RegisterType<WindowsNotificationView>().AsSelf().Named<IXRIRIX.Common.Presentation.IView>("ViewRole.Notification").ExternallyOwned();
                        builder.RegisterType<WindowsPresenceView>().AsSelf().Named<IXRIRIX.Common.Presentation.IView>("ViewRole.Presence").ExternallyOwned();
                        builder.RegisterType<WindowsXViewService>().As<IViewService>().SingleInstance();
                        builder.RegisterType<WinApp>().AsSelf().AsImplementedInterfaces().SingleInstance();
                    }))
                    {
                        // Preflight returns 1 after the container and the first scope build,
                        // without starting any UI.
                        if (preflight)
                        {
                            IXRIRIX.Common.Logging.Logger.Warning("Preflight mode!",
                                source: IXRIRIX.Common.FS.GetSourceInfo());

                            IXRIRIX.Common.Logging.Logger.FlushAllTargets();

                            return 1;
                        }

                        // Blocks until the message loop ends; the returned flag decides whether
                        // the loop builds another scope.
                        doRestart = scope.Resolve<WinApp>().Run();
                    }
                } while (doRestart);
            }

            return 0;
        }

        /// <summary>
        /// Set by Run and cleared by SoftRestart; being static, it is shared by whichever WinApp is
        /// currently running.
        /// </summary>
        public static ApplicationContext Context { get; private set; }

        public WinApp(IViewService viewService)
        {
            _viewService = viewService;
        }

        /// <summary>
        /// Closing the MainForm of an ApplicationContext ends Application.Run, so Run returns with
        /// the flag true and RunForever opens a fresh scope.
        /// </summary>
        public void SoftRestart()
        {
            // Signal the application context to dispose (use existing Run() logic)
            _restartFlag = true;

            Context?.MainForm?.Close();
            Context?.MainForm?.Dispose();
            Context = null;

            UcEnvironment.RestartNumber++;
        }

        public void End()
        {
            _restartFlag = false;

            // On the UI thread: under Mono ExitThread ends only the calling thread's loop (Quit calls End from a pool thread).
            IXRIRIX.Common.Platform.UiContext.Execute(() => Context?.ExitThread());
        }

        public bool Run()
        {
            try
            {
                if (UcEnvironment.IsFirstRestart)
                    UcEnvironment.LoadDiscoveredBranding();

                // A 1x1, fully transparent, borderless form kept out of the taskbar; it is the
                // context's main form, so the loop lives exactly as long as this form.
                Form hidden = new Form
                {
                    Location = new System.Drawing.Point(0, 0),
                    Size = new System.Drawing.Size(1, 1),
                    MaximumSize = new System.Drawing.Size(1, 1),
                    Opacity = 0.0,
                    ShowInTaskbar = false,
                    ShowIcon = false,
                    FormBorderStyle = FormBorderStyle.None,
                };

                // Load fires when Application.Run first shows the form, so navigation to the
                // startup view happens inside the running message loop.
                hidden.Load += (s, args) =>
                {
                    var target = AppStarter.PickStartupViewRole();

                    _viewService.NavigateTo(new IXRIRIX.Presentation.Services.NavigateOptions(target, null));
                };

                Context = new ApplicationContext(hidden);

                WindowsApplication.Run(Context);
            }
            catch (Exception ex)
            {
                // Setup or loop failures are tracked, logged and shown, and Run still returns the
                // flag, so a restart requested before the failure still happens.
                IXRIRIX.Common.Analytics.Analyst.Current.TrackCrash(ex);
                IXRIRIX.Common.Logging.Logger.Exception(ex, source: IXRIRIX.Common.FS.GetSourceInfo());
                IXRIRIX.Common.Platform.Platform.Current.ShowError("Critical error", ex.ToString());
            }

            return _restartFlag;
        }

        /// <summary>
        /// Created once per integrator scope and holds that scope, so each legacy addin it creates
        /// resolves from the current restart's container.
        /// </summary>
        public class CrmAddinLegacyFactory : IXRIRIX.Common.CrmAddin.ICrmAddinLegacyFactory
        {
            private readonly ILifetimeScope _scope;

            public CrmAddinLegacyFactory(ILifetimeScope scope)
            {
                _scope = scope;
            }

            public IXRIRIX.Common.CrmAddin.ICrmAddin CreateLegacyCrmAddin(CrmAddinType infoType, string addinId)
            {
                // The NamedParameter is matched by constructor parameter name, so LegacyAddin's
                // constructor must have a parameter called id; each call returns a new instance.
                return _scope.Resolve<LegacyAddin>(
                    new TypedParameter(typeof(CrmAddinType), infoType),
                    new NamedParameter("id", addinId)
                );
            }
        }
    }
}
