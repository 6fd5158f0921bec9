/*
 * Wraps a contact service's HTTP endpoints, resolving every request path against the base address
 * set in the constructor: phone and free-text lookups return JSON arrays, and entity creation
 * posts a JSON object.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Bravero.Api
{
    internal class BraveroRestClient : BaseJsonApiClient
    {
        private string _tenant;
        public BraveroRestClient(HttpClient httpClient, string baseUrl) : base(httpClient)
        {
            HttpClient.BaseAddress = new Uri(baseUrl ?? "");
        }

        internal async Task<JArray> SearchByTelAsync(string tel)
        {
            // The number becomes the path segment after calling/, and the inherited GetAsync reads
            // the reply as a JSON array.
            return await this.GetAsync<JArray>($"calling/{tel}").ConfigureAwait(false);
        }

        internal async Task<JArray> SearchByTextAsync(string text)
        {
            var content = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("txt", text)
            });
            HttpResponseMessage result = await this.HttpClient.PostAsync("searchcontact", content).ConfigureAwait(false);
            // The body is read before the status check so that a failed reply's text can become
            // the WebException message.
            string resultContent = await result.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (result.IsSuccessStatusCode)
            {
                return JArray.Parse(resultContent);
            }
            else
            {
                throw new WebException(resultContent);
            }
        }

        internal async Task<JObject> CreateEntity(string entity, JObject data)
        {
            // The entity name serves directly as the relative request path.
            return await this.PostAsync<JObject>(entity, data).ConfigureAwait(false);
        }


    }
}
