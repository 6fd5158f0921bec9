/*
 * Opens, reuses and tracks views for the Mac app. NavigateTo resolves the target type from a role
 * or from the given type. Its ViewBehaviourAttribute decides whether an open view is reused by
 * type or by state; if none is reused, the factory creates one and it is shown. Open views stay in
 * a set until their Gone event, when their visual state is saved as closed. Restorable views load
 * saved visual state and save it on each change.
 */
using System;
using System.Linq;
using System.Reflection;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.X.Views;

namespace TalraDexMac {
    public class MacViewService : IViewService, IDisposable {
		readonly IViewFactory _viewFactory;
        Type _pendingViewType;
        StateObject _pendingStateObject;
        readonly System.Collections.Generic.HashSet<IView> _openedForms = new();
		readonly ViewPersistence _viewPersistence = ViewPersistence.FromPreferences();


		public MacViewService(IViewFactory viewFactory) {
			_viewFactory = viewFactory;
		}
		public void Restore(object context) {
			_viewPersistence.Restore(this, context);
		}
		public void NavigateTo(NavigateOptions options) {
			var viewType = options.ViewRole.IsNullOrEmpty() ? options.ViewType : _viewFactory.GetViewTypeByRole(options.ViewRole);
			var state = options.State;

			// Types without the attribute are treated as CreateNewOne and shown on navigate.
			var attr = (ViewBehaviourAttribute)viewType.GetCustomAttribute(typeof(ViewBehaviourAttribute)) ?? new ViewBehaviourAttribute(ViewCreationMethod.CreateNewOne) { ShowOnNavigate = true };
            bool isNew = false;

			IView navigateToView = null;
			IView parent = null;
			switch (attr.ViewCreationMethod) {
				case ViewCreationMethod.CreateNewOne:
                    // The pending fields are set only while CreateView runs, so a nested
                    // navigation to the same type during construction is ignored.
                    if (_pendingViewType != null && viewType == _pendingViewType) {
                        return;
                    }
					// An already open instance of this type is reused when there is one.
					navigateToView = _openedForms.FirstOrDefault(viewType.IsInstanceOfType);
					break;
				case ViewCreationMethod.ReuseByState:
                    // Without state there is nothing to match on, so the navigation is dropped.
                    if (state == null) {
                        return;
                    }
                    if (_pendingStateObject != null && state.Equals(_pendingStateObject)) {
                        return;
                    }
                    navigateToView = _openedForms.Where(w => w.State != null).FirstOrDefault(x => x.State != null && x.State.Equals(state));
					break;
			}

			void ShowIfNeed(bool force=false) {
				if (attr.ShowOnNavigate || force)
					if (navigateToView is BaseView baseView)
						baseView.Show();
			}

			if (navigateToView == null) {
				_pendingViewType = viewType;
				_pendingStateObject = state;
				navigateToView = _viewFactory.CreateView(viewType);
				navigateToView.State = state;
                if (navigateToView is BaseView baseView) {
                    baseView.Gone += NavigateToView_Gone;
                }
                isNew = true;

				_pendingViewType = null;
				_pendingStateObject = null;

				// A new root view replaces the currently open root, which is closed after the
				// title is set.
				if (navigateToView.IsRoot) {
					parent = _openedForms.FirstOrDefault(f => f.IsRoot);
				}

				_openedForms.Add(navigateToView);

				if (isNew)
					if (attr.Restorable) {
						if (navigateToView is BaseView baseView1) {  // BaseView usually loaded later asynchronously
							if (baseView1.IsLoaded)
								LoadSaveState();
							else
								baseView1.Loaded += (sender, args) => LoadSaveState();
						} else {
							_viewPersistence.LoadVisualState(navigateToView);
							ShowIfNeed();
						}

						void LoadSaveState() {
							// Removing the handler first keeps it attached only once if this runs
							// more than once.
							navigateToView.VisualStateChanged -= View_VisualStateChanged;
							navigateToView.VisualStateChanged += View_VisualStateChanged;
							_viewPersistence.LoadVisualState(navigateToView);
							ShowIfNeed();
						}
					} else {
						ShowIfNeed();
					}
			} else {
                // A reused view always gets the new state and is shown even when ShowOnNavigate is
                // false.
                navigateToView.State = state;
                ShowIfNeed(true);
            }

            if (!options.CustomTitle.IsNullOrEmpty()) {
                navigateToView.Title = options.CustomTitle;
            }

            if (parent is BaseView bw) {
                bw.Close();
            }
        }

		void View_VisualStateChanged(object sender, EventArgs e) {
			var bw = (BaseView)sender;
			_viewPersistence.SaveVisualState(bw);
		}

		/// <summary>
		/// Drops a view from the open set once it is gone and saves its final visual state with
		/// isClosed set.
		/// </summary>
		void NavigateToView_Gone(object sender, EventArgs e) {
			var bw = (BaseView)sender;
			bw.Gone -= NavigateToView_Gone;
			_openedForms.Remove(bw);

			var windo = (IView)bw;
			windo.VisualStateChanged -= View_VisualStateChanged;
			_viewPersistence.SaveVisualState(windo, isClosed: true);
		}

        public void Dispose() {
            foreach (var w in _openedForms.OfType<BaseView>()) {
                // Unsubscribing before Close means the handler cannot remove entries from the set
                // during this enumeration.
                w.Gone -= NavigateToView_Gone;
                w.Close();
                w?.Dispose();
            }
        }
    }
}
