/*
 * Holds the error object of a JSON-RPC reply: numeric code, message and detail data.
 */
namespace CrmAddin.Odoo.JsonRpc
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class JsonRpcError
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public JsonRpcErrorData Data { get; set; }
    }
}
