/*
 * Describes the CRM configuration list returned by GetInternalCrmConfigs. The reply holds a result
 * plus a Data object containing an Items array. Each item carries identifiers, a type, a
 * configuration string and a nested block of shared settings. Newtonsoft maps each property from
 * the JSON key given in its attribute, so changing a key string breaks the mapping.
 */
using Newtonsoft.Json;

namespace Device.Daldevan.Client.DTO
{
    public class CrmConfigDto: BaseDtoWithData<CrmConfigDto.DataDto>
    {
        public  class DataDto
        {
            [JsonProperty("Items")]  
            public ItemDto[] Items { get; set; }
        }

        public class CrmConfigurationCommonDto
        {
            [JsonProperty("Cached")]
            public bool Cached { get; set; }

            /// <summary>
            /// Read together with CacheFrequencyUnit, which carries the unit as free text.
            /// </summary>
            [JsonProperty("CacheFrequency")]
            public int CacheFrequency { get; set; }

            [JsonProperty("CacheFrequencyUnit")]
            public string CacheFrequencyUnit { get; set; }

            [JsonProperty("AutoPopOption")]
            public string AutoPopOption { get; set; }

            [JsonProperty("CreateActivityOnCallEnd")]
            public bool CreateActivityOnCallEnd { get; set; }

            [JsonProperty("ShowActivityOnCall")]
            public bool ShowActivityOnCall { get; set; }

            [JsonProperty("EnableActivitiesOnInternalNumbers")]
            public bool EnableActivitiesOnInternalNumbers { get; set; }

            [JsonProperty("RelatedDataEnabled")]
            public bool RelatedDataEnabled { get; set; }
        }

        public class ItemDto
        {
            [JsonProperty("CRMConfigurationID")]
            public string CrmConfigurationId { get; set; }

            [JsonProperty("Description")]
            public string Description { get; set; }

            [JsonProperty("CRMType")]
            public string CrmType { get; set; }

            /// <summary>
            /// Kept as a raw string; nothing in this code parses it further.
            /// </summary>
            [JsonProperty("CRMConfiguration")]
            public string CrmConfiguration { get; set; }

            /// <summary>
            /// Null when the JSON omits the key or sets it to null, so check before reading its
            /// flags.
            /// </summary>
            [JsonProperty("CRMConfigurationCommon")]
            public CrmConfigurationCommonDto CrmConfigurationCommon { get; set; }
        }


        

    }
  
}
