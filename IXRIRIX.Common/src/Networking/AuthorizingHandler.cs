using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Networking
{
    /// <summary>
    /// Puts "scheme token" into each request's Authorization header; when retryRequired says the
    /// response calls for a new token (e.g. 401 after a refresh), the request is sent once more.
    /// </summary>
    public class AuthorizingHandler : DelegatingHandler
    {
        private readonly Func<HttpResponseMessage, CancellationToken, Task<bool>> _retryRequired;
        private readonly Func<CancellationToken, Task<string>> _getToken;
        private readonly string _scheme;

        public AuthorizingHandler(HttpMessageHandler innerHandler,
            Func<HttpResponseMessage, CancellationToken, Task<bool>> retryRequired,
            Func<CancellationToken, Task<string>> getToken,
            string scheme = "Bearer")
            : base(innerHandler)
        {
            _retryRequired = retryRequired;
            _getToken = getToken;
            _scheme = scheme ?? "Bearer";
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The body is buffered so the request can be sent a second time.
            byte[] body = request.Content == null ? null : await request.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            await Authorize(request, cancellationToken).ConfigureAwait(false);
            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            if (_retryRequired == null || !await _retryRequired(response, cancellationToken).ConfigureAwait(false))
                return response;

            response.Dispose();
            var retry = new HttpRequestMessage(request.Method, request.RequestUri) { Version = request.Version };
            foreach (var h in request.Headers)
                retry.Headers.TryAddWithoutValidation(h.Key, h.Value);
            if (body != null)
            {
                retry.Content = new ByteArrayContent(body);
                foreach (var h in request.Content.Headers)
                    retry.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            await Authorize(retry, cancellationToken).ConfigureAwait(false);
            return await base.SendAsync(retry, cancellationToken).ConfigureAwait(false);
        }

        private async Task Authorize(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var token = await _getToken(cancellationToken).ConfigureAwait(false);
            request.Headers.Authorization = string.IsNullOrEmpty(token) ? null : new AuthenticationHeaderValue(_scheme, token);
        }
    }
}
