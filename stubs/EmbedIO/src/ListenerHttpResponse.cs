// Part of the EmbedIO stand-in: an IHttpResponse over a System.Net.HttpListenerResponse.
using System.IO;
using System.Net;
using System.Text;

namespace EmbedIO
{
    internal sealed class ListenerHttpResponse : IHttpResponse
    {
        private readonly HttpListenerResponse _response;

        public ListenerHttpResponse(HttpListenerResponse response)
        {
            _response = response;
        }

        public int StatusCode
        {
            get => _response.StatusCode;
            set => _response.StatusCode = value;
        }

        public string ContentType
        {
            get => _response.ContentType;
            set => _response.ContentType = value;
        }

        public Encoding ContentEncoding
        {
            get => _response.ContentEncoding;
            set => _response.ContentEncoding = value;
        }

        public WebHeaderCollection Headers => _response.Headers;

        public Stream OutputStream => _response.OutputStream;
    }
}
