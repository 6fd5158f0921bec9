/*
 * Holds an error's code and its language-tagged message, read from JSON through Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace CrmAddin.ExactOnline
{
    [JsonObject]
    public class ErrorDto
    {
        public string Code { get; set; }

        public ErrorMessage Message { get; set; }
    }
}
