using System;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;

namespace CrmAddin.ZohoDesk.Api
{
    // A failed Zoho Desk call, with the "errorCode" and "message" of its error body when it has one.
    public class ZohoDeskException : Exception
    {
        public ZohoDeskException(string message, string errorCode, Exception inner) : base(message, inner)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; }

        internal static ZohoDeskException CreateFromErrorResponse(HttpResponseException hrx)
        {
            JObject body = null;
            try
            {
                body = JObject.Parse(hrx.Content);
            }
            catch (Exception)
            {
            }
            var message = (string)body?["message"] ?? $"Zoho Desk answered {(int)hrx.StatusCode} {hrx.StatusCode}";
            return new ZohoDeskException(message, (string)body?["errorCode"], hrx);
        }
    }
}
