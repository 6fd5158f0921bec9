using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Acumatica.Api
{
    /// <summary>
    /// Client of the contract-based REST API; entity end points may already carry a query ($expand).
    /// </summary>
    internal class AcumaticaClient : BaseJsonApiClient
    {
        public AcumaticaClient(HttpClient httpClient) : base(httpClient)
        {
        }

        // Pages count from one; a filter of null lists every record.
        internal Task<JArray> GetList(string entityEndPoint, int page, int pageSize, string filter = null) =>
            GetAsync<JArray>(entityEndPoint + (entityEndPoint.Contains("?") ? "&" : "?") + $"$top={pageSize}&$skip={(page - 1) * pageSize}"
                + (string.IsNullOrEmpty(filter) ? "" : "&$filter=" + System.Uri.EscapeDataString(filter)));

        // The API creates (and updates) records with PUT and answers with the stored record.
        internal Task<JObject> CreateEntity(string entity, JObject data) => PutAsync<JObject>(entity, data);
    }
}
