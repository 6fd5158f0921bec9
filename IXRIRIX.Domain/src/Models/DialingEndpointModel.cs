/*
 * Describes one dialable endpoint of a device, or the device itself when it has no endpoints. It
 * can be built from load info, a DeviceModel, a live endpoint or endpoint info, and all of these
 * paths end in the private constructor. That constructor fills defaults and derives UniqueId from
 * the device id and endpoint id.
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Language;
using IXRIRIX.Common.Misc;

namespace IXRIRIX.Domain.Models
{
    [System.Serializable]
    public class DialingEndpointModel
    {
        public bool IsXsiNoneSet => Id.Equals("xsi:none");
        public DeviceClass DeviceClass { get; }
        public string DeviceId { get; }
        public bool IsPrimary { get; }
        public int Ordinal { get; }
        public string Name { get; }
        public string Id { get; }
        public string UniqueId { get; }

        /// <summary>
        /// Lazy iterator, so nothing is built until it is enumerated. With no endpoints it yields
        /// exactly one model standing for the whole device: Id is the device id, ordinal is 0 and
        /// it is not primary.
        /// </summary>
        public static IEnumerable<DialingEndpointModel> FromDeviceLoadInfo(DeviceLoadInfo i)
        {
            if (i.DialingEndpoints == null || !i.DialingEndpoints.Any())
            {
                yield return new DialingEndpointModel(
                    i.Id, 
                    i.DeviceClass,
                    i.Id, 
                    i.DeviceName, 
                    0, 
                    false);
            }
            else
            {
                foreach(var d in i.DialingEndpoints.ToEnumerableWithNullCheck())
                {
                    yield return new DialingEndpointModel(i.Id, d.DeviceClass, d);
                }
            }
        }

        /// <summary>
        /// A null endpoint makes a device-level model whose DeviceClass comes from the device's
        /// LoadInfo.
        /// </summary>
        public DialingEndpointModel(DeviceModel device, DialingEndpoint dialingEndpoint = null)
            : this(device.Id, dialingEndpoint?.DeviceClass ?? device.LoadInfo.DeviceClass, dialingEndpoint?.Id, dialingEndpoint?.Name, dialingEndpoint?.Ordinal ?? 0, dialingEndpoint?.IsPrimary ?? false) { }
        public DialingEndpointModel(DialingEndpoint e)
            : this(e.Parent.Device.Id, e.DeviceClass, e.CreateInfo()) { }
        public DialingEndpointModel(string deviceId, DeviceClass deviceClass, DialingEndpointInfo dialingEndpointInfo)
            : this(deviceId, deviceClass, dialingEndpointInfo.Id, dialingEndpointInfo.Name, dialingEndpointInfo.Ordinal, dialingEndpointInfo.IsPrimary) { }

        public static string CalcUniqueId(DialingEndpoint ep)
        {
            return CalcUniqueId(ep.Parent.Device.Id, ep.Id);
        }

        /// <summary>
        /// A null epId is replaced by deviceId. For example, deviceId "d1" with no endpoint gives
        /// DeviceId=d1 and DialingEndpointId=d1, the same as an endpoint whose Id is "d1".
        /// </summary>
        public static string CalcUniqueId(string deviceId, string epId = null)
        {
            return UniqueIdObj
                .Create()
                .Add("DeviceId", deviceId)
                .Add("DialingEndpointId", epId ?? deviceId)
                .Serialize();
        }

        private DialingEndpointModel(string deviceId, DeviceClass devClass, string epId = null, string epName = null, int epOrdinal = 0, bool epIsPrimary = false)
        {
            DeviceId = deviceId;
            DeviceClass = devClass;
            Id = epId ?? deviceId;
            // Without a name, the DeviceClass enum value's name is shown.
            Name = epName ?? devClass.ToString();
            Ordinal = epOrdinal;
            IsPrimary = epIsPrimary;

            // Passing the raw epId gives the same result as passing Id, because CalcUniqueId
            // applies the same fallback.
            UniqueId = CalcUniqueId(deviceId, epId);
        }
    }
}
