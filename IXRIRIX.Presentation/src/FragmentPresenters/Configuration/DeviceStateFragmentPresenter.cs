/*
 * Shows the state of every non-virtual device in the session's device hub. On attach, the _items
 * collection is refilled with one view model per device, each activated with this presenter as
 * owner, and the collection is handed to the fragment. On detach, each item is deactivated but
 * stays in the list until the next attach clears it.
 */
using System.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration
{
    public class DeviceStateFragmentPresenter : FragmentPresenter<IDeviceStateFragment>, ViewModelWithLifecycle.IOwner
    {
        private readonly UcSession _session;
        private readonly ObservableCollectionEx<DeviceStateViewModel> _items = new ObservableCollectionEx<DeviceStateViewModel>();

        public DeviceStateFragmentPresenter(UcSession session, IViewPresenter parent)
            :
            base(parent)
        {
            _session = session;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();

            // Clearing first stops a repeated attach from adding a second copy of each device.
            _items.Clear();
            _items.AddRange(_session.DeviceHub.AllDevices.Where(w => w.IsVirtual == false)
                .Select(s => new DeviceStateViewModel(s).ActivateInline(this)));

            base.Fragment.DeviceStates = _items;
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();

            _items.ForEach(f => f.Deactivate(this));
        }
    }
}
