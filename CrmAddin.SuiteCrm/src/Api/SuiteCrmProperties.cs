/*
 * Defines the JSON shapes exchanged with the SuiteCRM V8 API and the client that reads and creates
 * records through them. SuiteCrmV8Client sends requests through BaseJsonApiClient's GetAsync and
 * PostAsync and deserializes each response into these classes. SuiteCrmRecord keeps its attributes
 * as a raw JObject, so each record type can read just the fields it maps.
 * TryGetApiSpecificException routes failed requests through SuiteCrmApiException.FromHrx.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.Networking;
using System;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Core;
using IXRIRIX.Common;
using System.Net.Http;
using IXRIRIX.Common.Extensions;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.SuiteCrm.Api
{
    public class SuiteCrmFieldMetadata
    {
        public string Required { get; set; }
        /// <summary>
        /// Required arrives as a string. Only text that bool.TryParse reads as true, such as "true"
        /// or "True", counts, so null, empty or "1" give false.
        /// </summary>
        internal bool IsRequired => bool.TryParse(Required, out var required) && required;
        public string Default { get; set; }
        
        public string Type { get; set; }
        public string Len { get; set; }
    }

    /// <summary>
    /// Null properties are left out when serialized, so a new record posted without an Id sends no
    /// id key.
    /// </summary>
    [JsonObject(
        NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy),
        ItemNullValueHandling = NullValueHandling.Ignore)]
    public class SuiteCrmRecord
    {
        public string Type { get; set; }
        public string Id { get; set; }
        public JObject Attributes { get; set; }
    }

    public class SuiteCrmRecordResponse
    {
        public SuiteCrmRecord Data { get; set; }
    }

    public class SuiteCrmRecordsResponse
    {
        public SuiteCrmRecordsResponseMeta Meta { get; set; }
        public SuiteCrmRecord[] Data { get; set; }
        public SuiteCrmRecordsResponseLinks Links { get; set; }
    }

    public class SuiteCrmRecordsResponseLinks
    {
        public string First { get; set; }
        public string Prev { get; set; }
        public string Next { get; set; }
        public string Last { get; set; }
    }

    /// <summary>
    /// Kebab case maps TotalPages to total-pages and RecordsOnThisPage to records-on-this-page.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.KebabCaseNamingStrategy))]
    public class SuiteCrmRecordsResponseMeta
    {
        public int TotalPages { get; set; }
        public int RecordsOnThisPage { get; set; }
    }

    internal class SuiteCrmV8Client : BaseJsonApiClient
    {
        public SuiteCrmV8Client(HttpClient httpClient) : base(httpClient)
        {
        }

        internal async Task<Dictionary<string, SuiteCrmFieldMetadata>> GetModuleFieldsAsync(string module)
        {
            var response = await GetAsync<JObject>($"meta/fields/{module}").ConfigureAwait(false);

            // Each key under data.attributes is a field name, and its object becomes one
            // SuiteCrmFieldMetadata entry.
            return response
                .SelectToken("data.attributes")
                .ToObject<Dictionary<string, SuiteCrmFieldMetadata>>();
        }

        internal async Task<SuiteCrmRecord> GetRecordAsync(string id)
        {
            // The id is expected as "Module/recordId", optionally followed by a query string,
            // giving a path such as module/Leads/abc?fields[Leads]=....
            var response = await GetAsync<SuiteCrmRecordResponse>($"module/{id}").ConfigureAwait(false);
            return response.Data;
        }

        internal async Task<SuiteCrmRecordsResponse> GetRecordsAsync(string url)
        {
            return await GetAsync<SuiteCrmRecordsResponse>(url).ConfigureAwait(false);
        }

        /// <summary>
        /// Reports success for every HttpResponseException, with the exception built from the
        /// response body by FromHrx.
        /// </summary>
        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
        {
            apiException = SuiteCrmApiException.FromHrx(hrx);
            return true;
        }

        internal async Task<SuiteCrmRecord> CreateRecordAsync(SuiteCrmRecord record)
        {
            // The record is wrapped as {"data": record}, and the created record is read back from
            // the response's data.
            var response = await PostAsync<SuiteCrmRecordResponse>("module", JObject.FromObject(new { data = record })).ConfigureAwait(false);
            return response.Data;
        }
    }
}
