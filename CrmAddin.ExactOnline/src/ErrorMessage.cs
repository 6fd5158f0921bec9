/*
 * Pairs a message text with its language tag as JSON-mapped properties.
 */
using Newtonsoft.Json;

namespace CrmAddin.ExactOnline
{
    [JsonObject]
    public class ErrorMessage
    {
        public string Lang { get; set; }

        public string Value { get; set; }
    }
}
