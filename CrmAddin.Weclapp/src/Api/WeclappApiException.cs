/*
 * Represents an error reply from the API, built from the JSON body of a failed HTTP response. The
 * factory reads detail, error, status, title and type from that body. The message names the status
 * and the first of detail, title or error that is present, else "unknown".
 */
using System;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;

namespace CrmAddin.Weclapp.Api
{
    public class WeclappApiException : Exception
    {
        private WeclappApiException(string detail, string error, int status, string title, string type, HttpResponseException inner) : this(detail, inner)
        {
            this.Error = error;
            this.Status = status;
            this.Title = title;
            this.Type = type;
        }

        public WeclappApiException(string message, HttpResponseException inner) : base(message, inner)
        {
        }

        public string Detail { get; }
        public string Error { get; }
        public int Status { get; }
        public string Title { get; }
        public string Type { get; }

        internal static WeclappApiException From(HttpResponseException hrx)
        {
            var details = JObject.Parse(hrx.Content);

            string detail = (string) details["detail"];
            string error = (string) details["error"];
            // A missing status reads as null and becomes 0, which the next step replaces; e.g. a
            // 404 reply with no status field ends with Status 404.
            int status = (int?) details["status"] ?? 0;

            if (status == 0)
            {
                status = (int) hrx.StatusCode;
            }

            string title = (string) details["title"];
            string type = (string) details["type"];

            return new WeclappApiException($"Error {status}: {detail ?? title ?? error ?? "unknown"}.",
                                           error, status, title, type,
                                           hrx);
        }
    }
}
