using System;
using System.Drawing;
using System.Windows.Forms;
using IXRIRIX.Common;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.Logging;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.Windows;

namespace Integrator
{
    // One UI pass: a hidden start form whose Load opens the start view; closing the main window ends the pass.
    public class WindowsApp : IWindowsApp, IApplication
    {
        private readonly IViewService _viewService;
        private bool _restart;

        public WindowsApp(IViewService viewService)
        {
            _viewService = viewService;
        }

        public static ApplicationContext Context { get; private set; }

        // The Integrator has no splash: login once the access code is known, else the access code screen.
        public static string StartViewRole => UcEnvironment.IsProductCodeKnown ? "ViewRole.Login" : "ViewRole.ProductCode";

        public bool Run()
        {
            _restart = false;
            try
            {
                if (UcEnvironment.IsFirstRestart)
                    UcEnvironment.LoadDiscoveredBranding();
                var hidden = new Form { Size = new Size(1, 1), Opacity = 0.0, ShowInTaskbar = false, FormBorderStyle = FormBorderStyle.None };
                hidden.Load += (s, e) => _viewService.NavigateTo(new NavigateOptions(StartViewRole, null));
                Context = new ApplicationContext(hidden);
                System.Windows.Forms.Application.Run(Context);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                IXRIRIX.Common.Platform.Platform.Current.ShowError("Critical error", ex.ToString());
            }
            return _restart;
        }

        public void SoftRestart()
        {
            _restart = true;
            Context?.MainForm?.Close();
            Context = null;
            UcEnvironment.RestartNumber++;
        }

        public void End()
        {
            _restart = false;
            Context?.ExitThread();
        }
    }
}
