/*
 * Body of a Zoho Creator API reply: a numeric code, possible error texts and a data object.
 * ErrorMessage condenses these into one message.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.ZohoCreator.Api
{
    public class ZCApiResponse
    {
        public int Code { get; set; }
        public string[] Error { get; set; }
        public string Message { get; set; }
        public string Description { get; set; }

        public JObject Data { get; set; }

        /// <summary>
        /// Chains Message, then Description, then the Error entries joined with "; ", then "Error "
        /// + Code through OrDefaultIfNullOrEmpty, and adds "." through AddSuffix; e.g. with all
        /// texts empty and Code 3000 the base text is "Error 3000".
        /// </summary>
        internal string ErrorMessage => Message.OrDefaultIfNullOrEmpty(
            Description.OrDefaultIfNullOrEmpty(
                (string.Join("; ", Error ?? Enumerable.Empty<string>()))
                .OrDefaultIfNullOrEmpty("Error " + Code))).AddSuffix(".");
    }
}
