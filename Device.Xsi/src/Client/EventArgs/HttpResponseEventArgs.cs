/*
 * Packages a received HTTP response, with its body text and status code passed in separately, as
 * standard event data.
 */
using System;
using System.Net;
using System.Net.Http;

namespace Device.Xsi.Client.EventArgs
{
    public class HttpResponseEventArgs : System.EventArgs
    {
        public HttpResponseEventArgs(HttpResponseMessage r, string content, HttpStatusCode code)
        {
            Response = r;
            Content = content;
            StatusCode = code;
        }

        /// <summary>
        /// The public setter lets the body text be replaced after construction.
        /// </summary>
        public string Content { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        public HttpResponseMessage Response { get; }
    }
}
