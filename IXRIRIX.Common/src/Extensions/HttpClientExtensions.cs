using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using IXRIRIX.Common.Exceptions;
using Newtonsoft.Json;

namespace IXRIRIX.Common.Extensions
{
    // Sends a request and reads its JSON answer as T; a non-success status throws HttpResponseException.
    public static class HttpClientExtensions
    {
        public static Task<T> GetForResultAs<T>(this HttpClient client, string uri, IEnumerable<KeyValuePair<string, string>> headers = null, JsonSerializerSettings settings = null) =>
            client.SendContentForResultAs<T>(HttpMethod.Get, uri, null, headers, settings);

        public static Task<T> DeleteForResultAs<T>(this HttpClient client, string uri, IEnumerable<KeyValuePair<string, string>> headers = null, JsonSerializerSettings settings = null) =>
            client.SendContentForResultAs<T>(HttpMethod.Delete, uri, null, headers, settings);

        public static Task<T> PostJsonForResultAs<T>(this HttpClient client, string uri, object body, IEnumerable<KeyValuePair<string, string>> headers = null, JsonSerializerSettings settings = null) =>
            client.SendJsonForResultAs<T>(HttpMethod.Post, uri, body, headers, settings);

        public static Task<T> PostContentForResultAs<T>(this HttpClient client, string uri, HttpContent content, IEnumerable<KeyValuePair<string, string>> headers = null, JsonSerializerSettings settings = null) =>
            client.SendContentForResultAs<T>(HttpMethod.Post, uri, content, headers, settings);

        public static Task<T> SendJsonForResultAs<T>(this HttpClient client, HttpMethod method, string uri, object body, IEnumerable<KeyValuePair<string, string>> headers = null, JsonSerializerSettings settings = null) =>
            client.SendContentForResultAs<T>(method, uri, new StringContent(JsonConvert.SerializeObject(body, settings), Encoding.UTF8, "application/json"), headers, settings);

        public static Task<string> GetForResultAsString(this HttpClient client, string uri, IEnumerable<KeyValuePair<string, string>> headers = null) =>
            client.SendContentForResultAsString(HttpMethod.Get, uri, null, headers);

        public static Task<string> PutContentForResultAsString(this HttpClient client, string uri, HttpContent content, IEnumerable<KeyValuePair<string, string>> headers = null) =>
            client.SendContentForResultAsString(HttpMethod.Put, uri, content, headers);

        public static Task<string> PostJsonForResultAsString(this HttpClient client, string uri, object body, IEnumerable<KeyValuePair<string, string>> headers = null) =>
            client.PostContentForResultAsString(uri, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"), headers);

        public static Task<string> PostContentForResultAsString(this HttpClient client, string uri, HttpContent content, IEnumerable<KeyValuePair<string, string>> headers = null) =>
            client.SendContentForResultAsString(HttpMethod.Post, uri, content, headers);

        public static async Task<T> SendContentForResultAs<T>(this HttpClient client, HttpMethod method, string uri, HttpContent content, IEnumerable<KeyValuePair<string, string>> headers = null, JsonSerializerSettings settings = null)
        {
            var text = await client.SendContentForResultAsString(method, uri, content, headers).ConfigureAwait(false);
            return string.IsNullOrEmpty(text) ? default : JsonConvert.DeserializeObject<T>(text, settings);
        }

        // The answer's body as text.
        public static Task<string> ExecuteWithHeaders(this HttpClient client, string uri, HttpMethod method, IEnumerable<KeyValuePair<string, string>> headers, HttpContent content = null) =>
            client.SendContentForResultAsString(method, uri, content, headers);

        public static async Task<string> SendContentForResultAsString(this HttpClient client, HttpMethod method, string uri, HttpContent content, IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            using (var request = new HttpRequestMessage(method, uri) { Content = content })
            {
                if (headers != null)
                    foreach (var header in headers)
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                using (var response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    var text = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                        throw new HttpResponseException(response.StatusCode, text);
                    return text;
                }
            }
        }
    }
}
