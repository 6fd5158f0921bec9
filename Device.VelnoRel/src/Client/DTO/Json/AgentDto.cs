namespace Device.VelnoRel.Client.DTO.Json
{
    using Newtonsoft.Json;

    // One call queue agent entry, read by queue and device.
    public class AgentDto
    {
        [JsonProperty("queue_name")]
        public string QueueName { get; set; }

        [JsonProperty("device")]
        public string Device { get; set; }
    }
}
