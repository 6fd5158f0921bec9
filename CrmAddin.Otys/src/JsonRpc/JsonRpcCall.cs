/*
 * Envelope of one JSON-RPC 2.0 request: method name, positional parameters and a random id drawn
 * when the instance is created.
 */
using IXRIRIX.Common.Misc;

namespace CrmAddin.Otys.JsonRpc
{
    internal class JsonRpcCall
    {
        public string Jsonrpc { get; set; } = "2.0";
        public string Method { get; set; }
        public object[] Params { get; set; }
        public int Id { get; set; } = AlwaysRandom.Next(1, int.MaxValue);

        internal JsonRpcCall(string method, object[] parameters)
        {
            Method = method;
            Params = parameters;
        }
    }
}
