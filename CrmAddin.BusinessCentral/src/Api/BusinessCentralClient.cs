using System;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Networking;

namespace CrmAddin.BusinessCentral.Api
{
    /// <summary>
    /// OData client for the Business Central API v2.0; entity paths that do not name a company are
    /// taken under the company of the settings.
    /// </summary>
    internal class BusinessCentralClient : BaseJsonApiClient
    {
        private readonly BusinessCentralSettings _settings;

        public BusinessCentralClient(HttpClient httpClient, BusinessCentralSettings settings) : base(httpClient)
        {
            _settings = settings;
        }

        private string InCompany(string path) =>
            path.StartsWith("companies", StringComparison.Ordinal) ? path : $"companies({_settings.CompanyId})/{path}";

        // A page of zero asks for everything; pages count from one.
        internal Task<JObject> GetResponse(string path, int page = 0, int pageSize = 0, DateTime modifiedSinceUtc = default(DateTime), CancellationToken cancellationToken = default(CancellationToken))
        {
            var query = HttpUtility.ParseQueryString("");
            if (page > 0 && pageSize > 0)
            {
                query["$top"] = pageSize.ToString(CultureInfo.InvariantCulture);
                query["$skip"] = ((page - 1) * pageSize).ToString(CultureInfo.InvariantCulture);
            }
            if (modifiedSinceUtc != default(DateTime))
                query["$filter"] = "lastModifiedDateTime gt " + modifiedSinceUtc.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
            return GetAsync<JObject>(InCompany(path) + (query.Count > 0 ? "?" + query : ""), cancellationToken);
        }

        internal Task<JObject> GetSearchResponse(string entity, string filter) =>
            GetAsync<JObject>(InCompany(entity) + "?$filter=" + Uri.EscapeDataString(filter));

        internal Task<JObject> GetRelatedAsync(string path, string filter, int page, int pageSize) =>
            GetAsync<JObject>($"{InCompany(path)}?$filter={Uri.EscapeDataString(filter)}&$top={pageSize}&$skip={(page - 1) * pageSize}");

        internal Task<JObject> CreateEntity(string path, JObject entity) => PostAsync<JObject>(InCompany(path), entity);

        // The environments of the signed-in tenant (admin API), each with its aadTenantId and name.
        internal Task<JObject> GetTenants(CancellationToken cancellationToken = default(CancellationToken)) =>
            GetAsync<JObject>(BusinessCentralSettings.BaseCloudApiUrl + "/admin/v2.21/applications/businesscentral/environments", cancellationToken);
    }
}
