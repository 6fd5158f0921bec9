/*
 * Thin client for the SME API: the constructor stores the API key and sets the base address from
 * apiBase. GetList fetches one page of an entity and CreateObject posts a JSON object, and both
 * send the key as an X-API-KEY header.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common.Networking;

namespace CrmAddin.SmeProfessional.Api
{
	internal class SmeRestClient : BaseJsonApiClient
	{
		private string _ApiKey = "";

		internal SmeRestClient(HttpClient http, string apiBase, string apiKey)
			 : base(http)
		{
			_ApiKey = apiKey;
			HttpClient.BaseAddress = new UriBuilder(apiBase).Uri;
		}

		internal async Task<JObject> GetList(string entityType, int pageNo, int pageSize)
		{
			var headers = new[]
			{
				new KeyValuePair<string,string>("X-API-KEY", _ApiKey),
			};


			// For example, GetList("tenant", 2, 50) requests "tenant?page=2&page_size=50".
			return await base.GetAsync<JObject>($"{entityType}?page={pageNo}&page_size={pageSize}", headers).ConfigureAwait(false);
		}

		internal async Task<JObject> CreateObject(string entity, JObject data)
		{
			var headers = new[]
			{
				new KeyValuePair<string,string>("X-API-KEY", _ApiKey),
			};

			return await base.PostAsync<JObject>(entity, data, headers).ConfigureAwait(false);
		}
	}
}
