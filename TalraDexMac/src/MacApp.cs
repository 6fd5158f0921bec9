/*
 * Starts the Mac application and rebuilds it on every soft restart: Run builds a new lifetime
 * scope, resolves the application from it, hooks its end and soft-restart callbacks, and navigates
 * to the startup view role.
 */
using AppKit;
using Autofac;
using IXRIRIX.Common;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.Platform;
using IXRIRIX.Presentation.Services;
using System;

namespace TalraDexMac {
    public class MacApp {

        readonly Func<ILifetimeScope> _scopeBuilder;
		ILifetimeScope _scope;
		EventRaisingApplication _app;

		public MacApp(Func<ILifetimeScope> scopeBuilder) {
			_scopeBuilder = scopeBuilder;
		}

        public void Run() {
			if (UcEnvironment.IsFirstRestart) {
				UcEnvironment.LoadDiscoveredBranding();
            }
			var oldScope = _scope;
			_scope = _scopeBuilder();
			_app = _scope.Resolve<EventRaisingApplication>();
            _app.OnEnd = OnEnd;
			_app.OnSoftRestart = OnSoftRestart;
			var pick = TalraDex.Shared.AppStarter.PickStartupViewRole();
			var viewService = _scope.Resolve<IViewService>();
            viewService.NavigateTo(new NavigateOptions(pick, null));
			// The old scope is disposed last, so its services stay alive until the new scope has
			// shown its first view.
			oldScope?.Dispose();
		}

		void OnSoftRestart() {
		    Run();
		}

		void OnEnd() {
            UiContext.Execute(() => {
                NSApplication.SharedApplication.Terminate(null);
            });
        }

    }
}
