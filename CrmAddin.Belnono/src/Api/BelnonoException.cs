/*
 * Exception for API failures. Code holds a value only when the server's error code was passed to
 * the message/code/inner constructor; every other constructor leaves it null. The serialization
 * constructor lets the exception be serialized like other exceptions.
 */
using System;
using System.Runtime.Serialization;

namespace CrmAddin.Belnono.Api
{
    [Serializable]
    internal class BelnonoException : Exception
    {
        internal int? Code { get; }

        public BelnonoException()
        {
        }

        public BelnonoException(string message)
            : base(message)
        {
        }

        public BelnonoException(string message, int code, Exception innerException)
            : base(message, innerException)
        {
            this.Code = code;
        }

        public BelnonoException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected BelnonoException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
