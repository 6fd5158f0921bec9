/*
 * Deserialization target for a search response, keeping each hit as a raw JSON object.
 */
using Newtonsoft.Json.Linq;

namespace CrmAddin.Belnono.Api
{
    public class SearchResponse
    {
        public JObject[] Hits { get; set; }
    }
}
