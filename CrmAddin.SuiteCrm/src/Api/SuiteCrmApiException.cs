/*
 * Turns a SuiteCRM error response into an exception that carries the API's error title and status
 * code. FromHrx trims the raw response body and cuts off anything after the last closing brace. It
 * then parses the rest as JSON and reads errors.detail, errors.title and errors.status. The detail
 * becomes the message, and the original HTTP exception is kept as the inner exception.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.Serialization;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.SuiteCrm.Api
{
    public class SuiteCrmApiException : Exception
    {
        public string Title { get; private set; }
        public int Status { get; private set; }


        internal static SuiteCrmApiException FromHrx(HttpResponseException hrx)
        {
            var response = hrx.Content.Trim();

            // workaround for SuiteCRM bug that returns invalid JSON.
            // it appends the entire language dictionary regardless of the input request
            // terminating with a "~"
            if (response[response.Length - 1] != '}')
            {
                // Keeps everything up to and including the last '}', so a body like
                // {"errors":{...}}~extra becomes {"errors":{...}}.
                response = response.Substring(0, response.LastIndexOf('}') + 1);
            }
            var errorRoot = JObject.Parse(response);

            string detail = (string)errorRoot.SelectToken("errors.detail");
            // A non-empty detail gets a trailing period from AddSuffix, for example "Not found"
            // becomes "Not found.".
            if (!string.IsNullOrEmpty(detail)) detail = detail.AddSuffix(".");
            var title = (string)errorRoot.SelectToken("errors.title");
            // Unlike detail and title, status must be present and numeric or this cast throws.
            var status = (int)errorRoot.SelectToken("errors.status");

            return new SuiteCrmApiException(detail, hrx) { Title = title, Status = status };
        }


        public SuiteCrmApiException(string message) : base(message)
        {
        }

        public SuiteCrmApiException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected SuiteCrmApiException(
          SerializationInfo info,
          StreamingContext context)
          : base(info, context)
        {
        }
    }
}
