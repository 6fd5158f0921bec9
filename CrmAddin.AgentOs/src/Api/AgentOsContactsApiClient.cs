/*
 * Builds relative request paths for the contacts api and hands them to the base JSON client,
 * adding the integrator query parameter to each. Lists of branches and people are paged by an
 * offset and a count placed in the path. People lists are also filtered by branch, while single
 * people and a person's linked contacts are fetched by id. Every HTTP error response is turned
 * into a user-facing exception.
 */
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
        /// <summary>The query every call starts from; a call that adds to it works on its own copy.</summary>
        private readonly NameValueCollection _query;
        internal AgentOsContactsApiClient(HttpClient httpClient) : base(httpClient)
        {
            // Parsed once; calling ToString on it gives the encoded query text that is appended to
            // each path.
            _query = System.Web.HttpUtility.ParseQueryString("integrator=" + AgentOsSettings.IntegratorName);
        }

        internal async Task<ListResponse> GetBranchesAsync(int offset, int count)
        {
            string path = $"company/branches/{offset}/{count}?{_query}";
            return await GetAsync<ListResponse>(path).ConfigureAwait(false);
        }

        internal async Task<ListResponse> GetPeopleAsync(string type, int offset, int count, string branchId)
        {
            // Reparsing the text gives a fresh copy, so branchID is never added to the shared
            // query.
            var query = System.Web.HttpUtility.ParseQueryString(_query.ToString());
            query["branchID"] = branchId;
            // For example, type sales with offset 1000 and count 1000 gives sales/1000/1000,
            // followed by the integrator and branchID parameters.
            string path = $"{type}/{offset}/{count}?{query}";
            return await GetAsync<ListResponse>(path).ConfigureAwait(false);
        }

        internal async Task<PersonContactsResponse> GetPersonContactsAsync(string personId)
        {
            string path = $"person/{personId}/personcontacts?{_query}";
            return await GetAsync<PersonContactsResponse>(path).ConfigureAwait(false);
        }

        internal async Task<JObject> GetPersonAsync(string type, string id)
        {
            string path;
            switch (type)
            {
                case "tenants":
                case "vendors":
                    path = type + id;
                    break;
                case "landlords":
                case "sales":
                case "lettings":
                    path = type + "/" + id;
                    break;
                default:
                    // Unknown types are never requested; the caller receives null instead.
                    Logger.Warning("Unsupported person type: " + type);
                    return null;
            }
            path += "?" + _query;
            return await GetAsync<JObject>(path).ConfigureAwait(false);
        }

        /// <summary>
        /// Every HTTP error response becomes a UserFriendlyException that carries the response
        /// body, and it always reports a match.
        /// </summary>
        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
        {
            apiException = new UserFriendlyException(hrx.Content);
            return true;
        }
    }
}
