/*
 * Typed calls to the shop-management REST API, built on a JSON base client whose GetAsync and
 * PostAsync do the HTTP work and deserialization. The shop id given at construction is kept as
 * text and put into most requests: in create bodies, as the shop query parameter for customer
 * lists, and in the path of the own-shop lookup. The TryGetApiSpecificException override turns
 * error bodies carrying a message into TekmetricException, and leaves other errors to the base
 * handling.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Tekmetric.Api
{
	internal class TekmetricClient : BaseJsonApiClient
	{
		/// <summary>
		/// Shop id as invariant-culture text, so 4021 becomes "4021"; it stays null when the
		/// constructor gets 0.
		/// </summary>
		private readonly string _shopId;

		public TekmetricClient(HttpClient httpClient, long shopId = 0) : base(httpClient)
		{
			if (shopId != 0)
				_shopId = shopId.ToString(CultureInfo.InvariantCulture);
		}

		internal async Task<JToken> CreateAppointmentAsync(long customerId, DateTime startTime, DateTime endTime, string title, string description)
		{
			// Times go out in the round-trip "O" format, which keeps fractional seconds and any
			// UTC or local offset given by the DateTime's Kind. Only the Data part of the reply is
			// returned.
			return (await PostAsync<CreateResult>("appointments", new
			{
				shopId = long.Parse(_shopId),
				customerId,
				startTime = startTime.ToString("O"),
				endTime = endTime.ToString("O"),
				title,
				description
			}).ConfigureAwait(false)).Data;
		}

		internal async Task<JObject> CreateCustomerAsync(JObject json)
		{
			// This writes shopId into the caller's own object, so the passed JObject is changed as
			// well.
			json["shopId"] = _shopId;
			return (JObject)(await PostAsync<CreateResult>("customers", json).ConfigureAwait(false)).Data;
		}

		internal async Task<JObject> GetCustomerAsync(string id)
		{
			return await GetAsync<JObject>($"customers/{id}").ConfigureAwait(false);
		}

		internal async Task<System.Collections.Generic.IEnumerable<TekmetricShop>> ListShopsAsync()
		{
			return await GetAsync<TekmetricShop[]>($"shops").ConfigureAwait(false);
		}

		internal async Task<ListResponse> SearchCustomersAsync(string nameOrEmailOrTel, int pageSize, int zeroBasedPage)
		{
			// An empty parse gives a collection whose ToString builds a URL-encoded query in
			// insertion order. The search key is left out when blank, so shop "7", size 25 and
			// page 0 yield shop=7&size=25&page=0.
			var query = HttpUtility.ParseQueryString("");
			query["shop"] = _shopId;
			if (!String.IsNullOrEmpty(nameOrEmailOrTel)) query["search"] = nameOrEmailOrTel;
			query["size"] = pageSize.ToString(CultureInfo.InvariantCulture);
			query["page"] = zeroBasedPage.ToString(CultureInfo.InvariantCulture);
			return await GetAsync<ListResponse>($"customers?{query}").ConfigureAwait(false);
		}

		protected override bool TryGetApiSpecificException(IXRIRIX.Common.Exceptions.HttpResponseException hrx, out Exception apiException)
		{
			// A body is wrapped only when it is a JSON object with a non-empty string message, and
			// the HTTP exception is kept as the inner exception.
			if (JObject.Parse(hrx.Content).TryGetValue("message", out var msg) && msg.Type == JTokenType.String
				&& !String.IsNullOrEmpty((string)msg))
			{
				apiException = new TekmetricException((string)msg, hrx);
				return true;
			}

			return base.TryGetApiSpecificException(hrx, out apiException);
		}

		internal async Task<ListResponse> ListCustomersAsync(string dateFilterName, string dateFilterValue, int zeroBasedPage, int pageSize)
		{
			var query = HttpUtility.ParseQueryString("");
			query["shop"] = _shopId;
			// The caller supplies the date filter's query key as well as its value.
			query[dateFilterName] = dateFilterValue;
			query["page"] = zeroBasedPage.ToString(CultureInfo.InvariantCulture);
			query["size"] = pageSize.ToString(CultureInfo.InvariantCulture);
			return await GetAsync<ListResponse>($"customers?{query}").ConfigureAwait(false);
		}

		internal async Task<TekmetricShop> GetMyShopAsync()
		{
			return await GetAsync<TekmetricShop>($"shops/{_shopId}").ConfigureAwait(false);
		}
	}
}
