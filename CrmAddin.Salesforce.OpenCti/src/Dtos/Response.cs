/*
 * Reply to a Request, matched to it by Id; Result holds the returned JSON value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Salesforce.OpenCti.Dtos
{
    [JsonObject]
    public class Response
    {
        public string Id { get; set; }
        public JToken Result { get; set; }
    }
}
