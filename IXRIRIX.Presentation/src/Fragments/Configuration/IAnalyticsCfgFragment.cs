/*
 * Declares a fragment with one analytics on/off flag that callers read and set.
 */
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IAnalyticsCfgFragment : IFragment
    {
        bool SendAnalytics { get; set; }
    }
}
