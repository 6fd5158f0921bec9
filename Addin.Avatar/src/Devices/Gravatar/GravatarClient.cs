/*
 * Downloads a Gravatar avatar for an e-mail address and returns its bytes and media type, or null
 * when the request is unsuccessful.
 */
using System;
using System.Net.Http;
using System.Web;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Utils;

namespace Addin.Avatar.Devices.Gravatar
{
    // https://www.gravatar.com/site/implement/images/
    public class GravatarClient : IDisposable
    {
        /// <summary>
        /// True only when the client was created here, so Dispose leaves a caller-supplied
        /// HttpClient to its owner.
        /// </summary>
        private readonly bool _disposeClient;
        private readonly HttpClient _httpClient;

        public GravatarClient(HttpClient httpClient = null)
        {
            if (httpClient == null)
            {
                _httpClient = HttpClientFactory.Default.CreateHttpClient();
                _disposeClient = true;
            }
            else
            {
                _httpClient = httpClient;
            }
        }

        public async System.Threading.Tasks.Task<RawImage> FetchAvatar(string email, int? size = null, string d = "404")
        {
            var hash = HashUtils.Md5(email?.Trim().ToLowerInvariant());

            var uriBuilder = new UriBuilder($"https://www.gravatar.com/avatar/{hash}");
            var query = HttpUtility.ParseQueryString(string.Empty);

            // With size 80 and the default d, the query becomes s=80&d=404. d=404 makes the
            // service answer 404 instead of a default image when none exists, which leads to the
            // null result below.
            if (size.HasValue)
                query["s"] = size.Value.ToString();

            if (!d.IsNullOrEmpty())
                query["d"] = d;

            uriBuilder.Query = query.ToString();

            using (var response = await _httpClient.GetAsync(uriBuilder.ToString()))
            {
                if (!response.IsSuccessStatusCode) return null;

                return new RawImage(await response.Content.ReadAsByteArrayAsync(), response.Content.Headers.ContentType
                    .MediaType);
            }
        }

        public void Dispose()
        {
            if (_disposeClient)
                _httpClient?.Dispose();
        }
    }
}
