/*
 * Maps the device list for remote call control. The JSON nests an array under "devices", then
 * under "device".
 */
namespace Device.Telepo.Client.RestDTO
{
    using Newtonsoft.Json;

    public class CallRemoteListDto
    {
        /// <summary>
        /// Null when the reply has no "devices" key, so check it before reading Devices.Device.
        /// </summary>
        [JsonProperty("devices")]
        public DevicesDto Devices { get; set; }

        public class DeviceDto
        {
            [JsonProperty("ctiCapable")]
            public bool CtiCapable { get; set; }

            [JsonProperty("deviceType")]
            public string DeviceType { get; set; }

            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("subType")]
            public string SubType { get; set; }
        }

        public class DevicesDto
        {
            /// <summary>
            /// Holds one entry per device and may be null or empty when no device is listed.
            /// </summary>
            [JsonProperty("device")]
            public DeviceDto[] Device { get; set; }
        }
    }
}
