/*
 * Device list view. Devices can be read and set, while dialing endpoints are write-only. The
 * preferred endpoint id is kept in a property and announced through
 * PreferredDialingEndpointChanged as a GenericIdEventArgs.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using System;
    using IXRIRIX.Common.Misc;
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.EventArgs;
    using IXRIRIX.Presentation.ViewModels;

    public interface IDeviceListFragment : IFragment
    {
        ObservableCollectionEx<DeviceViewModel> Devices { get; set; }

        ObservableCollectionEx<DialingEndpointViewModel> DialingEndpoints { set; }

        event EventHandler<GenericIdEventArgs> PreferredDialingEndpointChanged;

        string PreferredDialingEndpointId { get; set; }
    }
}
