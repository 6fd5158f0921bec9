using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;

namespace IXRIRIX.Common.Networking
{
    /// <summary>
    /// Base of the add-ins' REST clients: sends JSON (or form) requests through the given client,
    /// waits and retries when the server asks to slow down, turns error responses into
    /// exceptions and parses JSON results.
    /// </summary>
    public abstract class BaseJsonApiClient
    {
        private const int MaxRetries = 3;

        protected BaseJsonApiClient(HttpClient httpClient)
        {
            HttpClient = httpClient;
        }

        protected HttpClient HttpClient { get; }

        /// <summary>
        /// HttpContent is sent as is, a NameValueCollection as a form, a string as given (JSON),
        /// anything else serialized to JSON.
        /// </summary>
        protected virtual HttpRequestMessage GetRequest(HttpMethod method, string uri, object content = null, IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            var request = new HttpRequestMessage(method, uri);
            switch (content)
            {
                case null:
                    break;
                case HttpContent c:
                    request.Content = c;
                    break;
                case NameValueCollection nvc:
                    request.Content = new FormUrlEncodedContent(nvc.AllKeys.SelectMany(nvc.GetValues, (k, v) => new KeyValuePair<string, string>(k, v)));
                    break;
                case string s:
                    request.Content = new StringContent(s, Encoding.UTF8, "application/json");
                    break;
                case JToken t:
                    request.Content = new StringContent(t.ToString(Formatting.None), Encoding.UTF8, "application/json");
                    break;
                default:
                    request.Content = new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");
                    break;
            }
            foreach (var h in headers ?? Enumerable.Empty<KeyValuePair<string, string>>())
                request.Headers.TryAddWithoutValidation(h.Key, h.Value);
            return request;
        }

        protected virtual async Task<T> Send<T>(HttpMethod method, string uri, object content = null, IEnumerable<KeyValuePair<string, string>> headers = null, CancellationToken cancellationToken = default)
        {
            for (var attempt = 0; ; attempt++)
            {
                using (var request = GetRequest(method, uri, content, headers))
                using (var response = await HttpClient.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                        return await GetResult<T>(response).ConfigureAwait(false);

                    if (attempt < MaxRetries && TryGetRetryAfter(response, out var delay))
                    {
                        await Task.Delay(delay, cancellationToken).ConfigureAwait(false);
                        continue;
                    }

                    var body = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    var hrx = new HttpResponseException(response.Headers, response.StatusCode, body);
                    if (TryGetApiException(hrx, out var apiException))
                        throw apiException;
                    throw hrx;
                }
            }
        }

        /// <summary>
        /// byte[], string and JSON tokens are returned directly; an empty body gives default.
        /// </summary>
        protected virtual async Task<T> GetResult<T>(HttpResponseMessage response)
        {
            // Callers that send for themselves get the API's error here, as Send gives it.
            if (!response.IsSuccessStatusCode)
            {
                var hrx = new HttpResponseException(response.Headers, response.StatusCode, response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                throw TryGetApiException(hrx, out var apiException) ? apiException : hrx;
            }
            if (typeof(T) == typeof(byte[]))
                return (T)(object)await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            var text = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (typeof(T) == typeof(string))
                return (T)(object)text;
            if (string.IsNullOrWhiteSpace(text))
                return default;
            if (typeof(JToken).IsAssignableFrom(typeof(T)))
                return (T)(object)JToken.Parse(text);
            return JsonConvert.DeserializeObject<T>(text);
        }

        // The API's own exception for an error response; a body that its mapping can't read (empty,
        // an HTML error page) leaves the HTTP error as it is.
        private bool TryGetApiException(HttpResponseException hrx, out Exception apiException)
        {
            try
            {
                return TryGetApiSpecificException(hrx, out apiException) && apiException != null;
            }
            catch (Exception)
            {
                apiException = null;
                return false;
            }
        }

        // Maps an error response to the API's own exception type; none by default.
        protected virtual bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
        {
            apiException = null;
            return false;
        }

        // On 429 or 503, the delay the server asks for in Retry-After (seconds or a date).
        protected virtual bool TryGetRetryAfter(HttpResponseMessage response, out TimeSpan delay)
        {
            delay = TimeSpan.Zero;
            if (response.StatusCode != (HttpStatusCode)429 && response.StatusCode != HttpStatusCode.ServiceUnavailable)
                return false;
            var retryAfter = response.Headers.RetryAfter;
            if (retryAfter?.Delta != null)
                delay = retryAfter.Delta.Value;
            else if (retryAfter?.Date != null)
                delay = retryAfter.Date.Value - DateTimeOffset.UtcNow;
            else
                return false;
            if (delay < TimeSpan.Zero)
                delay = TimeSpan.Zero;
            return true;
        }

        protected async Task<T> GetAsync<T>(string uri, IEnumerable<KeyValuePair<string, string>> headers = null, TimeSpan? timeout = null)
        {
            using (var cts = timeout.HasValue ? new CancellationTokenSource(timeout.Value) : new CancellationTokenSource())
                return await Send<T>(HttpMethod.Get, uri, null, headers, cts.Token).ConfigureAwait(false);
        }

        protected Task<T> GetAsync<T>(string uri, CancellationToken cancellationToken) => Send<T>(HttpMethod.Get, uri, null, null, cancellationToken);

        protected Task<T> GetAsync<T>(string uri, params KeyValuePair<string, string>[] headers) => Send<T>(HttpMethod.Get, uri, null, headers);

        protected Task<T> PostAsync<T>(string uri, object content = null, IEnumerable<KeyValuePair<string, string>> headers = null, CancellationToken cancellationToken = default) =>
            Send<T>(HttpMethod.Post, uri, content, headers, cancellationToken);

        protected Task PostAsync(string uri, object content = null, IEnumerable<KeyValuePair<string, string>> headers = null, CancellationToken cancellationToken = default) =>
            Send<string>(HttpMethod.Post, uri, content, headers, cancellationToken);

        protected Task<T> PutAsync<T>(string uri, object content = null, IEnumerable<KeyValuePair<string, string>> headers = null, CancellationToken cancellationToken = default) =>
            Send<T>(HttpMethod.Put, uri, content, headers, cancellationToken);

        protected Task PutAsync(string uri, object content = null, IEnumerable<KeyValuePair<string, string>> headers = null, CancellationToken cancellationToken = default) =>
            Send<string>(HttpMethod.Put, uri, content, headers, cancellationToken);

        /// <summary>
        /// Raw bytes (e.g. a photo), or null when the request fails.
        /// </summary>
        protected async Task<byte[]> GetBytes(string uri, IEnumerable<KeyValuePair<string, string>> headers = null, CancellationToken cancellationToken = default)
        {
            try
            {
                return await Send<byte[]>(HttpMethod.Get, uri, null, headers, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e) when (!(e is OperationCanceledException))
            {
                return null;
            }
        }

        protected Task<byte[]> GetBytes(string uri, CancellationToken cancellationToken) => GetBytes(uri, null, cancellationToken);

        protected Task<byte[]> GetBytesOrThrow(string uri, CancellationToken cancellationToken = default) =>
            Send<byte[]>(HttpMethod.Get, uri, null, null, cancellationToken);
    }
}
