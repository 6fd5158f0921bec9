/*
 * Declares a fragment that receives dialing endpoints write-only. It reports two option flags and
 * a preferred endpoint id, all read-only.
 */
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IDeviceSelectorCfgFragment : IFragment
    {
        bool WithXsiNoneSet { get; }
        bool WithArtificialTeams { get; }
        ObservableCollectionEx<DialingEndpointViewModel> Endpoints { set; }
        string PreferredEndpointId { get; }
    }
}
