/*
 * Exception for failed Exact Online API calls. It can carry the parsed ErrorResponse next to the
 * message, so callers can read details beyond the text.
 */
using System;
using System.Runtime.Serialization;
using CrmAddin.ExactOnline.Types;

namespace CrmAddin.ExactOnline
{
    [Serializable]
    public class ExactApiException : Exception
    {
        public ErrorResponse Error { get; private set; }

        public ExactApiException() { }
        public ExactApiException(string message) : base(message) { }
        /// <summary>
        /// Only this constructor sets Error. Every other constructor leaves it null.
        /// </summary>
        public ExactApiException(string message, ErrorResponse error) : base(message) { Error = error; }
        public ExactApiException(string message, Exception innerException) : base(message, innerException) { }
        protected ExactApiException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context)
        { }
    }
}
