using System;
using System.Collections.Specialized;
using System.Text;
using System.Web;

namespace IXRIRIX.Common.Extensibility.WebServer
{
    // An HTTP request as the web server hands it to a route handler.
    public class PreparedHttpRequest
    {
        public PreparedHttpRequest(Uri uri, string method, byte[] body, NameValueCollection headers)
        {
            Uri = uri;
            Method = method;
            Body = body;
            Headers = headers;
        }

        public Uri Uri { get; }
        public string Method { get; }
        public byte[] Body { get; }
        public NameValueCollection Headers { get; }
        public string Path => Uri?.AbsolutePath;

        public NameValueCollection GetBodyAsFormData() =>
            HttpUtility.ParseQueryString(Body == null ? string.Empty : Encoding.UTF8.GetString(Body));
    }
}
