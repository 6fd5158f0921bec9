/*
 * Adds search, fetch-by-id, create and user-thumbnail calls to the base JSON client. Search
 * unwraps the Result list from a response envelope, and create posts a JObject and returns the
 * reply as is. Fetch-by-id sends its own requests so it can wait out throttling and turn a failed
 * status into null. The override makes the base client's HTTP errors surface as the API's own
 * exception.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Weclapp.Api
{
    // https://developer.weclapp.com/20200101/api/

    internal class WeclappApiClient : BaseJsonApiClient
    {
        internal WeclappApiClient(HttpClient http)
            : base(http)
        {
        }

        /// <summary>
        /// Always reports a mapping, so every error passed here is rethrown as the exception built
        /// from the response body.
        /// </summary>
        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
        {
            apiException = WeclappApiException.From(hrx);
            return true;
        }

        internal async Task<JObject[]> SearchAsync(string resource, string query)
        {
            WeclappApiResponse response = await GetAsync<WeclappApiResponse>(resource + '?' + query)
                .ConfigureAwait(false);

            return response.Result;
        }

        internal async Task<JObject> GetOrDefaultAsync(string id, CancellationToken cancel = default)
        {
            // A default token can never be cancelled, so without one, throttled requests are
            // retried without limit; with one, the loop and each wait end on cancellation.
            while (cancel == default || !cancel.IsCancellationRequested)
            {
                using (var request = GetRequest(HttpMethod.Get, id))
                using (HttpResponseMessage response = await this.HttpClient.SendAsync(request, cancel).ConfigureAwait(false))
                {
                    if (TryGetRetryAfter(response, out TimeSpan retryAfter))
                    {
                        Logger.Warning($"Too Many Requests. Retrying in {retryAfter}. Request: GET {id}");
                        await Task.Delay(retryAfter, cancel).ConfigureAwait(false);
                        continue;
                    }

                    // Any failed status that is not a throttling reply gives null rather than an
                    // exception, so a missing record reads as absent.
                    return response.IsSuccessStatusCode == false ? null :
                        JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }
            }

            // Reached only after cancellation stopped the loop, so this raises the usual
            // cancellation exception.
            if (cancel != default)
            {
                cancel.ThrowIfCancellationRequested();
            }

            return null;
        }

        internal async Task<JObject> CreateRecordAsync(string resource, JObject content)
        {
            JObject response = await PostAsync<JObject>(resource, content)
                .ConfigureAwait(false);

            return response;
        }

        internal async Task<RawImage> GetUserImageThumbnailAsync(string userId, CancellationToken cancel = default)
        {
            byte[] bytes = await GetBytes($"user/id/{userId}/userImageThumbnail", cancel)
                .ConfigureAwait(false);

            // GetBytes gives null for a failed download, which leaves the record without a picture.
            return bytes != null ? new RawImage(bytes) : null;
        }
    }
}
