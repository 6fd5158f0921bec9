/*
 * Declares a fragment with one offhook dialing flag that callers read and set.
 */
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IOffhookDialingCfgFragment : IFragment
    {
        bool AutomaticOffhokDialingEnabled { get; set; }
    }
}
