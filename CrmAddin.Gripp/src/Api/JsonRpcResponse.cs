/*
 * Shapes for deserializing JSON-RPC replies: a generic envelope holding the result or an error
 * with its code, and ListResult for paged row sets.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Gripp.Api {
   public class JsonRpcResponse<TResult> {
      [JsonProperty("result")]
      public TResult Result { get; set; }

      [JsonProperty("error")]
      public string Error { get; set; }

      [JsonProperty("error_code")]
      public int? ErrorCode { get; set; }

      [JsonProperty("id")]
      public int Id { get; set; }
   }

   public class ListResult {
      [JsonProperty("count")]
      public int Count { get; set; }

      [JsonProperty("rows")]
      public JObject[] Rows { get; set; }

      [JsonProperty("next_start")]
      public int NextStart { get; set; }

      [JsonProperty("more_items_in_collection")]
      public bool MoreItemsInCollection { get; set; }
   }
}
