/*
 * Sends the add-in's requests to the service's REST endpoints: authentication, posting call
 * updates, searching addresses by key and fetching one address by id. Sending and JSON parsing
 * come from the inherited GetAsync and PostAsync. GetRequest is overridden so that any JObject
 * body goes out as form fields rather than JSON.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Selnotor.Api
{
    internal class SelnotorApiClient : BaseJsonApiClient
    {
        public SelnotorApiClient(HttpClient httpClient) : base(httpClient) { }

        internal async Task<JObject> AuthenticateAsync(string username, string password)
        {
            try
            {
                return await PostAsync<JObject>("auth", JObject.FromObject(new { Username = username, Password = password })).ConfigureAwait(false);
            }
            catch (JsonReaderException jrx)
            {
                throw new UserFriendlyException("Authentication failed. Check your URL, username, and password.", jrx);
            }
        }

        internal async Task<JObject> PostCallAsync(SelnotorCall call)
        {
            return await PostAsync<JObject>("calls/call", JObject.FromObject(call)).ConfigureAwait(false);
        }

        /// <summary>
        /// For example, key "phone" with value "0301234" requests addresses/phone/0301234. A base64
        /// value containing '/', '+' or '=' is percent-encoded, so it stays one segment.
        /// </summary>
        internal async Task<JArray> SearchAsync(string key, string value)
        {
            // Key is placed directly in the URL path; value is escaped as a single path segment.
            return await GetAsync<JArray>($"addresses/{key}/{System.Uri.EscapeDataString(value)}").ConfigureAwait(false);
        }

        internal async Task<JObject> GetAddressAsync(string id)
        {
            JToken address = await GetAsync<JToken>($"addresses/address/{id}").ConfigureAwait(false);
            // The service may answer with an object or an array. An object is returned as is, an
            // empty array means not found, and a non-empty array is logged and its first element
            // is used.
            if (address.Type == JTokenType.Object)
            {
                return (JObject)address;
            }

            if (address.Type == JTokenType.Array
                && ((JArray)address).Count == 0)
            {
                throw new UserFriendlyException("Address not found.");
            }

            Logger.Error("Tried to get single address, actually got an array. Trying to use first item...");
            return (JObject)((JArray)address)[0];
        }

        protected override HttpRequestMessage GetRequest(HttpMethod method, string uri, object content, IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            var msg = new HttpRequestMessage(method, uri);

            // Extra headers are optional and are added per request, on top of the HttpClient's
            // default headers.
            foreach (var header in headers ?? System.Linq.Enumerable.Empty<KeyValuePair<string, string>>())
            {
                msg.Headers.Add(header.Key, header.Value);
            }

            // Only JObject content is attached as a body; any other content object leaves the
            // request without content.
            if (content is JObject jObject)
            {
                // Send as application/x-www-form-urlencoded
                var form = new Dictionary<string, string>();
                foreach (var property in jObject.Properties())
                {
                    // Booleans are written explicitly as lowercase "true"/"false", JSON nulls
                    // become null form values, and everything else uses the token's text. For
                    // example, {Received: true, Phone: null, Dial: "12"} gives Received=true,
                    // Phone with no value, and Dial=12.
                    form[property.Name] = property.Value.Type == JTokenType.Boolean ? ((bool)property.Value ? "true" : "false") : (property.Value.Type == JTokenType.Null ? null : property.Value.ToString());
                }

                msg.Content = new FormUrlEncodedContent(form);
            }

            return msg;
        }
    }
}
