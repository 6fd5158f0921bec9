/*
 * Error body with a code and a nested ErrorMessage.
 */
using Newtonsoft.Json;

namespace CrmAddin.ExactOnline.Types
{
    [JsonObject]
    public class ErrorDto
    {
        public string Code { get; set; }

        public ErrorMessage Message { get; set; }
    }
}
