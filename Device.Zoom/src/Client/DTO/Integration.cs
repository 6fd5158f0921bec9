/*
 * Holds a single integration flag bound from its JSON key.
 */
using Newtonsoft.Json;

namespace Device.Zoom.Client.DTO
{
    public class Integration
    {
        [JsonProperty("linkedin_sales_navigator")]
        public bool LinkedinSalesNavigator { get; set; }
    }
}
