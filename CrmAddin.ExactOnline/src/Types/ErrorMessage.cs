/*
 * Message text plus its Lang value, nested inside ErrorDto.
 */
using Newtonsoft.Json;

namespace CrmAddin.ExactOnline.Types
{
    [JsonObject]
    public class ErrorMessage
    {
        public string Lang { get; set; }

        public string Value { get; set; }
    }
}
