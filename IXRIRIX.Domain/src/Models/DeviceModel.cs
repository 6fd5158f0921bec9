/*
 * Takes a snapshot of a device's identity, load info, available features and dialing endpoints.
 * The static factory calls the private constructor, which queries the device once. Later changes
 * to the device are not reflected.
 */
using System;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Domain.Models
{
    public class DeviceModel
    {
        public static DeviceModel FromDevice(IDevice device)
        {
            return new DeviceModel(device);
        }

        private DeviceModel(IDevice device)
        {
            Id = device.Id;
            IsVirtual = device.IsVirtual;
            DeviceType = device.DeviceType;
            LoadInfo = device.LoadInfo;
            // Tries every FeatureType value and keeps those for which the device returns a
            // feature. Distinct drops repeats that Enum.GetValues yields when two enum names share
            // one value.
            Features = Enum.GetValues(typeof(FeatureType))
                .Cast<FeatureType>()
                .Where(w => device.GetFeature(w) != null)
                .Distinct()
                .ToArray();

            // This must run after Id and LoadInfo are set, because each DialingEndpointModel reads
            // the device's Id and LoadInfo through `this`. When TelephonyFeature() returns null,
            // the `?.` short-circuits the rest of the chain and DialingEndpoints stays null rather
            // than empty.
            DialingEndpoints = device
                .TelephonyFeature()?
                .DialingEndpoints
                .ToArrayWithNullCheck()
                .Select(s => new DialingEndpointModel(this, s))
                .ToArray();
        }

        public DialingEndpointModel[] DialingEndpoints { get; }

        public bool IsVirtual { get; private set; }
        public DeviceType DeviceType { get; private set; }
        public DeviceLoadInfo LoadInfo { get; private set; }
        public FeatureType[] Features { get; private set; }
        public string Id { get; private set; }
    }
}
