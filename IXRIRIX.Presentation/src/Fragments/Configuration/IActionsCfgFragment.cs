/*
 * Declares a fragment with one boolean edit-action preference that callers both read and set.
 */
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IActionsCfgFragment : IFragment
    {
        bool PreferEditAction { get; set; }
    }
}
