/*
 * Wraps a JSON-over-HTTP API in which every call is a POST of a JSON body to a path relative to
 * the configured base URL. The read methods dig into the response's "DataSet"."Table" node: one
 * returns the first row as an object, and the others return the whole table as an array. The
 * create method returns the raw response object unchanged.
 */
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common.Json.Extensions;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Networking.Filters;

namespace CrmAddin.CargasEnergy.Api
{
    class CargasEnergyRestClient : BaseJsonApiClient
    {

        public CargasEnergyRestClient(HttpClient httpClient, string baseUrl, string ApiKey) : base(httpClient)
        {
            HttpClient.BaseAddress = new System.Uri(baseUrl);
            // Every request sent through this HttpClient carries the API key as a default header.
            httpClient.DefaultRequestHeaders.Add("ApiKey", ApiKey);
        }
        internal async Task<JObject> GetCustomerAsync(string id)
        {
            var payload = new { CustomerID = id};

            // Only the first row of the returned table is used, taken as the customer record.
            return (await PostAsync<JObject>("GetCustomerData",
                    JObject.FromObject(payload)).ConfigureAwait(false))["DataSet"]["Table"][0] as JObject;
        }
        internal async Task<JArray> GetCustomerPhoneNumbers(string id)
        {
            var payload = new { PartyID = id };

            return (await PostAsync<JObject>("GetCustomerPhoneNumbers",
                    JObject.FromObject(payload)).ConfigureAwait(false))["DataSet"]["Table"] as JArray;
        }
        internal async Task<JArray> ListAsync(string path, JObject body)
        {
            return (await PostAsync<JObject>(path, body).ConfigureAwait(false))["DataSet"]["Table"] as JArray;
        }
        internal async Task<JObject> CreateEntity(string path, JObject entityObj)
        {
            return await PostAsync<JObject>(path, entityObj).ConfigureAwait(false);
        }
    }
}
