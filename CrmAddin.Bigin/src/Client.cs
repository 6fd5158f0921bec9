/*
 * Wraps an HttpClient for the Bigin v1 REST API. Every JSON call goes through SendOrThrowAsync,
 * which sends a GET when there is no body and a POST when there is one. It turns an HTTP error
 * response into a ZohoException when the error body parses as a ZohoResult. The other methods only
 * build resource paths and query strings, then unwrap the response: the first user, the field
 * list, the first data record, or the new record's id. Photo downloads read raw bytes instead and
 * skip that error conversion.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Bigin.Api
{
    internal class Client : BaseJsonApiClient
    {
        internal Client(HttpClient http, string apiBase)
            : base(http)
        {
            // Whatever path apiBase carries is replaced by "/bigin/v1/". The trailing slash makes
            // relative resources append, so "Contacts/123" resolves to /bigin/v1/Contacts/123
            // rather than replacing the last segment.
            HttpClient.BaseAddress = new UriBuilder(apiBase) { Path = "/bigin/v1/" }.Uri;
        }

        internal async Task<T> SendOrThrowAsync<T>(string resource, object content = null)
        {
            try
            {
                if (content == null)
                    return await GetAsync<T>(resource).ConfigureAwait(false);

                return await PostAsync<T>(resource, content).ConfigureAwait(false);
            }
            catch (HttpResponseException exception)
            {
                // The error body may not be JSON. In that case the JsonException is caught and the
                // original HTTP exception is thrown instead.
                try
                {
                    throw new ZohoException(
                        JsonConvert.DeserializeObject<ZohoResult>(exception.Content),
                        exception);
                }
                catch (JsonException)
                {
                    throw exception;
                }
            }
        }

        internal async Task<User> GetCurrentUserAsync()
        {
            var result = await SendOrThrowAsync<UsersResponse>("users?type=CurrentUser").ConfigureAwait(false);
            // Returns null when the users array is empty.
            return result.Users.FirstOrDefault();
        }

        internal async Task<Field[]> GetFieldsAsync(string module)
        {
            var result = await SendOrThrowAsync<FieldsResponse>($"settings/fields?module={module}").ConfigureAwait(false);
            return result.Fields;
        }

        internal async Task<DataResponse> SearchAsync(string module, string query)
        {
            // The query string is inserted verbatim, so the caller must encode it.
            return await SendOrThrowAsync<DataResponse>($"{module}/search?{query}").ConfigureAwait(false);
        }

        internal async Task<string> InsertAsync(string module, BiginEntity record)
        {
            // The typed properties are serialized first. Then every property of the entity's Json
            // object is copied over them, so Json values win on a name clash and fields with no
            // typed property, such as emails and phones, are also sent.
            JObject json = JObject.FromObject(record);
            foreach (var token in record.Json.Properties())
            {
                json[token.Name] = token.Value;
            }

            var request = new DataRequest<JObject[]>(new[] { json });

            var result = await SendOrThrowAsync<InsertResponse>(module, request).ConfigureAwait(false);
            // Only the first result is read, matching the single record sent in the request. Any
            // status other than "success" is raised as a ZohoException built from that result.
            var insertResult = result.Data[0];
            if ("success" != insertResult.Status)
                throw new ZohoException(insertResult);

            return (string)insertResult.Details["id"];
        }

        internal async Task<RawImage> DownloadPhotoAsync(string module, string id)
        {
            // Goes through GetBytes rather than SendOrThrowAsync, so HTTP errors here are not
            // converted to ZohoException.
            var result = await GetBytes($"{module}/{id}/photo").ConfigureAwait(false);
            return new RawImage(result);
        }

        internal async Task<JObject> GetAsync(string module, string id)
        {
            var result = await SendOrThrowAsync<DataResponse>($"{module}/{id}").ConfigureAwait(false);
            // Yields null both when Data is missing and when it is empty.
            return result.Data?.FirstOrDefault();
        }

        // One page of a record's related list (fields as a comma list); null when the list is empty.
        internal async Task<DataResponse> GetRelatedAsync(string module, string id, string relatedList, string fields, int page, int perPage)
        {
            return await SendOrThrowAsync<DataResponse>($"{module}/{id}/{relatedList}?fields={fields}&page={page}&per_page={perPage}").ConfigureAwait(false);
        }

        internal async Task<DataResponse> GetListAsync(string module, int page = 1, int per_page = 200)
        {
            // ParseQueryString("") gives an empty collection whose ToString encodes the pairs.
            // Invariant culture keeps the numbers plain, so page 2 with the default size gives
            // "Contacts?page=2&per_page=200".
            var query = HttpUtility.ParseQueryString("");
            query["page"] = page.ToString(CultureInfo.InvariantCulture);
            query["per_page"] = per_page.ToString(CultureInfo.InvariantCulture);
            return await SendOrThrowAsync<DataResponse>($"{module}?{query}").ConfigureAwait(false);
        }
    }
}
