/*
 * Wraps the Housecall Pro REST endpoints on top of BaseJsonApiClient: customer creation, fetch by
 * relative path, the company record, paged lists, a customer's addresses, job creation and raw
 * image downloads. Every GetListAsync call is filtered by the location ids given at construction.
 * Error bodies that carry a message become user-facing exceptions.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Web;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Graphics;

namespace CrmAddin.HousecallPro.Api
{
	/*
	* https://docs.housecallpro.com/docs/housecall-pro-api/doc/Development/HousecallDevelopmentFundamental.md#request-and-reponse-rules
	*/
	internal class HousecallApiClient : BaseJsonApiClient
	{
		/// <summary>
		/// These location ids are appended to every GetListAsync call. A null from the caller
		/// becomes an empty array, so the loop there needs no null check.
		/// </summary>
		private readonly string[] _locations;

		public HousecallApiClient(HttpClient httpClient, string[] locations) : base(httpClient)
		{
			_locations = locations ?? Array.Empty<string>();
		}

		internal async Task<JObject> CreateCustomerAsync(JObject json)
		{
			return await PostAsync<JObject>("customers", json).ConfigureAwait(false);
		}

		/// <summary>
		/// resourceSlashId is a relative path such as customers/{id}, the form
		/// HousecallCustomerRecordType builds from its IdFormat.
		/// </summary>
		internal async Task<JObject> GetByIdAsync(string resourceSlashId)
		{
			return await GetAsync<JObject>(resourceSlashId).ConfigureAwait(false);
		}

		internal async Task<Company> GetCompanyAsync()
		{
			return await GetAsync<Company>("company").ConfigureAwait(false);
		}


		internal async Task<ListResult> GetListAsync(string resource, string query, int page, int perPage)
		{
			// We want to build the query ourselves. The HttpClient does not handle multiple values for
			// the same parameter name very nicely.
			var parms = HttpUtility.ParseQueryString(query);
			// The indexer replaces any page or page_size already in the caller's query, while Add
			// below appends one location_ids pair per location. For example, query q=ann with
			// locations a and b holds q, page, page_size and two location_ids entries.
			parms["page"] = page.ToString();
			parms["page_size"] = perPage.ToString();
			foreach (var l in _locations)
			{
				parms.Add("location_ids", l);
			}
			query = parms.XamarinSafeQueryToString();
			return await GetAsync<ListResult>($"{resource}?{query}").ConfigureAwait(false);
		}

		internal async Task<ListResult> GetCustomerAddressesAsync(string customerId, int page, int perPage)
		{
			var parms = HttpUtility.ParseQueryString("");
			parms["page"] = page.ToString();
			parms["page_size"] = perPage.ToString();
			var query = parms.XamarinSafeQueryToString();
			return await GetAsync<ListResult>($"customers/{customerId}/addresses?{query}").ConfigureAwait(false);
		}

		internal async Task<JObject> CreateJobAsync(
			string customerId,
			string addressId,
			DateTime callStart,
			string callDescription)
		{
			// The anonymous object's member names become the JSON names. The schedule runs from
			// callStart to the current UTC time, and the job gets one line item named by the
			// literal below.
			var json = new
			{
				customer_id = customerId,
				address_id = addressId,
				schedule = new
				{
					start_time = callStart,
					end_time = DateTime.UtcNow
				},
				line_items = new[]
				{
					new
					{
						name = "<NEW ITEM>",
					}
				},
				customer_notes = callDescription
			};
			return await PostAsync<JObject>("jobs", json).ConfigureAwait(false);
		}

		protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
		{
			// Example Output:

			// {"message":"customer - customers - Mobile Number was not valid","code":422}

			var json = JObject.Parse(hrx.Content);
			string msg;
			if (json.TryGetValue("message", out var token) && token.Type == JTokenType.String)
			{
				msg = (string)token;
			}
			else
			{
				// When there is no top-level string message, this falls back to a nested
				// error.message; a missing path yields null.
				msg = (string)json.SelectToken("error.message");
			}
			// Returning false leaves the response to the base client's own handling.
			if (string.IsNullOrEmpty(msg))
			{
				apiException = null;
				return false;
			}
			// Fix any missing trailing periods
			apiException = new UserFriendlyException(msg.AddSuffix("."), hrx);
			return true;
		}

		internal async Task<RawImage> GetPictureAsync(string uri)
		{
			var bytes = await GetBytes(uri).ConfigureAwait(false);
			return new RawImage(bytes);
		}
	}
}
