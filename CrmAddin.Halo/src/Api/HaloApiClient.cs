/*
 * Wraps an HttpClient for the Halo REST API, turning each response body into a JObject. Reads go
 * through the base class's GetAsync with a relative path, and GetList first builds a query string
 * for search, paging and ordering. Posts send the object inside a one-element JSON array. Every
 * HTTP error response becomes a plain Exception whose message is the body's "Message" field.
 * Pictures skip JSON handling: the raw bytes and declared MIME type become a RawImage, and any
 * failure is logged and yields null.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Halo.Api
{
	class HaloApiClient : BaseJsonApiClient
	{
		public HaloApiClient(HttpClient httpClient) : base(httpClient)
		{
		}


		internal async Task<JObject> GetSingle(string resourceSlashId)
		{
			return await this.GetAsync<JObject>(resourceSlashId).ConfigureAwait(false);
		}

		/// <summary>
		/// pageNo 0 means no paging parameters are sent at all; pageSize is only used with a
		/// nonzero page. Example: ("Client", "acme", 2, 50, "name", true) gives
		/// "Client?search=acme&amp;pageinate=true&amp;page_no=2&amp;page_size=50&amp;order=name&amp;orderdesc=true".
		/// </summary>
		internal async Task<JObject> GetList(string resource, string search, int pageNo = 0, int pageSize = 0,
			string orderBy = null, bool orderDescending = false)
		{
			var query = HttpUtility.ParseQueryString("");
			if (!string.IsNullOrWhiteSpace(search))
			{
				query["search"] = search;
			}

            if (pageNo != 0)
            {
                query["pageinate"] = "true";
                query["page_no"] = pageNo.ToString(CultureInfo.InvariantCulture);
                query["page_size"] = pageSize.ToString(CultureInfo.InvariantCulture);
            }

			if (orderBy != null)
			{
				query["order"] = orderBy;
				if (orderDescending)
				{
					query["orderdesc"] = "true";
				}
			}

			// The collection's ToString URL-encodes the values. With no options set, the path ends
			// in a bare "?".
			return await this.GetAsync<JObject>(string.Format("{0}?{1}", resource, query)).ConfigureAwait(false);
		}

		internal async Task<JObject> PostJsonAsync(string resource, JObject content)
		{
			// The API receives an array, so a single record is wrapped as a one-item batch.
			return await this.PostAsync<JObject>(resource, new JArray(content)).ConfigureAwait(false);
		}

		protected override bool TryGetApiSpecificException(HttpResponseException hrx,
			out Exception apiException)
		{
			// Always returns true, so the base class uses this exception and keeps the original
			// response exception as the inner one.
			apiException = new Exception((string)JObject.Parse(hrx.Content)["Message"], hrx);
			return true;
		}


		internal async Task<JObject> GetRelatedListAsync(string pathAndQuery)
		{
			return await this.GetAsync<JObject>(pathAndQuery).ConfigureAwait(false);
		}

		/// <summary>
		/// Uses the raw HttpClient because the body is binary, not JSON.
		/// </summary>
		internal async Task<RawImage> GetPictureAsync(string uri)
		{
			try
			{
				using (var response = await this.HttpClient.GetAsync(uri).ConfigureAwait(false))
				using (var content = response.Content)
				{
					var mimeType = content.Headers.ContentType?.MediaType;
					var data = await content.ReadAsByteArrayAsync().ConfigureAwait(false);
					// The MIME type is passed only when the response declares a Content-Type.
					return (mimeType == null) ? new RawImage(data) : new RawImage(data, mimeType);
				}
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
				return null;
			}
		}
	}
}
