/*
 * Shows one device's name, type, supported features and a translatable connection state. Features
 * are worked out once in the constructor. The state is recomputed on activation and whenever the
 * device's readiness or telephony hook state changes. InnerActivate subscribes to both events and
 * InnerDeactivate removes them, so the state is tracked only while the view model is active.
 */
using System;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.ViewModels
{
    public class DeviceStateViewModel : TranslatableViewModel
    {
        private readonly IDevice _device;
        private string _name;
        private string _type;
        private string _state;
        private readonly ITelephonyFeature _telephonyFeature;
        private string _translatedState;
        private string _translatedDeviceFeatures;
        private string _deviceFeatures;

        public DeviceStateViewModel(IDevice device)
        {
            _device = device;
            // The telephony feature may be null, and every use below checks for that.
            _telephonyFeature = device.TelephonyFeature();

            // Each FeatureType value is probed on the device, and those it returns a feature for
            // are joined with ", "; Distinct drops enum names that share one value.
            DeviceFeatures = string.Join(", ", ((FeatureType[])Enum.GetValues(typeof(FeatureType))).Where(w => device.GetFeature(w) != null).Distinct().ToArray());

            var switchVersion = device.LoadInfo?.PlatformVersion;
            if (!switchVersion.IsNullOrEmpty()) switchVersion = " - " + switchVersion;

            Name = device.GetDescription();
            Type = device.DeviceType.ToString();

        }

        public string TranslatedDeviceFeatures
        {
            get => _translatedDeviceFeatures;
            set => SetField(ref _translatedDeviceFeatures, value, nameof(TranslatedDeviceFeatures));
        }

        [Translatable(nameof(TranslatedDeviceFeatures))]
        public string DeviceFeatures
        {
            get => _deviceFeatures;
            set => SetField(ref _deviceFeatures, value, nameof(DeviceFeatures));
        }

        public string Name
        {
            get => _name;
            set => SetField(ref _name, value, nameof(Name));
        }

        public string Type
        {
            get => _type;
            set => SetField(ref _type, value, nameof(Type));
        }

        public string TranslatedState
        {
            get => _translatedState;
            set => SetField(ref _translatedState, value, nameof(TranslatedState));
        }

        [Translatable(nameof(TranslatedState))]
        public string State
        {
            get => _state;
            set => SetField(ref _state, value, nameof(State));
        }

        protected override void InnerActivate()
        {
            _device.ReadyChanged += DeviceOnReadyChanged;
            if (_telephonyFeature != null) _telephonyFeature.HookStateChanged += TelephonyFeatureOnHookStateChanged;
            // The state is computed right away so it is current even if no event fires after
            // activation.
            UpdateState();
        }

        private void DeviceOnReadyChanged(object? sender, ReadyChangedEventArgs e)
        {
            // Routed through UiContext so the State change is raised on the UI context.
            UiContext.Execute(UpdateState);
        }

        protected override void InnerDeactivate()
        {
            // Mirrors InnerActivate, with the same null check on the telephony feature.
            _device.ReadyChanged -= DeviceOnReadyChanged;
            if (_telephonyFeature != null) _telephonyFeature.HookStateChanged -= TelephonyFeatureOnHookStateChanged;
        }

        private void UpdateState()
        {
            // Precedence: not ready wins; otherwise a known hook state's description; otherwise
            // "Connected", meaning ready with no telephony feature or an unknown hook state.
            if (!_device.IsReady)
            {
                State = "Not ready";
            }
            else if (_telephonyFeature != null && _telephonyFeature.HookState != HookState.Unknown)
            {
                State = $"{_telephonyFeature.HookState.GetDescription()}";
            }
            else
            {
                State = "Connected";
            }
        }

        private void TelephonyFeatureOnHookStateChanged(object? sender, HookStateChangedEventArgs e)
        {
            UiContext.Execute(UpdateState);
        }
    }
}
