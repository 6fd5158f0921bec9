/*
 * Declares a fragment with one Teams chat flag that callers read and set.
 */
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IPresenceTeamsCfgFragment : IFragment
    {
        bool ChatThroughTeams { get; set; }
    }
}
