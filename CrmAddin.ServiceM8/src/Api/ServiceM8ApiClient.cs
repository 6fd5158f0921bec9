/*
 * Wraps an HttpClient for a JSON API that pages lists with a cursor, creates records and notes by
 * POST, and turns error responses into user-facing exceptions. Paging state stays with the caller:
 * each list call returns its records together with the cursor from the response header, and
 * passing that cursor back fetches the next page. The list and add calls each check the response
 * for a retry delay. If there is one, they wait and then call themselves again with the same
 * arguments, so the request repeats for as long as the server asks for a retry.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Web;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.ServiceM8.Api
{
    internal class ServiceM8ApiClient : BaseJsonApiClient
    {
        internal ServiceM8ApiClient(HttpClient httpClient) : base(httpClient)
        {
        }

        /// <summary>
        /// Fetches one page from apiResource. The default cursor is used when no earlier page has
        /// been read. Later pages come from passing back the NextCursor-style value returned here.
        /// </summary>
        internal async Task<ListResponse> ListRecordsAsync(string apiResource, string filter = null, string cursor = "-1")
        {
            // Parsing an empty string yields an empty name-value collection, which is then filled
            // with the query parameters.
            var qs = HttpUtility.ParseQueryString("");

            qs["cursor"] = cursor;

            // $filter is sent only when a filter is given, so an unfiltered call sends just the
            // cursor.
            if (!string.IsNullOrEmpty(filter))
            {
                qs["$filter"] = filter;
            }

            var uri = apiResource + "?" + qs.XamarinSafeQueryToString();
                                              
            using (var request = GetRequest(HttpMethod.Get, uri))
            using (var response = await HttpClient.SendAsync(request).ConfigureAwait(false))
            {
                // There is no retry cap: each throttled response adds another recursive call after
                // the delay.
                if (TryGetRetryAfter(response, out var retry))
                {
                    Logger.Warning($"Too Many Requests. Retrying in {retry}. Request: GET {uri}");
                    await Task.Delay(retry).ConfigureAwait(false);
                    return await ListRecordsAsync(apiResource, filter, cursor).ConfigureAwait(false);
                }

                // The header is read before the body. It is null when absent, which tells the
                // caller there is no further page.
                var nextCursor = GetHeaderOrDefault(response, "x-next-cursor");
                var records = await GetResult<JObject[]>(response).ConfigureAwait(false);

                return new ListResponse(records, nextCursor);
            }
        }

        /// <summary>
        /// Status 401 becomes an exception built from the raw response body. Status 400 becomes one
        /// built from the "message" field of the JSON body. Returning false leaves every other
        /// status to the base class.
        /// </summary>
        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
        {
            if (hrx.StatusCode == HttpStatusCode.Unauthorized)
            {
                apiException = new UserFriendlyException(hrx.Content.AddSuffix("."));
                return true;
            }

            if (hrx.StatusCode == HttpStatusCode.BadRequest)
            {
                // JObject.Parse needs the body to be a JSON object, and the "message" value is
                // cast to string.
                apiException = new UserFriendlyException($"ServiceM8 API error: {((string) JObject.Parse(hrx.Content)["message"]).AddSuffix(".")}");
                return true;
            }

            apiException = null;
            return false;
        }

        private static string GetHeaderOrDefault(HttpResponseMessage response, string headerName)
        {
            // A repeated header yields only its first value, and a missing header yields null.
            return response.Headers.TryGetValues(headerName, out var values) ? values?.FirstOrDefault() : null;
        }

        /// <summary>
        /// Posts an active note linked to the record given by object type and uuid. The anonymous
        /// type's property names become the JSON field names, so renaming them changes the request.
        /// </summary>
        internal async Task AddNoteAsync(string relatedObject, string relatedUuid, string note)
        {
            var note1 = new
            {
                active = 1,
                related_object = relatedObject,
                related_object_uuid = relatedUuid,
                note
            };

            await PostAsync("note.json", note1).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the new record's uuid from the x-record-uuid header, or null when the header is
        /// absent.
        /// </summary>
        internal async Task<string> AddRecordAsync(string apiResource, JObject json)
        {
            using (var content = new StringContent(json.ToString(), System.Text.Encoding.UTF8, "application/json"))
            using (HttpResponseMessage response = await HttpClient.PostAsync(apiResource, content).ConfigureAwait(false))
            {
                // This is the same throttling retry as in ListRecordsAsync, so it repeats the POST
                // with the same JSON.
                if (TryGetRetryAfter(response, out var retry))
                {
                    Logger.Warning($"Too Many Requests. Retrying in {retry}. Request: POST {apiResource}");
                    await Task.Delay(retry).ConfigureAwait(false);
                    return await AddRecordAsync(apiResource, json).ConfigureAwait(false);
                }

                var newRecordId = GetHeaderOrDefault(response, "x-record-uuid");
                var individual = await GetResult<JObject>(response).ConfigureAwait(false);

                return newRecordId;
            }
        }
    }
}
