/*
 * Carries the detail part of a JSON-RPC error; Context stays an untyped JObject, so any keys can
 * be read.
 */
using Newtonsoft.Json.Linq;

namespace CrmAddin.Odoo.JsonRpc
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class JsonRpcErrorData
    {
        public string[] Arguments { get; set; }
        public JObject Context { get; set; }
        public string Debug { get; set; }
        public string Message { get; set; }
        public string Name { get; set; }
    }
}
