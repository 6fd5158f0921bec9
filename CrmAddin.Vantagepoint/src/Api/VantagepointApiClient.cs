/*
 * Wraps the Vantagepoint REST calls over a shared JSON client base: a static database probe that
 * uses its own HttpClient, and instance calls for the nonce, the current user, paged lists,
 * filtered searches, single records and photos. List and search build URL-encoded query strings
 * with HttpUtility using one filterHash[n][...] key shape, and error bodies become user-facing
 * exceptions through their Message text.
 */
using System;
using System.Net.Http;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.IntraApp;
using IXRIRIX.Common.Graphics;

using static IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor;

namespace CrmAddin.Vantagepoint.Api
{
	class VantagepointApiClient : BaseJsonApiClient
	{
		internal VantagepointApiClient(HttpClient httpClient) : base(httpClient)
		{
		}

		/// <summary>
		/// Never throws: any failure, including a bad address or a reply that is not JSON, is
		/// logged as a warning, and the caller gets an object whose Databases array is empty.
		/// </summary>
		internal static async Task<JObject> TryListDatabasesAsync(Uri baseUri)
		{
			try
			{
				using (var client = HttpClientFactory.Default.CreateHttpClient())
				{
					client.BaseAddress = baseUri;
					var databases = await client.GetForResultAs<JObject>("api/LoginConfig?include=databases").ConfigureAwait(false);
					Logger.Trace(databases.ToString());
					return databases;
				}
			}
			catch (Exception x)
			{
				Logger.Warning(x.ToString());
			}

			return JObject.Parse("{ \"Databases\": [] }");
		}

		internal async Task<string> GetNonceAsync()
		{
			return (string)await PostAsync<JToken>("security/nonce").ConfigureAwait(false);
		}

		internal async Task<JObject> GetSelfAsync()
		{
			// Takes the first element of the returned array; an empty array makes the indexer
			// throw.
			return (JObject)(await GetAsync<JArray>("security/self").ConfigureAwait(false))[0];
		}

		internal async Task<JArray> ListAsync(string resource, string[] fields, DateTime modifiedAfter, int page, CancellationToken cancellationToken)
		{
			var qs = HttpUtility.ParseQueryString("");
			qs["fieldFilter"] = string.Join(",", fields);
			qs["pageSize"] = 200.ToString(CultureInfo.InvariantCulture);
			qs["page"] = page.ToString(CultureInfo.InvariantCulture);
			qs["order"] = "ModDate";
			// A default DateTime means no lower bound, so the filter is left out and the resource
			// is listed from its start in ModDate order.
			if (modifiedAfter != default)
			{
				qs["filterHash[0][name]"] = "ModDate";
				qs["filterHash[0][opp]"] = ">";
				// The "u" pattern writes the value as it stands with a trailing Z, and replacing
				// the space gives the yyyy-MM-ddTHH:mm:ssZ shape.
				qs["filterHash[0][value]"] = modifiedAfter.ToString("u").Replace(' ', 'T');
			}
			return await GetAsync<JArray>($"{resource}?{qs}", cancellationToken).ConfigureAwait(false);
		}

		internal async Task<RawImage> GetPhotoAsync(string resource, string id, CancellationToken cancellationToken)
		{
			var uri = resource + "/" + id + "/photo";
			return new RawImage(await GetBytes(uri, cancellationToken).ConfigureAwait(false));
		}

		internal async Task<JArray> GetRecordAsync(string resourceAndId)
		{
			return await GetAsync<JArray>(resourceAndId).ConfigureAwait(false);
		}

		internal async Task<JArray> SearchAsync(string resource, string[] fields, Filter[] filters, int perPage, int page, string orderBy)
		{
			var qs = HttpUtility.ParseQueryString("");
			qs["fieldFilter"] = string.Join(",", fields);
			qs["pageSize"] = perPage.ToString(CultureInfo.InvariantCulture);
			qs["page"] = page.ToString(CultureInfo.InvariantCulture);
			qs["order"] = orderBy;
			// A null filters array ends the loop at once, because comparing with a null length is
			// false.
			for (int i = 0; i < filters?.Length; i++)
			{
				qs[$"filterHash[{i}][name]"] = filters[i].Name;
				qs[$"filterHash[{i}][opp]"] = filters[i].Operator;
				qs[$"filterHash[{i}][value]"] = filters[i].Value;
				qs[$"filterHash[{i}][condition]"] = filters[i].Condition;
				// seq is one-based: two filters give filterHash[0] with seq 1 and filterHash[1]
				// with seq 2.
				qs[$"filterHash[{i}][seq]"] = (i + 1).ToString(CultureInfo.InvariantCulture);
			}
			return await GetAsync<JArray>($"{resource}?{qs}").ConfigureAwait(false);
		}

		protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
		{
			// Always returns true with the body's Message text; a body that is not JSON makes the
			// parse throw instead.
			string x = (string)JObject.Parse(hrx.Content)["Message"];
			apiException = new UserFriendlyException(x, hrx);
			return true;
		}
	}
}
