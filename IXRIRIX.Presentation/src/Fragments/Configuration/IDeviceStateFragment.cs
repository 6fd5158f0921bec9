/*
 * Declares a fragment that is given a collection of device state view models, write-only.
 */
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IDeviceStateFragment : IFragment
    {
        ObservableCollectionEx<DeviceStateViewModel> DeviceStates { set; }
    }
}
