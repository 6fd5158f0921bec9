/*
 * Builds JSON-RPC request objects whose properties serialize in snake_case, with null members
 * dropped. GetRequest calls the method "<resource>.get" and keeps its two-slot params array,
 * filters then options, matching its fields by rebuilding it whenever Options is assigned.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Gripp.Api {
   [JsonObject(
      ItemNullValueHandling = NullValueHandling.Ignore,
      NamingStrategyType = typeof(SnakeCaseNamingStrategy)
   )]
   internal class JsonRpcRequest {
      public string Method { get; }

      public object[] Params { get; protected set; }

      public int Id { get; set; }

      internal JsonRpcRequest(int requestId, string method, object[] @params) {
         Id = requestId;
         Method = method;
         Params = @params;
      }
   }

   internal class GetRequest : JsonRpcRequest {
      private Filter[] _filters;
      private Options _options;

      internal Options Options {
         get => _options;
         set {
            _options = value;
            // Rebuilds the whole array so the serialized params carry the new options, and keeps
            // the filters in slot 0.
            Params = new object[] { _filters, _options };
         }
      }

      internal GetRequest(int requestId, string resource, Filter[] filters, Options options)
         : base(requestId, resource + ".get", new object[] { filters, options }) {
         // This must come before the Options assignment, because that setter copies _filters into
         // Params.
         _filters = filters;
         Options = options;
      }
   }
}
