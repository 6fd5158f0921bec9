using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.Windows.Views;

namespace Integrator
{
    // Opens the WinForms view of a role (one per role and state) or brings the open one to the front.
    public class WindowsViewService : IViewService
    {
        private readonly IViewFactory _viewFactory;
        private readonly Dictionary<string, List<FormView>> _opened = new Dictionary<string, List<FormView>>();

        public WindowsViewService(IViewFactory viewFactory)
        {
            _viewFactory = viewFactory;
        }

        public IEnumerable<FormView> OpenedViews => _opened.Values.SelectMany(v => v);

        public void Restore(object context)
        {
        }

        public void NavigateTo(NavigateOptions options)
        {
            var key = options.ViewRole ?? options.ViewType.FullName;
            if (!_opened.TryGetValue(key, out var views))
                _opened[key] = views = new List<FormView>();
            var view = views.FirstOrDefault(v => Equals(v.State, options.State));
            if (view == null)
            {
                view = (FormView)(options.ViewRole != null ? _viewFactory.CreateView(options.ViewRole) : _viewFactory.CreateView(options.ViewType));
                view.State = options.State;
                views.Add(view);
                view.FormClosed += (s, e) => views.Remove(view);
                if (options.CustomTitle != null)
                    view.Text = options.CustomTitle;
                // The first real window takes over from the hidden start form (and the login from the access code form), so closing it ends the program.
                var context = WindowsApp.Context;
                if (context != null && (!(context.MainForm is FormView) || context.MainForm is AccessCodeFormView))
                {
                    var hidden = context.MainForm;
                    context.MainForm = view;
                    hidden?.Close();
                }
            }
            view.ShowAgain();
        }
    }
}
