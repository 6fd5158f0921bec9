/*
 * Wraps an HttpClient, through BaseJsonApiClient, to talk to the BridgeIt contact and call
 * endpoints. Contact lookups and searches go through the base GetAsync and return parsed JSON.
 * Call events are sent directly with SendEventAsync, and failures there are logged rather than
 * thrown. The TryGetApiSpecificException override turns an error body into a
 * UserFriendlyException.
 */
namespace CrmAddin.BridgeIt.BridgeItApi
{
    using System;
    using System.Net.Http;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using IXRIRIX.Common.Exceptions;
    using IXRIRIX.Common.Extensions;
    using IXRIRIX.Common.Logging;
    using IXRIRIX.Common.Networking;

    internal class BridgeItApiClient : BaseJsonApiClient
    {
        internal BridgeItApiClient(HttpClient httpClient) : base(httpClient)
        {
        }

        internal async Task<JObject> GetContactAsync(string id)
        {
            var result = await this.GetAsync<JObject>($"contactinformation/{id}").ConfigureAwait(false);
            // The contact is the "value" property, used only when it is a JSON object; anything
            // else yields null, which callers treat as not found.
            return result.TryGetValue("value", out var value) && value.Type == JTokenType.Object ? (JObject)value : null;
        }

        internal async Task<SearchResponse> SearchContactsAsync(string filter = null, string nextPage = null)
        {
            // A non-empty nextPage is sent as-is and filter is ignored, so paging just replays the
            // NextLink from the previous SearchResponse.
            var request = nextPage;
            if (string.IsNullOrEmpty(request))
            {
                // An empty parsed collection serves as a query builder; without a filter no
                // $filter key is added.
                var qsc = HttpUtility.ParseQueryString(string.Empty);
                if (!string.IsNullOrEmpty(filter))
                {
                    qsc["$filter"] = filter;
                }
                request = $"contactinformation?{qsc.XamarinSafeQueryToString()}";
            }
            return await this.GetAsync<SearchResponse>(request).ConfigureAwait(false);
        }

        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception bridgeItException)
        {
            // Expects hrx.Content to hold an ErrorResponse body; its Error.Message becomes the
            // user-facing text, and returning true claims every error as API specific.
            var response = JsonConvert.DeserializeObject<ErrorResponse>(hrx.Content);
            bridgeItException = new UserFriendlyException(response.Error.Message);
            return true;
        }

        internal async Task SendEventAsync(Call call, bool post = false)
        {
            Logger.Trace($"{(post ? "POSTing" : "PATCHing")} {call}...");

            try
            {
                // POST creates a call on the "calls" collection; PATCH updates the call addressed
                // by CallId.
                var requestUri = post ? "calls" : $"calls/{call.CallId}";
                var method = post ? HttpMethod.Post : new HttpMethod("PATCH");
                using (var msg = new HttpRequestMessage(method, requestUri))
                using (var content = new StringContent(JsonConvert.SerializeObject(call), Encoding.UTF8, "application/json"))
                {
                    msg.Content = content;
                    using (var cts = new CancellationTokenSource())
                    {
                        // Cancels the send once the client's own Timeout has elapsed.
                        cts.CancelAfter(HttpClient.Timeout);
                        using (var response = await HttpClient.SendAsync(msg, cts.Token))
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                return;
                            }
                            // Reached only on a non-success status and awaited for its failure.
                            // Any exception here, including cancellation, is logged by the catch
                            // below and never reaches the caller.
                            await response.ReadAsStringOrThrow().ConfigureAwait(false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
        }
    }
}
