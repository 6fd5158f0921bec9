/*
 * Declares a fragment with one Webex chat flag that callers read and set.
 */
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IPresenceWebexCfgFragment : IFragment
    {
        bool ChatThroughWebex { get; set; }
    }
}
