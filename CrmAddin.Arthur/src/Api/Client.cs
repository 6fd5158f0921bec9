/*
 * Wraps the base JSON API client with three calls: fetch a related path, list a path with optional
 * paging, and post a new entity. Each call sends the given company entity id in an X-EntityID
 * header, which scopes the request to that entity.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Net.Http;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Arthur.Api
{
	class Client : BaseJsonApiClient
	{
		public Client(HttpClient httpClient)
			: base(httpClient)
		{

		}

		public async Task<JObject> GetRelatedAsync(string CompanyEntityId, string entity)
		{
			var headers = new[]
			{
				new KeyValuePair<string, string>("X-EntityID", CompanyEntityId),
			};
			// A null entity becomes an empty relative path instead of failing.
			return await GetAsync<JObject>(entity ?? "", headers).ConfigureAwait(false);

		}

		public async Task<JObject> ListAsync(string CompanyEntityId, string path, int page = 0, int count = 0)
		{
			var headers = new[]
			{
				new KeyValuePair<string, string>("X-EntityID", CompanyEntityId),
			};

			// Parsing an empty string gives an empty collection whose ToString URL-encodes any
			// added pairs. Page 2 with count 50 gives path?page=2&limit=50. With both left at
			// zero, the query is empty and the URL ends in a bare question mark.
			var queryParams = HttpUtility.ParseQueryString("");

			if (page != 0)
			{
				queryParams["page"] = page.ToString();
			}

			if (count != 0)
			{
				queryParams["limit"] = count.ToString();
			}

			return await GetAsync<JObject>($"{path}?{queryParams}", headers).ConfigureAwait(false);
		}

		internal async Task<JObject> CreateEntity(string CompanyEntityId, string entity, JObject data)
		{
			var headers = new[]
			{
				new KeyValuePair<string, string>("X-EntityID", CompanyEntityId),
			};

			return await PostAsync<JObject>(entity, data, headers).ConfigureAwait(false);
		}
	}
}
