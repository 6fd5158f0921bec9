/*
 * Holds one device record that Newtonsoft.Json reads and writes. Each property is bound to the
 * camelCase key named in its JsonProperty attribute.
 */
using Newtonsoft.Json;
using System;

namespace Device.Goto.Client.DTO
{
    public class Device
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("lineAssignmentId")]
        public string LineAssignmentId { get; set; }

        [JsonProperty("macAddress")]
        public string MacAddress { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// If the JSON leaves out mobile or presenceEnabled, the property keeps the bool default of
        /// false, so a missing key looks the same as an explicit false.
        /// </summary>
        [JsonProperty("mobile")]
        public bool Mobile { get; set; }

        [JsonProperty("presenceEnabled")]
        public bool PresenceEnabled { get; set; }

        [JsonProperty("sipUsername")]
        public string SipUsername { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
