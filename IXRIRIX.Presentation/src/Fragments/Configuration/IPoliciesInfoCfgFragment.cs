/*
 * Declares a display-only fragment that is handed the policy detail text.
 */
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IPoliciesInfoCfgFragment : IFragment
    {
        string PolicyDetails { set; }
    }
}
