/*
 * Shows a device's load information: type, class, endpoint, identity and a translatable features
 * string. The load-info constructor sets initial values: the class name as endpoint, an empty
 * identity and "(Not loaded)" as features. The DeviceModel constructor chains to it, overwrites
 * these with the device's dialing endpoints and features, and then translates again so the
 * translated features text matches.
 */
using System;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.ViewModels
{
    public class DeviceLoadInfoViewModel : TranslatableViewModel
    {
        private const string NotLoaded = "(Not loaded)";

        private bool _enabled;
        private string _deviceFeatures;
        private string _translatedDeviceFeatures;

        public DeviceLoadInfoViewModel(DeviceLoadInfo loadInfo)
        {
            Id = loadInfo.Id;

            DeviceType = loadInfo.DeviceType.ToString();
            DeviceClass = loadInfo.DeviceClass;
            // Without a device model, the endpoint text is just the class name.
            DeviceEndpoint = loadInfo.DeviceClass.ToString();
            DeviceIdentity = "";
            DeviceFeatures = NotLoaded;
            DeviceClassDescription = DeviceClass.GetDescription();

            // Translates now so TranslatedDeviceFeatures holds the initial features text from the
            // start.
            Translate(null);
        }

        public DeviceLoadInfoViewModel(DeviceModel deviceModel) : this(deviceModel.LoadInfo)
        {
            // One endpoint per line, with names and ids taken in the same order, so line n of
            // DeviceEndpoint pairs with line n of DeviceIdentity.
            DeviceEndpoint = string.Join(Environment.NewLine, deviceModel.DialingEndpoints.Select(s => s.Name)) ?? "";
            DeviceIdentity = string.Join(Environment.NewLine, deviceModel.DialingEndpoints.Select(s => s.Id)) ?? "";
            DeviceFeatures = string.Join(", ", deviceModel.Features);
            // Features were replaced after the chained constructor translated, so translation runs
            // again.
            Translate(null);
        }

        public bool Enabled
        {
            get => _enabled;
            set => SetField(ref _enabled, value, nameof(Enabled));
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

        public string DeviceClassDescription { get; }

        public string DeviceType { get; }

        public DeviceClass DeviceClass { get; }

        public string DeviceEndpoint { get; }
        public string DeviceIdentity { get; }

        /// <summary>
        /// Combines class and type, for example a class X of type Y gives "X (Y)".
        /// </summary>
        public string DeviceDescription => $"{DeviceClass} ({DeviceType})";
    }
}
