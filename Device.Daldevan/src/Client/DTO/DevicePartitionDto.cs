/*
 * Models the device list from GetDevicePartition, with Data.Items holding one entry per device.
 * The optional identifiers match the names in DaldevanRestClient.DeviceFields, which callers pass
 * to request them.
 */
using Newtonsoft.Json;

namespace Device.Daldevan.Client.DTO
{
    public class DevicePartitionDto: BaseDtoWithData<DevicePartitionDto.ItemsDto>
    {

        public class Item
        {
            [JsonProperty("DeviceNumber")]
            public string DeviceNumber { get; set; }

            [JsonProperty("Description")]
            public string Description { get; set; }

            /// <summary>
            /// A JSON null is skipped, leaving the property null. CreateContact compares this value
            /// with the owner's ForeignId.
            /// </summary>
            [JsonProperty("IDOnTelSys", NullValueHandling = NullValueHandling.Ignore)]
            public string IdOnTelSys { get; set; }

            [JsonProperty("IDOnTelSysDivision", NullValueHandling = NullValueHandling.Ignore)]
            public string IdOnTelSysDivision { get; set; }

            [JsonProperty("TelSysUsername")]
            public string TelSysUsername { get; set; }
        }

        public class ItemsDto
        {
            [JsonProperty("Items")]  
            public Item[] Items { get; set; }
        }
    }
    
    
}
