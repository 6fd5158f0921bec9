/*
 * Wraps the Belnono HTTP API on top of BaseJsonApiClient, using the HttpClient it is given,
 * already set up with base address and auth headers. Error bodies are turned into BelnonoException
 * with the server's message and code, while thumbnail lookups turn a missing thumbnail or any
 * failure into a null image instead of an error.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Belnono.Api
{
    internal class BelnonoApiClient : BaseJsonApiClient
    {
        public BelnonoApiClient(HttpClient http)
            : base(http)
        {
        }

        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
        {
            // A blank body, or JSON that deserializes to null, yields no API-specific exception,
            // so the base client keeps its own handling.
            var apiError = string.IsNullOrWhiteSpace(hrx.Content) ? null : JsonConvert.DeserializeObject<BelnonoError>(hrx.Content);
            if (apiError == null)
            {
                apiException = null;
                return false;
            }

            apiException = new BelnonoException(apiError.Message, apiError.Code, hrx);
            return true;
        }

        internal async Task<RawImage> GetContactThumbnailAsync(string contactId)
        {
            try
            {
                // ResponseHeadersRead lets the status code be checked before the body is read.
                using (var request = GetRequest(HttpMethod.Get, $"contact/{contactId}/thumbnail"))
                using (var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                {
                    // A 404 means the contact has no thumbnail; it is not an error.
                    if (response.StatusCode == HttpStatusCode.NotFound)
                        return null;
                    using (var content = response.Content)
                    {
                        var json = await content.ReadAsStringAsync().ConfigureAwait(false);
                        var thumb = JsonConvert.DeserializeObject<BelnonoThumbnail>(json);
                        // The body's Image field is base64 text; it is decoded to raw bytes and
                        // paired with the given MIME type.
                        return new RawImage(Convert.FromBase64String(thumb.Image), thumb.MimeType);
                    }
                }
            }
            catch
            {
                // Any failure gives null, whether in the request, JSON parsing, base64 decoding or
                // a null body. Callers see null as "no picture".
                return null;
            }
        }

        internal async Task<JObject> GetUser(string userId)
        {
            return await GetAsync<JObject>($"user/{userId}").ConfigureAwait(false);
        }

        internal async Task<JObject[]> SearchAsync(string query, bool includeOrgs, bool includeContacts, int limit, int offset)
        {
            var q = System.Web.HttpUtility.ParseQueryString("");
            q["query"] = query;
            // Bit flags: organizations 1, contacts 2. Both give 3, contacts alone give 2, and
            // neither gives 0.
            var mask = (includeOrgs ? 1 : 0) + (includeContacts ? 2 : 0);
            q["mask"] = Convert.ToString(mask);
            q["limit"] = Convert.ToString(limit);
            q["offset"] = Convert.ToString(offset);
            var response = await GetAsync<SearchResponse>("search?" + q.XamarinSafeQueryToString()).ConfigureAwait(false);
            return response.Hits;
        }
    }
}
