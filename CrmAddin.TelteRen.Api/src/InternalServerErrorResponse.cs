using Newtonsoft.Json;

namespace CrmAddin.TelteRen.Api
{
    /// <summary>
    /// The response object for when a 500 Internal Server Error occurs.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class InternalServerErrorResponse
    {
        /// <summary>
        /// Gets or sets the list of errors that occurred.
        /// </summary>
        public Error[] Error { get; set; }

        /// <summary>
        /// Gets the message that describes the error.
        /// </summary>
        /// <returns>A string.</returns>
        public override string ToString()
        {
            // This method could throw exceptions even though it's rarely ever going to happen
            try
            {
                string errorMessage = "Error details are unavailable.";
                // A missing or empty array keeps the fallback message.
                if (this.Error != null && this.Error.Length > 0)
                {
                    if (this.Error.Length == 1)
                    {
                        // A null first element throws here, and the catch below handles it.
                        errorMessage = this.Error[0].ToString();
                    }
                    else
                    {
                        // The cast makes string.Join call each element's ToString. For example,
                        // two errors give "2 errors occurred: Timeout (E1); Error E2".
                        errorMessage = $"{this.Error.Length} errors occurred: {string.Join("; ", (object[])this.Error)}";
                    }
                }

                return errorMessage;
            }
            catch
            {
                // This falls back to the object's type name, so the caller always gets a string.
                return base.ToString();
            }
        }
    }
}
