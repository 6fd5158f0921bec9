/*
 * Exception type for failed Zoho Creator API calls that carries the HTTP status and the numeric
 * API error code alongside a user-facing message.
 */
using System;
using System.Net;
using IXRIRIX.Common.Exceptions;

namespace CrmAddin.ZohoCreator.Api
{
    public class ZCApiException : UserFriendlyException
    {
        public ZCApiException(HttpStatusCode statusCode, int errorCode, string message, Exception innerException = null)
            : base(message, innerException)
        {
            StatusCode = statusCode;
            ErrorCode = errorCode;
        }

        public HttpStatusCode StatusCode { get; }
        public int ErrorCode { get; }
    }
}
