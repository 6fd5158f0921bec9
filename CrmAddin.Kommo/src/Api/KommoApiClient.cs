/*
 * Builds request paths for the Kommo REST API and returns each response as a JObject through the
 * base JSON client's GetAsync. Field, listing and single-record requests go to version 4
 * endpoints, and phone search uses a version 2 endpoint.
 */
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Kommo.Api
{
	internal class KommoApiClient : BaseJsonApiClient
	{
		public KommoApiClient(HttpClient httpClient) : base(httpClient) { }

		internal async Task<JObject> GetContactFieldsAsync() =>
			await GetAsync<JObject>("v4/contacts/custom_fields", null);

		internal async Task<JObject> SearchByPhoneAsync(string e164)
		{
			// ParseQueryString on an empty string gives a collection whose ToString URL-encodes
			// its values, so a number such as "+15551234" is sent as phone=%2b15551234.
			var arguments = HttpUtility.ParseQueryString("");
			arguments["phone"] = e164;
			return await GetAsync<JObject>($"v2/search/by_phone?{arguments}", null).ConfigureAwait(false);
		}

		internal async Task<JObject> QueryAsync(string resource, string query)
		{
			var arguments = HttpUtility.ParseQueryString("");
			if (!string.IsNullOrEmpty(query))
				arguments["query"] = query;

			return await GetAsync<JObject>($"v4/{resource}?{arguments}", null);
		}

		internal async Task<JObject> GetAsync(string resource, string id) =>
			await GetAsync<JObject>($"v4/{resource}/{id}", null);

		internal async Task<JObject> GetNextPageAsync(string nextPageHref) =>
			await GetAsync<JObject>(nextPageHref, null).ConfigureAwait(false);
	}
}
