/*
 * Wraps the HTTP calls to the remote service: each method posts a JSON body and returns the JSON
 * reply as a JObject. Selects go through a single submit-select endpoint with a table, return
 * columns and a where clause. Creates and related-data requests go to endpoints derived from, or
 * given by, the caller.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Ratio.Api
{
    internal class RatioClient : BaseJsonApiClient
    {

        public RatioClient(HttpClient httpClient) : base(httpClient)
        {
        }


        /// <summary>
        /// Selects one row by key. The key travels in whereValues, bound to :KENNZIFFER, rather
        /// than inside the clause text. The body has the shape {data:{table,
        /// returnFields:[{field}], whereClause, whereValues:[{field,value}]}}.
        /// </summary>
        public async Task<JObject> GetAsync(string entity, string[] fields, string recordId)
        {
            var _fields = fields.Select(item => new { field = item }).ToList();
            var jsonarr = new { data = new { table = entity, returnFields = _fields, whereClause = "KENNZIFFER = :KENNZIFFER", whereValues = new[] { new {field="KENNZIFFER", value=recordId  } } } };
            return await PostAsync<JObject>("ratioselect/submit-select", JObject.FromObject(jsonarr)).ConfigureAwait(false);
        }

        public async Task<JObject> GetRelatedAsync(string endPoint, JObject req)
        {
            return await PostAsync<JObject>(endPoint, req).ConfigureAwait(false);
        }

        /// <summary>
        /// The condition is sent as raw clause text with an empty whereValues list. For the
        /// ADRESSEN table, locked rows and rows whose name2 holds a fixed marker text are always
        /// excluded: a caller condition c becomes c AND gesperrt &lt;&gt; 'JA' AND the name2 test.
        /// </summary>
        public async Task<JObject> ListAsync(string entity, string[] fields, string condition = "")
        {
            if (entity == "ADRESSEN")
            {
                if (!string.IsNullOrEmpty(condition)) { condition += " AND "; }
                condition += " gesperrt <> 'JA' AND name2 <> 'Adresse laut DSGVO bereinigt'";
            }

            var _fields = fields.Select(item => new { field = item }).ToList();
            var jsonarr = new { data = new { table = entity, returnFields = _fields, whereClause = condition, whereValues = Array.Empty<JToken>() } };
            return await PostAsync<JObject>("ratioselect/submit-select", JObject.FromObject(jsonarr)).ConfigureAwait(false);
        }

        /// <summary>
        /// Wraps the content as {data: content} and posts it to &lt;entity&gt;/create.
        /// </summary>
        public async Task<JObject> CreateEntity(string entity, JObject content)
        {
            var createRequest = new JObject { { "data", content } };
            var result = await PostAsync<JObject>(entity + "/create", createRequest).ConfigureAwait(false);
            return result;
        }
    }
}
