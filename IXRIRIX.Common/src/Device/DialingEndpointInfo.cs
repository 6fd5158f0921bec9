/*
 * Serializable data copy of a dialing endpoint, as stored in DeviceProfile.DialingEndpoints; it
 * has settable properties and no feature reference.
 */
using System;

namespace IXRIRIX.Common.Device
{
    [Serializable]
    public class DialingEndpointInfo
    {
        public DialingEndpointInfo(string id, string lineId, string name, DeviceClass deviceClass, bool isPrimary = false)
        {
            this.Id = id;
            this.LineId = lineId;
            this.Name = name;
            this.DeviceClass = deviceClass;
            this.IsPrimary = isPrimary;
        }

        public static DialingEndpointInfo XsiNoneSet(string name)
        {
            // Special "none set" entry with the Multi class and Ordinal -1; the initializer sets
            // IsPrimary to true, overriding the false passed to the constructor.
            return new DialingEndpointInfo("xsi:none", "xsi:none", name, DeviceClass.Multi, false) { Ordinal = -1, IsPrimary = true };
        }

        public string Id { get; set; }
        public string LineId { get; set; }
        public string Name { get; set; }
        public bool IsPrimary { get; set; }
        public int Ordinal { get; set; }
        public DeviceClass DeviceClass { get; set; }
    }
}
