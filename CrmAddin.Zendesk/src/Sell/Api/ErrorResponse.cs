/*
 * Builds a readable message from a Zendesk Sell error body. The response combines its individual
 * errors; each error prefers its details, then its resource with message or code, and falls back
 * to the HTTP status carried in meta.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Linq;
using IXRIRIX.Common.Extensions;


namespace CrmAddin.Zendesk.Sell.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class ErrorResponse
    {
        public ErrorWithMeta[] Errors { get; set; }

        public HttpMetadata Meta { get; set; }

        internal string ErrorMessage
        {
            get
            {
                // With no errors, the text comes from the response's meta; one error gives its own
                // message; more give a count and a semicolon-joined list, for example "2 errors:
                // first; second".
                if (Errors == null || Errors.Length == 0) return Meta.ErrorMessage;
                if (Errors.Length == 1) return Errors[0].ErrorMessage;
                return $"{Errors.Length} errors: {String.Join("; ", Errors.Select(e => e.ErrorMessage))}";
            }
        }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class ErrorWithMeta
    {
        public Error Error { get; set; }

        /// <summary>
        /// An entry with no error object reads "Unknown error."
        /// </summary>
        internal string ErrorMessage => Error?.ErrorMessage ?? "Unknown error.";
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class Error
    {
        public string Resource { get; set; }
        /// <summary>
        /// example: GRACEFUL_REJECTION
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// example: Cannot view other users
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// example: Detailed message about the error
        /// </summary>
        public string Details { get; set; }
        public HttpMetadata Meta { get; set; }

        internal string ErrorMessage
            =>
            String.IsNullOrEmpty(Details)
                ? String.IsNullOrEmpty(Message) && String.IsNullOrEmpty(Code)
                    ? Meta?.ErrorMessage.OrDefaultIfNullOrEmpty("Unknown error.")
                    : $"{Resource.OrDefaultIfNullOrEmpty("Unknown resource -")} {Message.OrDefaultIfNullOrEmpty(Code)}."
                : Details;
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))] 
    public class HttpMetadata
    {
        public string HttpStatus { get; set; }
        
        public string Logref { get; set; }

        internal string ErrorMessage => HttpStatus.OrDefaultIfNullOrEmpty("The Zendesk API returned an unknown error.");
    }
}
