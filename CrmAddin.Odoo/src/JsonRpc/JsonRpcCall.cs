/*
 * Builds a JSON-RPC 2.0 request with method "call" around a caller-supplied parameter dictionary,
 * giving each new instance a random id.
 */
using System.Collections.Generic;
using IXRIRIX.Common.Misc;

namespace CrmAddin.Odoo.JsonRpc
{
    internal class JsonRpcCall
    {
        public int Id { get; set; } = AlwaysRandom.Next(1, int.MaxValue);
        public string Jsonrpc { get; set; } = "2.0";
        public string Method { get; set; } = "call";
        public Dictionary<string, object> Params { get; set; }

        internal JsonRpcCall(Dictionary<string, object> parameters)
        {
            Params = parameters;
        }
    }
}
