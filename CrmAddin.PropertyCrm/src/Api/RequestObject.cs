/*
 * Pairs a token with a JSON data payload as one request body for serialization.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.PropertyCrm.Api
{

    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class RequestObject
    {
        public string Token { get; set; }

        public JObject Data { get; set; }

        /// <summary>
        /// Internal, so only this assembly builds requests.
        /// </summary>
        internal RequestObject(string token, JObject data)
        {
            Token = token;
            Data = data;
        }
    }
}
