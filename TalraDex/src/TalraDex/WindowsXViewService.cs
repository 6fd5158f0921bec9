/*
 * Opens or reuses Windows Forms views on navigation, resolving the view type from a role or an
 * explicit type and choosing reuse by type or by state from its ViewBehaviourAttribute. A set of
 * open views backs reuse, and two pending fields block a repeat navigation to the view being
 * created. Visual state is loaded through ViewPersistence when a restorable view loads, and saved
 * whenever it changes and when its form closes. A root view becomes the application main form and
 * the previous main form is closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Windows.Extensions;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.X.Views;

namespace TalraDex
{
    public class WindowsXViewService : IViewService
    {
        private readonly IViewFactory _viewFactory;
        /// <summary>
        /// These two pending fields are set only while CreateView runs, so a navigation to the same
        /// type or state made during that call returns early instead of creating a second view.
        /// </summary>
        private Type _pendingViewType;
        private StateObject _pendingStateObject;
        /// <summary>
        /// Holds the open views, looked up by comparing each view's NativeWebWindow, cast to Form,
        /// with the sender form.
        /// </summary>
        private readonly HashSet<BaseView> _openedForms = new HashSet<BaseView>();
        private readonly ViewPersistence _viewPersistence = ViewPersistence.FromPreferences();

        public WindowsXViewService(IViewFactory viewFactory)
        {
            _viewFactory = viewFactory;
        }

        public void Restore(object context) => _viewPersistence.Restore(this, context);

        public void NavigateTo(NavigateOptions options)
        {
            // With no role, options.ViewType is used; otherwise the factory maps the role to a
            // type.
            var viewType = options.ViewRole.IsNullOrEmpty()
                ? options.ViewType
                : _viewFactory.GetViewTypeByRole(options.ViewRole);

            // A view type without the attribute is treated as single-of-a-type and is shown on
            // navigation.
            var attr =
                (ViewBehaviourAttribute)
                Attribute.GetCustomAttribute(viewType, typeof(ViewBehaviourAttribute)) ??
                new ViewBehaviourAttribute(ViewCreationMethod.SingleOfAType) { ShowOnNavigate = true };

            var state = options.State;
            var isNewView = false;
            BaseView navigateToView = null;
            // Any other creation method leaves navigateToView null, so a new view is created on
            // every navigation.
            switch (attr.ViewCreationMethod)
            {
                case ViewCreationMethod.SingleOfAType:
                    if (_pendingViewType != null && viewType.Equals(_pendingViewType))
                        return;
                    // IsInstanceOfType also matches subclasses, so an open view of a derived type
                    // is reused.
                    navigateToView = _openedForms.FirstOrDefault(viewType.IsInstanceOfType);
                    break;
                case ViewCreationMethod.SingleOfAState:
                    // Views are matched by State.Equals, so this mode needs a non-null state.
                    state.ThrowIfNull("State!");
                    if (_pendingStateObject != null && state.Equals(_pendingStateObject))
                        return;
                    navigateToView = _openedForms
                        .Where(w => w.State != null)
                        .FirstOrDefault(w => w.State != null && w.State.Equals(state));
                    break;
            }

            if (navigateToView == null)
            {
                _pendingViewType = viewType;
                _pendingStateObject = state;
                navigateToView = (BaseView)_viewFactory.CreateView(viewType);
                navigateToView.State = state;
                isNewView = true;

                _pendingViewType = null;
                _pendingStateObject = null;
            }
            else
            {
                // A reused view takes the new state in place of its old one.
                navigateToView.State = state;
            }

            Form NavigateToViewForm()
            {
                return (Form)navigateToView.NativeWebWindow;
            }

            void ShowView(bool bringToFront = false)
            {
                // Root views with ShowOnNavigate are only shown, without being brought to the
                // front or activated.
                if (attr.ShowOnNavigate && navigateToView.IsRoot)
                {
                    NavigateToViewForm().Show();
                    return;
                }

                // Example: a reused view without ShowOnNavigate is raised only if it is already
                // visible, and a hidden one stays hidden. Setting TopMost to true and back lifts
                // the window above others and then restores its own setting.
                if (attr.ShowOnNavigate || (NavigateToViewForm().Visible && bringToFront))
                {
                    NavigateToViewForm().Show();
                    NavigateToViewForm().Visible = true;
                    NavigateToViewForm().BringToFront();
                    NavigateToViewForm().Activate();
                    var topMost = NavigateToViewForm().TopMost;
                    NavigateToViewForm().TopMost = true;
                    NavigateToViewForm().TopMost = topMost;
                }
            }

            // Persisted visual state is loaded before the form is shown. Removing each handler
            // before adding it keeps one subscription per handler even if this runs more than
            // once.
            void LoadAndAttachHandlers()
            {
                _viewPersistence.LoadVisualState(navigateToView);
                navigateToView.VisualStateChanged -= OnVisualStateChanged;
                navigateToView.VisualStateChanged += OnVisualStateChanged;
                NavigateToViewForm().FormClosed -= OnFormClosed;
                NavigateToViewForm().FormClosed += OnFormClosed;
                NavigateToViewForm().Load -= OnFormLoad;
                NavigateToViewForm().Load += OnFormLoad;
                ShowView();
            }

            // This runs on every navigation, including reuse, so a reused form gains an extra
            // subscription each time. Removal from the open set happens on handle destruction, not
            // on close, or on disposal for a form closed before it was shown (it never had a handle).
            NavigateToViewForm().HandleDestroyed += NavigateToViewFormOnHandleDestroyed;

            if (isNewView)
            {
                _openedForms.Add(navigateToView);
                NavigateToViewForm().Disposed += NavigateToViewFormOnHandleDestroyed;
            }

            if (isNewView)
            {
                if (attr.Restorable)
                {
                    // An already loaded view is set up at once; otherwise setup waits for Loaded,
                    // so persisted state is applied to a loaded view.
                    if (navigateToView.IsLoaded)
                    {
                        LoadAndAttachHandlers();
                    }
                    else
                    {
                        navigateToView.Loaded += (sender, args) => LoadAndAttachHandlers();
                    }
                }
                else
                {
                    ShowView();
                }

                if (navigateToView.IsRoot)
                {
                    var existsForm = WinApp.Context.MainForm;
                    // The new form becomes MainForm before the previous main form is closed.
                    WinApp.Context.MainForm = NavigateToViewForm();
                    existsForm?.Close();
                }
            }
            else
            {
                ShowView(true);
            }
            
            // The custom title is set after showing and applies to new and reused views alike.
            if (!options.CustomTitle.IsNullOrEmpty() && navigateToView != null)
            {
                navigateToView.Title = options.CustomTitle;
            }
        }

        /// <summary>
        /// Compares form references and returns null when the sender belongs to no tracked view.
        /// </summary>
        private BaseView FindViewBySender(object sender)
        {
            var form = (Form)sender;
            return _openedForms.FirstOrDefault(f => ((Form)f.NativeWebWindow) == form);
        }

        /// <summary>
        /// Can run both on handle destruction and on disposal; the later call finds no view, and
        /// removing null from the set changes nothing.
        /// </summary>
        private void NavigateToViewFormOnHandleDestroyed(object sender, EventArgs e) => _openedForms.Remove(FindViewBySender(sender));

        private void OnVisualStateChanged(object sender, EventArgs e) => _viewPersistence.SaveVisualState((BaseView)sender);

        /// <summary>
        /// Each load of a tracked form marks its view as not closed in persistence.
        /// </summary>
        private void OnFormLoad(object sender, EventArgs e)
        {
            var view = FindViewBySender(sender);
            if (view != null)
            {
                _viewPersistence.SetClosed(view, false);
            }
        }

        /// <summary>
        /// Unhooks the load, close and visual-state handlers, then saves the final visual state
        /// with the true flag; the view leaves the open set only when its handle is destroyed.
        /// </summary>
        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            var form = (Form)sender;
            form.FormClosed -= OnFormClosed;
            form.Load -= OnFormLoad;
            var view = FindViewBySender(sender);
            if (view != null)
            {
                view.VisualStateChanged -= OnVisualStateChanged;
                _viewPersistence.SaveVisualState(view, true);
            }
        }
    }
}
