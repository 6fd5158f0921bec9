/*
 * Declares a fragment holding a binding list of availabilities and the selected one. It raises a
 * plain event when that selection changes.
 */
using System.ComponentModel;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IMeetingCfgFragment : IFragment
    {
        AvailabilityViewModel SelectedAvailability { get; set; }
        BindingList<AvailabilityViewModel> Availabilities { get; set; }
        event System.EventHandler SelectedAvailabilityChanged;
    }
}
