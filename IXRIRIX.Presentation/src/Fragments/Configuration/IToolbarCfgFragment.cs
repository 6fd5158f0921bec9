/*
 * Declares a fragment with one toolbar always-on-top flag that callers read and set.
 */
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IToolbarCfgFragment : IFragment
    {
        bool ToolbarAlwaysOnTop { get; set; }
    }
}
