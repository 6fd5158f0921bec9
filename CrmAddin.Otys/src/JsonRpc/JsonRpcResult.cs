/*
 * Shape of a JSON-RPC reply: a non-null Error marks failure, and JsonRpcClient checks it before
 * using Result.
 */
using IXRIRIX.Common.Misc;

namespace CrmAddin.Otys.JsonRpc
{
    internal class JsonRpcResult<T>
    {
        public int Id { get; set; }
        public JsonRpcError Error { get; set; }
        public T Result { get; set; }
    }
}
