/*
 * Wraps a shared HTTP client for a JSON API that searches contacts by phone number and contact
 * types, retrieves a record by id, registers a call and downloads image bytes. The JSON calls go
 * through the inherited PostAsync and GetAsync with relative paths, while the image download calls
 * the HttpClient directly with the full URL.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.MelleNix.Api
{
    internal class MelleNixApiClient : BaseJsonApiClient
    {
        internal MelleNixApiClient(HttpClient apiClient) : base(apiClient)
        {
        }

        internal async Task<JObject> Search(string PhoneNumber, int limit, int offset, string[] contactTypes)
        {
            // Anonymous property names become JSON keys as written, so "PhoneNumber" keeps its
            // capital letters while the other keys stay lowercase.
            var searchData = new
            {
                contactTypes = contactTypes,
                PhoneNumber = PhoneNumber,
                limit = limit,
                offset = offset
            };

            try
            {
                return await PostAsync<JObject>("search", JObject.FromObject(searchData)).ConfigureAwait(false);
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
                // Ugly workaround for a bug in their end where a 0-result returns invalid json
                Logger.Warning("Invalid json returned from search results as a result of bug in MelleNix api, returning back empty record set.");
				// Both properties are empty arrays, so callers see an empty result instead of an
				// exception.
				return JObject.FromObject(new { total_count = Array.Empty<object>(), sets = Array.Empty<object>() });
            }
        }

        internal async Task<JObject> GetAsync(string id)
        {
            // For an id of "42" this requests "retrieve/42".
            return await GetAsync<JObject>("retrieve/" + id).ConfigureAwait(false);
        }

        internal async Task<JObject> RegisterCall(JObject entityObj)
        {
            return await PostAsync<JObject>("register-call", entityObj).ConfigureAwait(false);
        }

        internal async Task<RawImage> DownloadImageAsync(string url)
        {
            try
            {
                // The response is disposed only after its body has been read into a byte array.
                using (HttpResponseMessage response = await HttpClient.GetAsync(url))
                {
                    return new RawImage(await response.Content.ReadAsByteArrayAsync());
                }
            }
            catch (WebException e)
            {
                // Only WebException is wrapped here, and any other exception from the request
                // propagates unchanged.
                throw new Exception("Failed to download photo.", e);
            }
        }
    }
}
