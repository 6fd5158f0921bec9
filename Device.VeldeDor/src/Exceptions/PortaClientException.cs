/*
 * Error that keeps a code and a message separately. Its base Exception message reads as the
 * message followed by the code in parentheses, and it can carry an inner exception.
 */
using System;

namespace Device.VeldeDor.Client.Exceptions
{
    public class PortaClientException : Exception
    {
        public string Code { get; }
        public string Message { get; }

        public PortaClientException(string code, string message, Exception inner = null) : base($"{message} ({code})", inner)
        {
            Code = code;
            Message = message;
        }
    }
}
