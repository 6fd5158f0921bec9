/*
 * Carries the first error object from an API error response, with the HTTP exception as the inner
 * exception. Its message is the error title passed through AddSuffix with ".".
 */
using System;
using CrmAddin.Kustomer.Api.Types;
using IXRIRIX.Common;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Json;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Kustomer.Api
{
    public class KustomerApiException : Exception
    {
        public KustomerApiError? Details { get; }

        public KustomerApiException(KustomerApiError details, HttpResponseException innerException)
            : base(details.Title.AddSuffix(".", StringComparison.OrdinalIgnoreCase), innerException)
        {
            Details = details;
        }
    }
}
