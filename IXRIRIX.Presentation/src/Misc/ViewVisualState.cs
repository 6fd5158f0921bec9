/*
 * A serializable record for one view: its type's full name and an optional saved state string,
 * fixed at construction, plus a mutable map of string visual state and a closed flag.
 */
using System;
using System.Collections.Generic;


namespace IXRIRIX.Presentation.Misc
{
    [Serializable]
    public class ViewVisualState
    {
        public ViewVisualState(string viewTypeFullName, string savedStateObject)
        {
            ViewTypeFullName = viewTypeFullName;
            SavedStateObject = savedStateObject;
        }

        public string ViewTypeFullName { get; }

        public string SavedStateObject { get; }

        public Dictionary<string, string> VisualState { get; set; }

        public bool IsClosed { get; set; }
    }
}
