/*
 * Represents one line a telephony feature can dial from. It keeps a reference to that feature so
 * that SetPreferred can hand the choice back to it, and CreateInfo turns it into the serializable
 * DialingEndpointInfo. Default builds a fallback endpoint from the feature's own device.
 */
using System.Threading.Tasks;

using IXRIRIX.Common.Device.Features;

namespace IXRIRIX.Common.Device
{
    public class DialingEndpoint
    {
        public const string XsiNoneSetId = "xsi:none";
        public ITelephonyFeature Parent { get; }
        public string Id { get; }
        public string LineId { get; }
        public string Name { get; }
        public bool IsPrimary { get; }
        public bool IsVirtual { get; }
        public DeviceClass DeviceClass { get; }

        /// <summary>
        /// Settable sort position; Default gives the fallback endpoint int.MaxValue, the largest
        /// possible value.
        /// </summary>
        public int Ordinal { get; set; }
               
        public Task SetPreferred()
        {
            // The owning feature does the work; the returned task is whatever that feature
            // returns.
            return this.Parent.SetPreferredEndpoint(this);
        }

        public DialingEndpoint(ITelephonyFeature parent, string id, string lineId, DeviceClass deviceClass, string name = null, bool isPrimary = false, bool isVirtual = false)
        {
            this.Parent = parent;
            this.Id = id;
            // Line id may be the unique, profile id, or the user's line.
            this.LineId = lineId;
            // The name falls back in this order: the explicit name, the loaded device name, the
            // loaded device class text, then the device type text. LoadInfo may be null, and ?.
            // then turns each middle step into null so the chain moves on; when a name is given,
            // parent is not touched here.
            this.Name = name ?? parent.Device.LoadInfo?.DeviceName ?? parent.Device.LoadInfo?.DeviceClass.ToString() ?? parent.Device.DeviceType.ToString();
            this.DeviceClass = deviceClass;
            this.IsPrimary = isPrimary;
            this.IsVirtual = isVirtual;
        }

        public static DialingEndpoint Default(ITelephonyFeature telephonyFeature)
        {
            // The device Id serves as both Id and LineId, the class falls back to Deskphone when
            // LoadInfo is null, and the endpoint is marked primary and virtual.
            return new DialingEndpoint(telephonyFeature, telephonyFeature.Device.Id, telephonyFeature.Device.Id, telephonyFeature.Device.LoadInfo?.DeviceClass ?? DeviceClass.Deskphone, null, true, true) { Ordinal = int.MaxValue };
        }

        /// <summary>
        /// helper to create DialingEndpointInfo and retain XSI none set flag well-known Id
        /// </summary>
        public DialingEndpointInfo CreateInfo()
        {
            // Ordinal is not passed on, so the info's Ordinal stays at 0.
            return new DialingEndpointInfo(this.Id, this.LineId, this.Name, this.DeviceClass, this.IsPrimary);
        }
    }
}
