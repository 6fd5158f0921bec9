/*
 * Wraps the JSON HTTP calls for customers, search and tickets on top of BaseJsonApiClient, with
 * every request path relative to the base address set in the constructor. Each call returns a raw
 * JObject, and callers pick out fields such as data or meta themselves.
 */
using Newtonsoft.Json;
using IXRIRIX.Common.Networking;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Threading;

namespace CrmAddin.Gorgias.Api {
	internal class GorgiasRestClient : BaseJsonApiClient {
		public GorgiasRestClient(HttpClient httpClient, string baseUrl) : base(httpClient) {
			HttpClient.BaseAddress = new Uri(baseUrl ?? "");
		}
	   /// <summary>
	   /// The trailing slash is part of the requested path.
	   /// </summary>
	   internal async Task<JObject> GetCustomerAsync(string id) =>
		   await GetAsync<JObject>($"customers/{id}/").ConfigureAwait(false);

		internal async Task<JObject> ListAsync(string cursor, int limit, CancellationToken cancellationToken) {
			// The cursor is escaped for the query string; the cancellation token is not forwarded to the
			// request.
			return await GetAsync<JObject>($"customers?cursor={Uri.EscapeDataString(cursor ?? "")}&limit={limit}").ConfigureAwait(false);
		}
		/// <summary>
		/// Only one search term is sent. Each later check overwrites the earlier one, so the
		/// priority is email, then phone E164, then places, then names. For example, Names
		/// {"Ann","Lee"} alone sends "Ann Lee", but adding an email address sends only the email.
		/// If none of them yields text, an exception is thrown before any request.
		/// </summary>
		internal async Task<JObject> SearchAsync(SearchParameters searchParameters) {
			var search = "";
			if (searchParameters.Names != null && searchParameters.Names.Length > 0)
				search = string.Join(" ", searchParameters.Names);
			if (searchParameters.Places != null && searchParameters.Places.Length > 0)
				search = string.Join(" ", searchParameters.Places);
			if (searchParameters.TelephoneNumber != null && !string.IsNullOrEmpty(searchParameters.TelephoneNumber.E164))
				search = searchParameters.TelephoneNumber.E164;
			if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
				search = searchParameters.EmailAddress;
			if (string.IsNullOrEmpty(search))
				throw new Exception("No valid search term provided");
			// The request is limited to at most ten customer profiles.
			var request = new { search_limit = 10, 
								object_type = "customer_profile",
								search = search };
			return await PostAsync<JObject>($"search", request).ConfigureAwait(false);
		}
		/// <summary>
		/// Posts the JSON body unchanged and returns the parsed response; CreateCustomer below does
		/// the same for customers.
		/// </summary>
		internal async Task<JObject> CreateTicket(JObject ticket) {
			var uri = $"tickets";
			return await PostAsync<JObject>(uri, ticket).ConfigureAwait(false);
		}

		internal async Task<JObject> CreateCustomer(JObject Customer) {
			var uri = $"customers";
			return await PostAsync<JObject>(uri, Customer).ConfigureAwait(false);
		}
	}
}
