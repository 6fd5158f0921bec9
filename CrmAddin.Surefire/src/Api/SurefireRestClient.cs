/*
 * Sends contact searches to the Surefire API over HTTP and returns the raw JSON array. The
 * constructor fixes the base address, tenant id and key for the client's lifetime. SearchAsync
 * reduces the search parameters to one search term. It then sends key, tenant and term as
 * query-string values on a GET to Search, logs the request with the key masked, and parses the
 * response stream as a JSON array.
 */
namespace CrmAddin.Surefire.Api
{
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using System;
	using System.Collections.Specialized;
	using System.IO;
	using System.Net.Http;
	using System.Threading.Tasks;
	using System.Web;
	using IXRIRIX.Common;
	using IXRIRIX.Common.Core;
	using IXRIRIX.Common.Logging;
	using IXRIRIX.Common.Networking;

	/// <summary>
	/// The raw REST client for the Surefire CRM API.
	/// </summary>
	internal class SurefireRestClient
	{
		private readonly HttpClient _http;
		private string _tenantId = "";
		private string _apiKey = "";

		/// <summary>Constructor. Requires API base URL, tenant id and API key.</summary>
		internal SurefireRestClient(string apiBaseUrl, string tenantId, string apiKey)
		{
			_http = HttpClientFactory.Default.CreateHttpClient(null);
			_http.BaseAddress = new Uri(apiBaseUrl);
			this._tenantId = tenantId;
			this._apiKey = apiKey;
		}

		/// <summary>
		/// Search for Contact(s)
		/// </summary>
		/// <param name="searchParameters">The search criteria.</param>
		internal async Task<JArray> SearchAsync(SearchParameters searchParameters)
		{
			// Each later check overwrites the term, so the priority is email, then query (or
			// telephone digits when there is no query), then places, then names. For example,
			// Names "Ann","Lee" with Places "Leeds" gives the term "Leeds".
			var searchTerm = "";
			if (searchParameters.Names != null && searchParameters.Names.Length != 0)
			{
				searchTerm = string.Join(" ", searchParameters.Names);
			}
			if (searchParameters.Places != null && searchParameters.Places.Length != 0)
			{
				searchTerm = string.Join(" ", searchParameters.Places);
			}
			if (searchParameters.Query != null && !string.IsNullOrEmpty(searchParameters.Query))
			{
				searchTerm = searchParameters.Query;
			}
			else if (searchParameters.TelephoneNumber != null && !string.IsNullOrEmpty(searchParameters.TelephoneNumber.SearchDigits))
			{
				searchTerm = searchParameters.TelephoneNumber.SearchDigits;
			}
			if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
			{
				searchTerm = searchParameters.EmailAddress;
			}

			if (string.IsNullOrEmpty(searchTerm))
			{
				// With nothing to search for, an empty array is returned without any request.
				return new JArray();
			}

			// The collection from ParseQueryString URL-encodes itself in ToString, so a term of
			// "Ann Lee" is sent as searchTerm=Ann+Lee.
			NameValueCollection qsParams = HttpUtility.ParseQueryString("");
			qsParams.Add("key", this._apiKey);
			qsParams.Add("id", this._tenantId);
			qsParams.Add("searchTerm", searchTerm);

			// The request URI must be built before the key is replaced, because Set changes the
			// same collection that is then logged.
			var requestUri = $"Search?{qsParams}";
			qsParams.Set("key", "***");
			DataLogger.Log(typeof(SurefireAddin).Name, DataDirection.Sent, "Get " + $"Search?{qsParams}");
			// GetStreamAsync throws on a non-success status, and JArray.Load throws if the body is
			// not a JSON array; neither is caught here.
			Stream resp = await this._http.GetStreamAsync(requestUri).ConfigureAwait(false);
			using (var sr = new StreamReader(resp))
			using (JsonReader reader = new JsonTextReader(sr))
			{
				return JArray.Load(reader);
			}
		}
	}
}
