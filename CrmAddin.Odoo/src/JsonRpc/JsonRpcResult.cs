/*
 * Wraps a JSON-RPC reply, with Result typed by T and Error set on failure.
 */
namespace CrmAddin.Odoo.JsonRpc
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class JsonRpcResult<T>
    {
        public int Id { get; set; }
        public string Jsonrpc { get; set; }
        public JsonRpcError Error { get; set; }

        public T Result { get; set; }
    }
}
