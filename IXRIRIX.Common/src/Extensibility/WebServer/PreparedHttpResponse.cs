using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace IXRIRIX.Common.Extensibility.WebServer
{
    public class PreparedHttpResponse
    {
        public PreparedHttpResponse(HttpStatusCode statusCode, string contentType = null, byte[] content = null, Encoding encoding = null)
        {
            StatusCode = statusCode;
            ContentType = contentType;
            Body = content;
            ContentEncoding = encoding;
        }

        public HttpStatusCode StatusCode { get; }
        public string ContentType { get; }
        public byte[] Body { get; }
        public Encoding ContentEncoding { get; }
        public bool CorsHeaders { get; set; }
        public NameValueCollection ExtraHeaders { get; set; }
    }
}
