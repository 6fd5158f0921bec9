/*
 * Carries the error details from a Rezi response body. Only the six-argument constructor sets
 * ErrorReference, Details, ErrorType and ValidationErrors; the other constructors leave them null.
 */
using System;

namespace CrmAddin.Rezi.Api;

/// <summary>
/// Exception thrown when an API returns an error status code
/// </summary>
public class ReziApiException : Exception
{
    public string ErrorReference { get; }
    public string Details { get; }
    public string ErrorType { get; }
    public string[] ValidationErrors { get; }

    public ReziApiException(string message)
        : base(message)
    {
    }

    public ReziApiException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    public ReziApiException(string message, string errorRef, string details, string errorType, string[] validationErrors, Exception innerException)
        : base(message, innerException)
    {
        ErrorReference = errorRef;
        Details = details;
        ErrorType = errorType;
        ValidationErrors = validationErrors;
    }
}
