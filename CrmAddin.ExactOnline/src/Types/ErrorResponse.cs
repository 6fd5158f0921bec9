/*
 * Top-level error JSON, wrapping one ErrorDto under Error.
 */
using Newtonsoft.Json;

namespace CrmAddin.ExactOnline.Types
{
    [JsonObject]
    public class ErrorResponse
    {
        public ErrorDto Error { get; set; }
    }
}
