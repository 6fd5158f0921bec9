using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Networking
{
    /// <summary>
    /// Hands the text of each request and response (start line, headers, text body) to the given
    /// callbacks, e.g. DataLogger.Log.
    /// </summary>
    public class HttpClientLoggingHandler2 : DelegatingHandler
    {
        private readonly Action<string> _onRequest;
        private readonly Action<string> _onResponse;

        public HttpClientLoggingHandler2(HttpMessageHandler innerHandler, Action<string> onRequest, Action<string> onResponse)
            : base(innerHandler ?? new HttpClientHandler())
        {
            _onRequest = onRequest;
            _onResponse = onResponse;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var sb = new StringBuilder().AppendLine($"{request.Method} {request.RequestUri}");
            AppendHeaders(sb, request.Headers);
            await AppendContent(sb, request.Content).ConfigureAwait(false);
            _onRequest?.Invoke(sb.ToString());

            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

            sb = new StringBuilder().AppendLine($"{(int)response.StatusCode} {response.ReasonPhrase} ({request.Method} {request.RequestUri})");
            AppendHeaders(sb, response.Headers);
            await AppendContent(sb, response.Content).ConfigureAwait(false);
            _onResponse?.Invoke(sb.ToString());
            return response;
        }

        private static void AppendHeaders(StringBuilder sb, HttpHeaders headers)
        {
            foreach (var h in headers)
                sb.AppendLine($"{h.Key}: {(h.Key.Equals("Authorization", StringComparison.OrdinalIgnoreCase) ? "***" : string.Join(", ", h.Value))}");
        }

        private static async Task AppendContent(StringBuilder sb, HttpContent content)
        {
            if (content == null)
                return;
            AppendHeaders(sb, content.Headers);
            await content.LoadIntoBufferAsync().ConfigureAwait(false);
            var mediaType = content.Headers.ContentType?.MediaType ?? "";
            var isText = mediaType.Length == 0 || mediaType.StartsWith("text/") || new[] { "json", "xml", "form-urlencoded", "javascript" }.Any(mediaType.Contains);
            sb.AppendLine();
            sb.AppendLine(isText ? await content.ReadAsStringAsync().ConfigureAwait(false) : $"<{(await content.ReadAsByteArrayAsync().ConfigureAwait(false)).Length} bytes of {mediaType}>");
        }
    }
}
