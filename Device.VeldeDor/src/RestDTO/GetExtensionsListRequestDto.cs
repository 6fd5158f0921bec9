using Newtonsoft.Json;

namespace Device.VeldeDor.Client.RestDTO
{
    /// <summary>
    /// Request to the API.
    /// </summary>
    public class GetExtensionsListRequestDto
    {
        /// <summary>
        /// The internal ID of a root customer hierarchy to display its account list.
        /// </summary>
        [JsonProperty("i_customer")]
        public long? ICustomer { get; set; }

        /// <summary>
        /// The maximum amount of items to be displayed per page 
        /// </summary>
        [JsonProperty("limit")]
        public int? Limit { get; set; }

        /// <summary>
        /// The ordinal number of the first item to be displayed. Items are numbered starting from 0.
        /// </summary>
        [JsonProperty("offset")]
        public int? Offset { get; set; }
    }
}
