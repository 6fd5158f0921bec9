/*
 * Turns a Zendesk error body into one readable message. It uses only the description or error when
 * no details exist, and otherwise joins the per-field messages.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Zendesk.Api
{
    /// <summary>
    /// No naming strategy is set, so properties bind by their own names, which Newtonsoft matches
    /// case-insensitively when reading error, description and details.
    /// </summary>
    [JsonObject]
    internal class ErrorResponse
    {
        public string Error { get; set; }
        /// <summary>
        /// A summary of the failure.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// A dictionary representing errors reported with respect to the requested resource.
        /// </summary>
        public Dictionary<string, ErrorResponse[]> Details { get; set; }

        public override string ToString()
        {
            if (Details == null)
            {
                if (!String.IsNullOrWhiteSpace(Description))
                    return Description.AddSuffix(".", StringComparison.OrdinalIgnoreCase);
                else if (!String.IsNullOrWhiteSpace(Error))
                    return Error.AddPrefix("Error: ", StringComparison.OrdinalIgnoreCase).AddSuffix(".", StringComparison.OrdinalIgnoreCase);
                else
                    return null;
            }

            // With details, the output is the description, then for each field key a blank line
            // and one line per detail (its description or, failing that, its error); the keys
            // themselves are not printed.
            var errors = new StringBuilder().AppendLine(Description);

            foreach (var pair in Details)
            {
                errors.AppendLine();

                foreach (var detail in pair.Value)
                {
                    if (!String.IsNullOrWhiteSpace(detail.Description))
                        errors.AppendLine(detail.Description);
                    else if (!String.IsNullOrWhiteSpace(detail.Error))
                        errors.AppendLine(detail.Error);
                }
            }

            return errors.ToString().Trim();
        }
    }
}
