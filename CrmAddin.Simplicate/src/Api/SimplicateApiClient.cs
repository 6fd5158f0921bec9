/*
 * Sends Simplicate REST calls through the shared JSON client base and turns failed replies into
 * readable errors. Paths are built as module/resource, with an optional id, plus a query string.
 * List calls clamp paging, ask for the total count and add the caller's filters. Unless inactive
 * records are wanted, they also limit people and organizations to active ones. A plain-text error
 * body becomes the message itself, and a JSON body is joined from its errors array, one message
 * per line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Simplicate.Api
{
	internal class SimplicateApiClient : BaseJsonApiClient
	{
		private readonly bool _includeInactive;

		internal SimplicateApiClient(HttpClient httpClient, bool includeInactive) : base(httpClient)
		{
			_includeInactive = includeInactive;
		}

		protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
		{
			// A text/plain reply carries a readable message directly; when the body is null, the
			// HTTP error message is used.
			if (
				hrx.ResponseHeaders.TryGetValues("Content-Type", out var contentTypes) &&
				contentTypes.Any(ct => ct.StartsWith("text/plain"))
			)
			{
				apiException = new UserFriendlyException(
					(hrx.Content ?? hrx.Message).AddSuffix(".", StringComparison.OrdinalIgnoreCase),
					hrx);
				return true;
			}

			// Otherwise the body is read as JSON, and each error message becomes one line. A body
			// that isn't JSON throws here, and the base class then leaves the HTTP error as it is.
			var errors = JObject.Parse(hrx.Content)["errors"]?.ToObject<JObject[]>();
			// JSON without an errors array is not turned into a message, so the base class keeps
			// its own error.
			if (errors == null)
			{
				apiException = null;
				return false;
			}
			apiException = new UserFriendlyException(string.Join("\r\n", errors.Select(j => ((string)j["message"]).AddSuffix(".", StringComparison.OrdinalIgnoreCase))), hrx);

			return true;
		}

		internal async Task<JObject> CreateRecordAsync(string module, string typeId, JObject json)
		{
			var response = await PostAsync<Response<JObject>>(module + "/" + typeId, json).ConfigureAwait(false);
			return response.Data;
		}

		internal async Task<Response<JObject[]>> ListRecordsAsync(
			string module,
			string resource,
			int offset = 0, int limit = SimplicateSettings.MaxLimit,
			IEnumerable<string> selectFields = null,
			string sortBy = null,
			params KeyValuePair<string, string>[] filters)
		{
			var query = HttpUtility.ParseQueryString("");
			query["offset"] = Math.Max(0, offset).ToString();
			// The limit is clamped to 0..MaxLimit: 250 becomes 100 and -5 becomes 0.
			query["limit"] = Math.Max(0, Math.Min(SimplicateSettings.MaxLimit, limit)).ToString();
			if (selectFields?.Any() == true)
				query["select"] = string.Join(",", selectFields);
			query["metadata"] = "count";
			// Filters are written after the fixed keys, so a filter named offset or limit replaces
			// those values.
			foreach (var param in filters ?? Enumerable.Empty<KeyValuePair<string, string>>())
				query[param.Key] = param.Value;

			// This runs after the filters, so for these two resources it replaces any caller
			// q[is_active] value.
			if (!_includeInactive)
			{
				if (resource == "person" || resource == "organization")
					query["q[is_active]"] = "1";
			}

			if (!string.IsNullOrEmpty(sortBy))
				query["sort"] = sortBy;

			return await GetAsync<Response<JObject[]>>(module + "/" + resource + "?" + query.XamarinSafeQueryToString()).ConfigureAwait(false);
		}

		internal async Task<JObject> GetRecordAsync(string module, string resource, string id, IEnumerable<string> selectFields)
		{
			// https://developer.simplicate.com/#projects-get-a-single-project
			var query = HttpUtility.ParseQueryString("");
			query["select"] = string.Join(",", selectFields);
			var response = await GetAsync<Response<JObject>>(module + "/" + resource + "/" + id + "?" + query.XamarinSafeQueryToString()).ConfigureAwait(false);
			return response.Data;
		}

		/// <summary>
		/// Any download or decode failure is logged and gives null instead of throwing.
		/// </summary>
		internal async Task<RawImage> GetImageAsync(string url)
		{
			try
			{
				var bytes = await GetBytes(url).ConfigureAwait(false);
				return new RawImage(bytes);
			}
			catch (Exception x)
			{
				Logger.Exception(x);
				return null;
			}
		}
	}
}
