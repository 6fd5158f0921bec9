/*
 * Carries one call queue's queue_name, description, domain and huntgroup_option as JSON strings;
 * an absent key leaves its property null after deserialization.
 */
namespace Device.VelnoRel.Client.DTO.Json
{
    using Newtonsoft.Json;

    public class CallQueueDto
    {
        [JsonProperty("queue_name")]
        public string QueueName { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("domain")]
        public string Domain { get; set; }

        [JsonProperty("huntgroup_option")]
        public string HuntgroupOption { get; set; }
    }
}
