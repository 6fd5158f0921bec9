/*
 * Deserialized list reply that can hold applications, reports, fields, forms or a page of records,
 * plus a cursor for the next page.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.ZohoCreator.Api
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class ZCListResponse : ZCApiResponse
    {
        public ZCApplication[] Applications { get; set; }
        public ZCComponent[] Reports { get; set; }
        public ZCField[] Fields { get; set; }
        public ZCComponent[] Forms { get; set; }
        /// <summary>
        /// Hides the base single-object Data, so a list reply binds "data" as an array of records.
        /// </summary>
        public new JObject[] Data { get; set; }
        /// <summary>
        /// Being internal, this is not bound from the JSON body by Json.NET's default contract,
        /// which only covers public members.
        /// </summary>
        internal string NextCursor { get; set; }
    }
}
