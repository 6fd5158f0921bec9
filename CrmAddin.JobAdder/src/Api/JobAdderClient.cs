/*
 * Wraps the JSON API calls the add-in makes: fetching one record, listing pages of records changed
 * since a time, searching with a prepared query, creating records, and moving photos. Paths are
 * built as relative strings such as entity/recordId, and each JSON call returns the parsed object.
 * Photo download swallows failures and returns null, while photo upload logs a failed status
 * instead of throwing.
 */
using System;
using System.Collections.Specialized;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.JobAdder.Api
{
    class JobAdderClient : BaseJsonApiClient
    {
        public JobAdderClient(HttpClient httpClient) : base(httpClient)
        {
        }

        public async Task<JObject> GetAsync(string entity, string recordId)
        {
            return await GetAsync<JObject>(entity + "/" + recordId)
                .ContinueOnAnyContext();
        }

        public async Task<JObject> GetRelatedAsync(string entity)
        {
            // A null entity is sent as an empty path rather than passed on as null.
            return await GetAsync<JObject>(entity ?? "")
                .ContinueOnAnyContext();
        }

        public async Task<JObject> ListAsync(string entity, int pageNo, int pageSize, DateTime modifiedSince)
        {
            var queryParameters = HttpUtility.ParseQueryString("");
            // The time is formatted as given, with the invariant culture and a literal Z, so
            // callers pass UTC values, as the cursor does.
            queryParameters["updatedAt"] = modifiedSince.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);
            // Pages are 1-based: page 3 of size 100 gives Offset 200 and Limit 100, and page 1
            // gives Offset 0.
            queryParameters["Offset"] = Convert.ToString(pageSize * (pageNo - 1));
            queryParameters["Limit"] = Convert.ToString(pageSize);

            return await GetAsync<JObject>($"{entity}?{queryParameters}")
                .ContinueOnAnyContext();
        }

        public async Task<JObject> SearchAsync(string entity, NameValueCollection q)
        {
            // q must be a collection from ParseQueryString, whose ToString yields the encoded
            // query; a plain NameValueCollection would print its type name instead.
            return await GetAsync<JObject>($"{entity}?{q}")
                .ContinueOnAnyContext();
        }

        public async Task<JObject> CreateEntity(string entity, JObject content)
        {
            return await PostAsync<JObject>(entity, content)
                .ContinueOnAnyContext();
        }

        internal async Task<RawImage> DownloadPhoto(string entityIdAndType)
        {
            try
            {
                // Any exception yields null rather than propagating, so one failed photo does not
                // stop the caller's loop.
                var result = await GetBytes(entityIdAndType ?? "")
                    .ContinueOnAnyContext();
                return new RawImage(result);
            }
            catch
            {
                return null;
            }
        }

        internal async Task UploadPhoto(string entity, string recordId, RawImage picture, string imageType)
        {
            MultipartFormDataContent multipart = null;
            ByteArrayContent imageBytes = null;
            try
            {
                // The upload goes to entity/recordId/imageType as a multipart form, with the bytes
                // in a field named fileData.
                using (var request = new HttpRequestMessage(HttpMethod.Post, entity + "/" + recordId + "/" + imageType))
                {
                    imageBytes = new ByteArrayContent(picture.Buffer);
                    imageBytes.Headers.ContentType = new MediaTypeHeaderValue(picture.MimeType);

                    multipart = new MultipartFormDataContent()
                        {
                            { imageBytes, "fileData", recordId + "original_.png" }
                        };

                    request.Content = multipart;

                    var response = await HttpClient.SendAsync(request)
                        .ContinueOnAnyContext();

                    // A non-success status is logged with its reason and body but not thrown;
                    // exceptions from SendAsync itself do propagate.
                    if (!response.IsSuccessStatusCode)
                    {
                        Logger.Error("Failed to write picture: " + response.ReasonPhrase + " - " + await response.Content.ReadAsStringAsync().ContinueOnAnyContext());
                    }
                }
            }
            finally
            {
                // Both contents are disposed in finally, whether or not the send succeeded.
                multipart?.Dispose();
                imageBytes?.Dispose();
            }
        }
    }
}
