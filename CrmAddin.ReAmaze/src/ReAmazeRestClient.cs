/*
 * Wraps the shared JSON API client with the calls the add-in uses: fetching one object, listing a
 * page, fetching channels, searching by a ready-made path and creating by POST. For the list,
 * channels and search calls, a response that cannot be parsed as JSON is rethrown with a hint
 * about the token. TryGetApiSpecificException turns 422, 404 and 403 responses into readable
 * messages and leaves every other status to the base class.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Exceptions;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common.Logging;
using System.Collections.Concurrent;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Contracts;
using System.Net;

namespace CrmAddin.ReAmaze.Api
{
    class ReAmazeRestClient : BaseJsonApiClient
    {
        public ReAmazeRestClient(HttpClient httpClient)
            : base(httpClient)
        {
        }

        internal async Task<JObject> GetAsync(string objectType, string id)
        {
            // The path gets a trailing slash, e.g. contacts/42/.
            return await GetAsync<JObject>($"{objectType}/{id}/").ConfigureAwait(false);
        }

        internal async Task<JObject> ListAsync(string objectType, int page, int limit)
        {
            try
            {
                // Requests objectType?page=N, e.g. contacts?page=2.
                return await GetAsync<JObject>($"{objectType}?page={page}").ConfigureAwait(false);
            }
            catch (JsonReaderException)
            {
                // A body that isn't valid JSON is reported as a likely expired token, and the
                // original parse exception is not attached.
                throw new Exception("Failed to connect to api, please check your token has not expired.");
            }
        }

        internal async Task<JObject> TestMethod()
        {
            try
            {
                // Fetches channels, using the same JSON-failure handling as ListAsync.
                return await GetAsync<JObject>("channels").ConfigureAwait(false);
            }
            catch (JsonReaderException)
            {
                throw new Exception("Failed to connect to api, please check your token has not expired.");
            }
        }

        internal async Task<JObject> SearchAsync(string path)
        {
            try
            {
                // The path is used exactly as given, so callers must escape any query values
                // themselves.
                return await GetAsync<JObject>(path).ConfigureAwait(false);
            }
            catch (JsonReaderException)
            {
                throw new Exception("Failed to connect to api, please check your token has not expired.");
            }
        }

        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
        {
            if (hrx.StatusCode == (HttpStatusCode)422)
            {
                var err = "";

                try
                {
                    // Expects errors as an object of arrays: for {"errors":{"name":["can't be
                    // blank"]}} the first message of each property is taken, giving "can't be
                    // blank" followed by a newline.
                    foreach (var item in JObject.Parse(hrx.Content)["errors"])
                    {
                        err += (string)item.First.First + Environment.NewLine;
                    }
                }
                catch
                {
                    // A body that doesn't have that shape returns false, so the base class handles
                    // the error instead.
                    apiException = null;
                    return false;
                }
                apiException = new Exception(err, hrx);
                return true;
            }
            else if (hrx.StatusCode == HttpStatusCode.NotFound)
            {
                apiException = new Exception("Please check the subdomain you have configured.");
                return true;
            }
            else if (hrx.StatusCode == HttpStatusCode.Forbidden)
            {
                apiException = new Exception("Please check the api token you have configured.");
                return true;
            }
            // Any other status code is left to the base class.
            apiException = null;
            return false;
        }

        internal async Task<JObject> Create(string objectType, JObject data)
        {

            // Posts data as the body to the objectType path and returns the parsed response.
            return await PostAsync<JObject>(objectType, data).ConfigureAwait(false);
        }
    }

}
