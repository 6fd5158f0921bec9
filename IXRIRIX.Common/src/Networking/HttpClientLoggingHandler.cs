using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Networking
{
    // Raises Request and Response with the start line (Info) and the text body (Content) of each exchange.
    public class HttpClientLoggingHandler : DelegatingHandler
    {
        public HttpClientLoggingHandler(HttpMessageHandler innerHandler)
            : base(innerHandler ?? new HttpClientHandler())
        {
        }

        public event EventHandler<DataEventArgs> Request;
        public event EventHandler<DataEventArgs> Response;

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Request?.Invoke(this, new DataEventArgs($"{request.Method} {request.RequestUri}", await ReadContent(request.Content).ConfigureAwait(false)));
            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            Response?.Invoke(this, new DataEventArgs($"{(int)response.StatusCode} {response.ReasonPhrase} ({request.Method} {request.RequestUri})", await ReadContent(response.Content).ConfigureAwait(false)));
            return response;
        }

        private static async Task<string> ReadContent(HttpContent content)
        {
            if (content == null)
                return null;
            await content.LoadIntoBufferAsync().ConfigureAwait(false);
            return await content.ReadAsStringAsync().ConfigureAwait(false);
        }

        public class DataEventArgs : System.EventArgs
        {
            public DataEventArgs(string info, string content)
            {
                Info = info;
                Content = content;
            }

            public string Info { get; }
            public string Content { get; }
        }
    }
}
