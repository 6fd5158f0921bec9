using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using CrmAddin.Zendesk.Sell.Auth;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Zendesk.Sell.Api
{
    /// <summary>
    /// Invokes the Zendesk API and handles the results.
    /// </summary>
    internal class ZendeskSellApiClient : BaseJsonApiClient
    {
        /// <inheritdoc />
        internal ZendeskSellApiClient(HttpClient http)
            : base(http)
        { }

        /// <summary>
        /// Gets the names of all custom fields for the specified resource, including their type.
        /// </summary>
        /// <param name="resource">The resource whose customer fields are requested.</param>
        /// <returns>A collection of names for fields of type 'Phone'.</returns>
        internal async Task<IEnumerable<string>> GetCustomFieldsAsync(string resource)
        {
            // Any custom field whose type is not "phone", or whose name is missing, empty or not a
            // string, is skipped. A malformed payload yields an empty list rather than an
            // exception.
            var json = await GetAsync<JObject>($"{ resource }/custom_fields").ConfigureAwait(false);
            var customPhoneFieldNamesList = new List<string>();
            JToken itemsToken;
            if (!json.TryGetValue("items", out itemsToken))
            {
                Logger.Warning("Could not process custom fields. Missing expected 'items' property.");
            }
            else if (!(itemsToken is JArray))
            {
                Logger.Warning("Could not process custom fields. Type of 'items' is not array.");
            }
            else
            {
                foreach (var item in (JArray)itemsToken)
                {
                    JObject itemObj = item as JObject;
                    JToken dataToken;
                    if (itemObj != null && itemObj.TryGetValue("data", out dataToken))
                    {
                        JObject dataObj = dataToken as JObject;
                        JToken fieldTypeToken, fieldNameToken;
                        if (dataObj != null && dataObj.TryGetValue("type", out fieldTypeToken) && fieldTypeToken.Type == JTokenType.String &&
                            "phone" == (string)fieldTypeToken &&
                            dataObj.TryGetValue("name", out fieldNameToken) && fieldNameToken.Type == JTokenType.String && !string.IsNullOrEmpty((string)fieldNameToken))
                        {
                            customPhoneFieldNamesList.Add((string)fieldNameToken);
                        }
                    }
                }
            }

            return customPhoneFieldNamesList;
        }

        /// <inheritdoc />
        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
        {
            // This always returns true, so every HTTP error becomes a ZendeskSellException. A body
            // that doesn't deserialize into ErrorResponse can make this line throw or produce null
            // details.
            ErrorResponse errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(hrx.Content);
            apiException = new ZendeskSellException(errorResponse, hrx);
            return true;
        }


        /// <summary>
        /// Adds the specified record to the specified resource.
        /// <para>
        /// Example resource values: 'contacts' for creating a contact or 'leads' for adding a new lead.
        /// </para>
        /// </summary>
        /// <param name="resource">The full path of the resource to add the record to.</param>
        /// <param name="record">A POST request object for adding the record.</param>
        /// <returns>The newly added record.</returns>
        internal async Task<JObject> AddRecordAsync(string resource, JObject record)
        {
            // The API expects the record wrapped as { "data": ... }, and the reply is unwrapped
            // the same way.
            var json = new JObject(new JProperty("data", record));
            var jsonResult = await PostAsync<JObject>(resource, json).ConfigureAwait(false);
            return (JObject)jsonResult["data"];
        }

        /// <summary>
        /// Gets a single record specified by its id.
        /// </summary>
        /// <param name="id">The combined id of the resource and the numeric id of the record, e.g. 'contacts/123'</param>
        /// <returns>If found, a JObject representing the record.</returns>
        internal async Task<JObject> GetRecordAsync(string id)
        {
            var jsonResult = await GetAsync<JObject>(id).ConfigureAwait(false);
            // Returns null when the response has no "data" property. A present "data" that is not
            // an object makes the cast throw.
            return (JObject)jsonResult["data"];
        }

        /// <summary>
        /// Gets records from the specified resource filtered by the specified query collection.
        /// </summary>
        /// <param name="resource">The resource to search records from like 'contacts' for contacts search.</param>
        /// <param name="query">The collection of query parameters to filter records by.</param>
        /// <returns>The records found.</returns>
        internal async Task<CollectionResponse> GetRecordsAsync(string resource, NameValueCollection query)
        {
            // The NameValueCollection came from HttpUtility.ParseQueryString, so its ToString()
            // yields an encoded "a=b&c=d" string.
            return await GetAsync<CollectionResponse>($"{resource}?{query}").ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the next page of a previous records search.
        /// </summary>
        /// <param name="uri">The link value from a successul previous records search.</param>
        /// <returns>The records found.</returns>
        internal async Task<CollectionResponse> GetNextPageAsync(string uri)
        {
            // The link from a previous response is used as given, with nothing added.
            return await GetAsync<CollectionResponse>(uri).ConfigureAwait(false);
        }
    }
}
