/*
 * Defines OtysException, the type JsonRpcClient throws for login, transport, server and
 * photo-download failures, and JsonRpcError, the code and message of a failed reply.
 */
using System;

namespace CrmAddin.Otys.JsonRpc
{
    public class OtysException : Exception
    {
        public OtysException(string message) : base(message)
        {
        }

        public OtysException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public OtysException()
        {
        }
    }
    internal class JsonRpcError
    {
        public int Code { get; set; }
        public string Message { get; set; }
    }
}
