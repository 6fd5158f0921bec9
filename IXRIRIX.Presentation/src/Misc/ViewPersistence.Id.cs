using System;
using System.Reflection;
using IXRIRIX.Common;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Misc
{
    public partial class ViewPersistence
    {
        // One id per view type; views made one per state are told apart, and recreated, by their state.
        private static string CalculateViewId(Type viewType, StateObject state, out bool saveState)
        {
            var behaviour = viewType.GetCustomAttribute<ViewBehaviourAttribute>();
            saveState = state != null && behaviour?.ViewCreationMethod == ViewCreationMethod.SingleOfAState;
            return saveState ? viewType.FullName + "|" + state.Id : viewType.FullName;
        }
    }
}
