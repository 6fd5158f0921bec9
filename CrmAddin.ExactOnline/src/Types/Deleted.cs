/*
 * Deserialization target for Deleted entries; JSON members without a matching property are ignored
 * instead of causing an error.
 */
using Newtonsoft.Json;

namespace CrmAddin.ExactOnline.Types
{
    [JsonObject(MissingMemberHandling = MissingMemberHandling.Ignore)]
    public class Deleted
    {
        public long Timestamp { get; set; }

        public string ID { get; set; }

        public int Division { get; set; }

        public string EntityKey { get; set; }

        public int EntityType { get; set; }
    }
}
