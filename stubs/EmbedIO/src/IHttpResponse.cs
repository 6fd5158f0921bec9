// Stand-in for EmbedIO.IHttpResponse: the response side of an IHttpContext.
using System.IO;
using System.Net;
using System.Text;

namespace EmbedIO
{
    public interface IHttpResponse
    {
        int StatusCode { get; set; }

        string ContentType { get; set; }

        Encoding ContentEncoding { get; set; }

        WebHeaderCollection Headers { get; }

        Stream OutputStream { get; }
    }
}
