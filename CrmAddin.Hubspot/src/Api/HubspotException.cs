/*
 * Two exception types turn a HubSpot failure into a user-facing message. One takes the error
 * body's message and the other names the scopes the app lacks. Both keep the HTTP exception as the
 * inner exception.
 */
using System;
using CrmAddin.Hubspot.Api.Types;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Hubspot.Api
{
    public class HubspotApiException : UserFriendlyException
    {
        public ErrorResponse Error { get; }

        public HubspotApiException(ErrorResponse error, Exception innerException)
        : base(error.Message.AddSuffix(".", StringComparison.OrdinalIgnoreCase), innerException)
        {
            Error = error;
        }
    }

    public class HubspotMissingScopesException : UserFriendlyException
    {
        public string[] RequiredScopes { get; }

        public HubspotMissingScopesException(string[] requiredScopes, Exception innerException) :
            base(requiredScopes.Length > 1 ? $"The app requires one or more scopes: {string.Join(", ", requiredScopes)}." :
                 requiredScopes.Length == 1 ? $"The app requires the scope: {requiredScopes[0]}." :
                 "The app is missing required scopes.",
                 innerException)
        {
            RequiredScopes = requiredScopes;
        }
    }
}
