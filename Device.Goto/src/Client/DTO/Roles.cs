/*
 * Maps the roles object nested inside User, and each flag stays false when its key is absent.
 */
using Newtonsoft.Json;

namespace Device.Goto.Client.DTO
{
    public class Roles
    {
        [JsonProperty("platformAdmin")]
        public bool PlatformAdmin { get; set; }

        [JsonProperty("platformCustomerService")]
        public bool PlatformCustomerService { get; set; }

        [JsonProperty("viewAccount")]
        public bool ViewAccount { get; set; }
    }
}
