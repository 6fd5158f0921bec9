/*
 * Turns an HTTP error response into an exception with a numeric error code and type, keeping the
 * original as the inner exception.
 */
using System;
using System.Net;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;

namespace CrmAddin.Xero.Accounting.Api
{
    public class XeroException : Exception
    {
        public long ErrorNumber { get; private set; }
        public string Type { get; private set; }

        /// <summary>
        /// Private, so instances only come from FromHrx.
        /// </summary>
        XeroException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Defaults are the raw body, the numeric status and the status name. A 400 body is parsed
        /// instead: Message "Bad", errors "X" and "Y" give "Bad: X; Y.", and no errors give "Bad.".
        /// ErrorNumber and Type then come from the body.
        /// </summary>
        internal static XeroException FromHrx(HttpResponseException hrx)
        {
            string content = hrx.Content;
            long errorNumber = (int)hrx.StatusCode;
            string errorType = hrx.StatusCode.ToString();
            if (hrx.StatusCode == HttpStatusCode.BadRequest)
            {
                var jo = JObject.Parse(hrx.Content);
                content = (string)jo["Message"] + ": ";
                foreach (var j in jo.SelectTokens("Elements[*].ValidationErrors[*].Message"))
                {
                    var m = (string)j;
                    content += m + "; ";
                }
                content = content.Substring(0, content.Length - 2) + ".";
                errorNumber = (long)jo["ErrorNumber"];
                errorType = (string)jo["Type"];
            }
            return new XeroException(content, hrx) { ErrorNumber = errorNumber, Type = errorType };
        }
    }
}
