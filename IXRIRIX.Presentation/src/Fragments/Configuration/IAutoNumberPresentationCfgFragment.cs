/*
 * Declares a fragment with an Anp enable flag and a number matching mode. It also holds a default
 * Anp outgoing number, picked by id from a write-only collection.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IAutoNumberPresentationCfgFragment : IFragment
    {
        bool AnpEnabled { get; set; }
        AutoNumberMatching NumberMatching { get; set; }
        string SelectedDefaultAnpOutgoingNumberId { get; set; }
        ObservableCollectionEx<OutgoingNumberViewModel> DefaultAnpOutgoingNumbers { set; }
    }
}
