using System;

namespace CrmAddin.Zendesk.Sell.Api
{
    /// <summary> Represents any exception returned by the Zendesk API. </summary>
    public class ZendeskSellException : Exception
    {
        /// <summary> Gets the error details returned by the API. </summary>
        public ErrorResponse ErrorDetails { get; }

        /// <inheritdoc/>
        public ZendeskSellException(ErrorResponse details, Exception inner)
            : base(details.ErrorMessage, inner)
        {
            // details must not be null: the base constructor call above already dereferences it
            // for the message.
            ErrorDetails = details;
        }
    }
}
