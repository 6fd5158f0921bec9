/*
 * Keeps per-view visual state in memory, keyed by a view id, and stores it in preferences under
 * "Views" as a JSON list of ViewVisualState. FromPreferences reads that list, resolves each stored
 * type name and rebuilds the saved state object, so the id comes from the same inputs as for a
 * live view: its type and its state. Entries whose type cannot be found are dropped.
 * SaveVisualState and SetClosed rewrite the whole list after each change. Restore opens every
 * entry that is not marked closed through the view service.
 */
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Utils;
using IXRIRIX.Presentation.Services;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;


namespace IXRIRIX.Presentation.Misc
{
    public partial class ViewPersistence
    {
        private readonly Dictionary<string, ViewVisualState> _viewStates;

        public static ViewPersistence FromPreferences()
        {
            string viewsSerialized = Preferences.Default.GetStringOrDefault("Views");

            Dictionary<string, ViewVisualState> viewStates = new Dictionary<string, ViewVisualState>();

            // A null or empty preference means nothing is stored, and the instance starts empty.
            if (!viewsSerialized.IsNullOrEmpty())
            {
                var states = JsonConvert.DeserializeObject<List<ViewVisualState>>(viewsSerialized);

                foreach (ViewVisualState state in states)
                {
                    var viewType = TypeUtils.FindTypesByName(state.ViewTypeFullName).FirstOrDefault();
                    if (viewType == null)
                        continue;

                    StateObject stateObject = null;
                    if (state.SavedStateObject != null)
                        stateObject = StateObject.Load(state.SavedStateObject, true);

                    // If two stored entries produce the same id, the later one overwrites the
                    // earlier.
                    var id = CalculateViewId(viewType, stateObject, out _);
                    viewStates[id] = state;
                }
            }

            return new ViewPersistence(viewStates);
        }

        private static string CalculateViewId(IView view, out bool saveState)
        {
            return CalculateViewId(view.GetType(), view.State, out saveState);
        }

        private ViewPersistence(IDictionary<string, ViewVisualState> state=null)
        {
            // Copies the entries into a new dictionary, so later changes do not touch the caller's
            // map; null gives an empty dictionary.
            _viewStates = state?.ToDictionary(d => d.Key, d => d.Value) ?? new Dictionary<string, ViewVisualState>();
        }

        public void SetClosed(IView view, bool closed)
        {
            var viewId = CalculateViewId(view, out _);
            // Only views that already have an entry are updated; an unknown id is ignored and
            // nothing is saved.
            if (_viewStates.TryGetValue(viewId, out var viewVisualState))
            {
                viewVisualState.IsClosed = closed;
                Save();
            }
        }

        private void Save()
        {
            List<ViewVisualState> states = new List<ViewVisualState>(_viewStates.Values);
            var serialized = JsonConvert.SerializeObject(states);
            Preferences.Default.SetString("Views", serialized);
        }

        public void SaveVisualState(IView view, bool isClosed = false)
        {
            var viewId = CalculateViewId(view, out var saveState);

            var visualState = new Dictionary<string, string>();
            view.SaveVisualState(visualState);

            // Replaces any earlier entry for this id. The state object is serialized only when
            // saveState is true; otherwise SavedStateObject is null.
            _viewStates[viewId] = new ViewVisualState(view.GetType().FullName, saveState ? view.State?.Save(true) : null)
            {
                IsClosed = isClosed,
                VisualState = visualState
            };

            Save();
        }

        public void LoadVisualState(IView view)
        {
            var id = CalculateViewId(view, out _);
            // A view with no stored entry is passed null.
            var state = _viewStates.GetValueOrDefault(id);

            view.LoadVisualState(state?.VisualState);
        }

        public void Restore(IViewService viewService, object context)
        {
            // Copies the values first, so changes made to _viewStates while navigating cannot
            // break the loop.
            var states = _viewStates.Values.ToArray();

            foreach (ViewVisualState state in states)
            {
                var type = TypeUtils.FindTypesByName(state.ViewTypeFullName).First();
                if (!state.IsClosed)
                {
                    StateObject stateObject = null;
                    if (state.SavedStateObject != null)
                        stateObject = StateObject.Load(state.SavedStateObject, true);

                    viewService.NavigateTo(new NavigateOptions(type, context)
                    {
                        State = stateObject
                    });
                }
            }
        }
    }
}
