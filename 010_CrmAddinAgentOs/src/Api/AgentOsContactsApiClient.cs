using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.AgentOs.Api
{
    /// <summary>Use to fetch the branches and records of an Agent-OS account.</summary>
    internal class AgentOsContactsApiClient : BaseJsonApiClient
    {
        /// <summary>
        /// A single query collection is shared and changed by every call, so calls made at the same
        /// time can send another call's branchID.
        /// </summary>
        private readonly NameValueCollection _query;
        internal AgentOsContactsApiClient(HttpClient httpClient) : base(httpClient)
        {
            // Every request carries the integrator name as a query parameter.
            _query = System.Web.HttpUtility.ParseQueryString("integrator=" + AgentOsSettings.IntegratorName);
        }

        internal async Task<ListResponse> GetBranchesAsync(int offset, int count)
        {
            // branchID is removed so a value left by GetPeopleAsync is not sent.
            _query.Remove("branchID");
            string path = $"company/branches/{offset}/{count}?{_query}";
            return await GetAsync<ListResponse>(path).ConfigureAwait(false);
        }

        internal async Task<ListResponse> GetPeopleAsync(string type, int offset, int count, string branchId)
        {
            _query["branchID"] = branchId;
            string path = $"{type}/{offset}/{count}?{_query}";
            return await GetAsync<ListResponse>(path).ConfigureAwait(false);
        }

        internal async Task<PersonContactsResponse> GetPersonContactsAsync(string personId)
        {
            _query.Remove("branchID");
            string path = $"person/{personId}/personcontacts?{_query}";
            return await GetAsync<PersonContactsResponse>(path).ConfigureAwait(false);
        }

        internal async Task<JObject> GetPersonAsync(string type, string id)
        {
            string path;
            switch (type)
            {
                // Tenants and vendors are joined to the id without a slash, unlike the other
                // types.
                case "tenants":
                case "vendors":
                    path = type + id;
                    break;
                case "landlords":
                case "sales":
                case "lettings":
                    path = type + "/" + id;
                    break;
                // Unknown types are logged and return null instead of throwing.
                default:
                    Logger.Warning("Unsupported person type: " + type);
                    return null;
            }
            _query.Remove("branchID");
            path += "?" + _query;
            return await GetAsync<JObject>(path).ConfigureAwait(false);
        }

        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
        {
            // Every HTTP error is turned into a UserFriendlyException carrying the response body.
            apiException = new UserFriendlyException(hrx.Content);
            return true;
        }
    }
}
