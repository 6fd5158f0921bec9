/*
 * Wraps one error object as the Error property of a top-level JSON body.
 */
using Newtonsoft.Json;

namespace CrmAddin.ExactOnline
{
    [JsonObject]
    public class ErrorResponse
    {
        public ErrorDto Error { get; set; }
    }
}
