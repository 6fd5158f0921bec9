/*
 * Declares a fragment that lists the preference names it needs. It is loaded one name and value
 * pair at a time and raises an event to save a preference.
 */
using System.Collections.Generic;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.EventArgs;

namespace IXRIRIX.Presentation.Fragments
{
    public interface IPreferencesFragment : IFragment
    {
        IEnumerable<string> RequiredPreferences { get; }
        void LoadPreference(string name, string value);
        event System.EventHandler<PreferenceEventArgs> SavePreference;
    }
}
