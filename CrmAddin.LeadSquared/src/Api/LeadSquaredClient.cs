/*
 * Wraps calls to the LeadSquared REST API on top of BaseJsonApiClient, whose GetAsync and
 * PostAsync send each request and return the response as the requested JObject or JArray. The
 * constructor can set a base address, and the relative paths built here are resolved against it.
 * Authentication is the exception and uses an absolute URL. The search methods add URL-encoded
 * query values to their paths, while GetLeads and CreateEntity post JSON bodies.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.LeadSquared.Api
{
    class LeadSquaredClient : BaseJsonApiClient
    {
        
        #region Public Methods / Constructor / Destructor

        

        /// <summary>
        /// Setting BaseAddress changes the HttpClient instance passed in, so other users of that
        /// instance see it too; an empty or omitted baseUrl keeps whatever address the client
        /// already had.
        /// </summary>
        public LeadSquaredClient(HttpClient httpClient, string baseUrl = "") : base(httpClient)
        {
            if (!string.IsNullOrEmpty(baseUrl))
                httpClient.BaseAddress = new System.Uri(baseUrl);
        }

        #endregion

        #region Internal Methods

        internal async Task<JObject> AuthenticateUserAsync(string accessKey, string SecretKey)
        {
            // Uses an absolute URL, ignoring the base address, and places both keys in the query
            // string.
            string entity = "https://api-us11.leadsquared.com/v2/Authentication.svc/UserByAccessKey.Get?accessKey=" + accessKey + "&secretKey=" + SecretKey;
            return await GetAsync<JObject>(entity).ConfigureAwait(false);
        }

        internal async Task<JArray> GetLeadFields()
        {
            const string entity = "LeadManagement.svc/LeadsMetaData.Get";
            return await GetAsync<JArray>(entity).ConfigureAwait(false);
        }

        internal async Task<JArray> GetLeadAsync(string id)
        {
            string entity =  "LeadManagement.svc/Leads.GetById?id="+id;
            return await GetAsync<JArray>(entity).ConfigureAwait(false);
        }


         /// <summary>
         /// Passes the entity path through unchanged; callers choose between this and
         /// GetRelatedArrayAsync by whether the response body is a JSON object or an array.
         /// </summary>
         public async Task<JObject> GetRelatedAsync(string entity)
        {
            var path = $"{entity}";
            return await GetAsync<JObject>(path).ConfigureAwait(false);
        }

        public async Task<JArray> GetRelatedArrayAsync(string entity)
        {
            var path = $"{entity}";
            return await GetAsync<JArray>(path).ConfigureAwait(false);
        }

        internal async Task<JArray> ListAsync(string path)
        {
            return await GetAsync<JArray>(path).ConfigureAwait(false);
        }


        /// <summary>
        /// Fetches leads modified strictly after modifiedSince, sorted by CreatedOn so page numbers
        /// stay stable while paging; PageIndex starts at 1.
        /// </summary>
        internal async Task<JArray> GetLeads(int pageNo, int PageSize, DateTime modifiedSince, string[] fieldList)
        {
            // Columns start with ProspectID, CreatedOn and ModifiedOn, so fieldList
            // {"FirstName","EmailAddress"} gives "ProspectID, CreatedOn, ModifiedOn,
            // FirstName,EmailAddress", and an empty list leaves a trailing ", ". The timestamp is
            // formatted without a zone, so modifiedSince is sent exactly as given.
            var payload = new
            {
                Parameter = new { LookupName = "ModifiedOn", LookupValue = modifiedSince.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture), SqlOperator = ">" },
                Columns = new { Include_CSV = "ProspectID, CreatedOn, ModifiedOn, "+string.Join(",", fieldList) },
                Sorting = new { ColumnName = "CreatedOn", Direction = "1" },
                Paging = new { PageIndex = pageNo, PageSize }
            };

            var path= "LeadManagement.svc/Leads.Get";
            // JObject.FromObject keeps the anonymous type's property names, so the body carries
            // Parameter, Columns, Sorting and Paging with fields such as Include_CSV and PageIndex
            // spelled as written.
            return await PostAsync<JArray>(path, JObject.FromObject(payload)).ConfigureAwait(false);
        }

        internal async Task<JArray> LeadsQuickSearch(string key)
        {
            // An empty ParseQueryString collection produces URL-encoded output from ToString, so
            // keys with spaces or symbols stay intact.
            var queryParameters = HttpUtility.ParseQueryString("");
            queryParameters["key"] = key;
            var path = $"LeadManagement.svc/Leads.GetByQuickSearch?{queryParameters.ToString()}";

            return await GetAsync<JArray>(path).ConfigureAwait(false);
        }

        internal async Task<JArray> LeadByPhoneNumber(string phone)
        {
            var queryParameters = HttpUtility.ParseQueryString("");
            // Uses the same encoding as LeadsQuickSearch; only the parameter name and path differ.
            queryParameters["phone"] = phone;
            var path = $"LeadManagement.svc/RetrieveLeadByPhoneNumber?{queryParameters.ToString()}";

            return (await GetAsync<JArray>(path).ConfigureAwait(false));
        }

        internal async Task<JArray> LeadByEmail(string email)
        {
            var queryParameters = HttpUtility.ParseQueryString("");
            queryParameters["emailaddress"] = email;
            var path = $"LeadManagement.svc/Leads.GetByEmailaddress?{queryParameters.ToString()}";

            return (await GetAsync<JArray>(path).ConfigureAwait(false));
        }

        /// <summary>
        /// The entity argument is the relative path to post to, and entityObj is sent as the
        /// request body unchanged.
        /// </summary>
        internal async Task<JObject> CreateEntity(string entity, JToken entityObj)
        {
            return await PostAsync<JObject>(entity, entityObj).ConfigureAwait(false);
        }

        #endregion
    }
}
