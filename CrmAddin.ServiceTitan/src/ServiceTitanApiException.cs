/*
 * Wraps a failed HTTP response as a user-facing error whose message comes from the response's
 * error body.
 */
using IXRIRIX.Common.Exceptions;

namespace CrmAddin.ServiceTitan.Api
{
    class ServiceTitanApiException : UserFriendlyException
    {
        internal ServiceTitanApiException(string message, HttpResponseException innerException)
            : base(message, innerException)
        {
        }
    }
}
