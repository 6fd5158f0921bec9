using Newtonsoft.Json;

namespace CrmAddin.Pipedrive.Api
{
    // A Pipedrive activity of type "call", as posted to activities.
    internal class CallActivity
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        public bool ShouldSerializeId() => Id != 0;

        [JsonProperty("type")]
        public string Type { get; set; } = "call";

        [JsonProperty("subject")]
        public string Subject { get; set; }

        [JsonProperty("done")]
        public bool Done { get; set; }

        [JsonProperty("due_date")]
        public string DueDate { get; set; }

        [JsonProperty("due_time")]
        public string DueTime { get; set; }

        [JsonProperty("duration")]
        public string Duration { get; set; }

        [JsonProperty("note")]
        public string Note { get; set; }

        [JsonProperty("person_id")]
        public int PersonId { get; set; }
    }
}
