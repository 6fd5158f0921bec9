using Newtonsoft.Json;

namespace CrmAddin.TelteRen.Api
{
    /// <summary>
    /// Represents a service error
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class Error
    {
        /// <summary>
        /// Gets or sets the error's code.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets a description of the error.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets a presentable error message.
        /// </summary>
        /// <returns>A string.</returns>
        public override string ToString()
        {
            // Whitespace-only values count as absent, so they never produce empty text.
            if (!string.IsNullOrWhiteSpace(this.Description))
            {
                if (!string.IsNullOrWhiteSpace(this.Code))
                {
                    // The code is shown in brackets after the description, for example "Timeout
                    // (E42)".
                    return $"{this.Description} ({this.Code})";
                }
                else
                {
                    return this.Description;
                }
            }
            else if (!string.IsNullOrWhiteSpace(this.Code))
            {
                // With no usable description, the code alone becomes "Error E42".
                return $"Error {this.Code}";
            }

            // This is used only when neither field has visible text.
            return "Unknown error";
        }
    }
}
