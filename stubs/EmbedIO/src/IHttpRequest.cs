// Stand-in for EmbedIO.IHttpRequest: the request side of an IHttpContext.
using System;
using System.Collections.Specialized;
using System.IO;

namespace EmbedIO
{
    public interface IHttpRequest
    {
        Uri Url { get; }

        string HttpMethod { get; }

        NameValueCollection Headers { get; }

        Stream InputStream { get; }

        bool IsWebSocketRequest { get; }
    }
}
