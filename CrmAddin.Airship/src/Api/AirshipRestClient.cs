using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Networking;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Airship.Api
{
	/// <summary>
	/// JSON client for the Airship API (the token goes in the Bearer header through the add-in's handler): the
	/// account's units, its contacts page by page or filtered, one contact, and a new contact.
	/// </summary>
	internal class AirshipRestClient : BaseJsonApiClient
	{
		public AirshipRestClient(HttpClient httpClient, string apiBase, string token) : base(httpClient)
		{
			HttpClient.BaseAddress = new System.Uri(apiBase);
		}

		internal Task<JObject> GetUnits() => GetAsync<JObject>("units");

		internal Task<JObject> CreateContact(JObject contact) => PostAsync<JObject>("contacts", contact);

		internal Task<JObject> GetContact(string id) => GetAsync<JObject>("contacts/" + System.Uri.EscapeDataString(id));

		/// <summary>
		/// One page of contacts; the page token of the answer asks for the next one.
		/// </summary>
		internal Task<JObject> ListContacts(string pageToken, int limit, CancellationToken cancellationToken)
		{
			var query = new Dictionary<string, string> { ["limit"] = limit.ToString() };
			if (pageToken != null)
			{
				query["page_token"] = pageToken;
			}
			return GetAsync<JObject>("contacts?" + query.ToQueryString(), cancellationToken: cancellationToken);
		}

		/// <summary>
		/// Contacts filtered by the search's number (E.164), e-mail address and names.
		/// </summary>
		internal Task<JObject> SearchContacts(SearchParameters search, int limit)
		{
			var query = new Dictionary<string, string> { ["limit"] = limit.ToString() };
			if (!string.IsNullOrEmpty(search.TelephoneNumber?.E164))
			{
				query["mobile_number"] = search.TelephoneNumber.E164;
			}
			if (!string.IsNullOrEmpty(search.EmailAddress))
			{
				query["email"] = search.EmailAddress;
			}
			if (search.Names?.Any() == true)
			{
				query["name"] = string.Join(" ", search.Names);
			}
			return GetAsync<JObject>("contacts?" + query.ToQueryString());
		}
	}
}
