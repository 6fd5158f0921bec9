/*
 * Exception for an HTTP reply, keeping status code, body text and, from the three-argument
 * constructor only, the headers; the message reads "{status}. Reason: {content}", so NotFound with
 * content "gone" gives "NotFound. Reason: gone".
 */
using System;
using System.Net;
using System.Net.Http.Headers;

namespace IXRIRIX.Common.Exceptions
{
    public class HttpResponseException : Exception
    {
        public HttpResponseHeaders ResponseHeaders { get; }
        public HttpStatusCode StatusCode { get; }
        public string Content { get; }

        public HttpResponseException(HttpStatusCode statusCode, string content)
        : base($"{statusCode}. Reason: {content}")
        {
            Content = content;
            StatusCode = statusCode;
        }

        public HttpResponseException(HttpResponseHeaders responseHeaders, HttpStatusCode statusCode, string content)
        : this(statusCode, content)
        {
            ResponseHeaders = responseHeaders;
        }
    }
}
