/*
 * Wraps a DeviceModel with a display name and one child view model per dialing endpoint, and owns
 * those children's lifecycle. The children are created once in the constructor. Activating or
 * deactivating this view model does the same to each child, passing itself as owner.
 */
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.ViewModels
{
    public class DeviceViewModel : ViewModelWithLifecycle, ViewModelWithLifecycle.IOwner
    {
        public DeviceViewModel(DeviceModel device)
        {
            Device = device;
            // Falls back to the device class name when the load info has no device name.
            DisplayName = device.LoadInfo.DeviceName ?? device.LoadInfo.DeviceClass.ToString();
            DialingEndpoints = device.DialingEndpoints.ToEnumerableWithNullCheck().Select(s => new DialingEndpointViewModel(s)).ToArray();
        }

        protected override void InnerActivate()
        {
            DialingEndpoints.ForEach(f => f.Activate(this));
        }
		protected override void InnerDeactivate()
		{
			DialingEndpoints.ForEach(f => f.Deactivate(this));
		}


        public DialingEndpointViewModel[] DialingEndpoints { get; }
        public DeviceModel Device { get; }

        private bool _isReady;

        public bool IsReady
        {
            get => _isReady;
            // Only code in this assembly can change readiness; views just observe it.
            internal set => SetField(ref _isReady, value, nameof(IsReady));
        }

        public string DeviceId => Device.Id;
        
        private string _displayName;

        public string DisplayName
        {
            get => _displayName;
            private set => SetField(ref _displayName, value, nameof(DisplayName));
        }
    }
}
