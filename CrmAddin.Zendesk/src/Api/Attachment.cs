/*
 * Maps the snake_case JSON of an attachment: its id, download URL, MIME type and deleted flag.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Zendesk.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    internal class Attachment
    {
        public ulong Id { get; set; }

        public string ContentUrl { get; set; }

        public string ContentType { get; set; }

        public bool Deleted { get; set; }
    }
}
