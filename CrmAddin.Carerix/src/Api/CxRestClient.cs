/*
 * Wraps an HttpClient for the XML REST API. GET requests add each wanted field as a repeated show
 * query parameter and return the parsed root element. POST and PUT go through SendAsync, which
 * turns error statuses into exceptions. GetPhotoAsync decodes attachment content into an image,
 * and the shared ApiTimeZone lets entity code convert the API's local times, which carry no
 * offset.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Utils;

namespace CrmAddin.Carerix.Api {
	class CxRestClient {
		private static TimeZoneInfo _apiTimeZone;

		/// <summary>
		/// Resolved once under _tzLock. The Windows id is tried first; if that lookup throws, the
		/// IANA id for the same zone is used.
		/// </summary>
		internal static TimeZoneInfo ApiTimeZone {
			get {
				lock (_tzLock) {
					if (_apiTimeZone == null) {
						try {
							_apiTimeZone = TimeZoneInfo.FindSystemTimeZoneById("W. Europe Standard Time");
						} catch { // in case we're not running on Windows…
							_apiTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Europe/Amsterdam");
						}
					}
					return _apiTimeZone;
				}
			}
		}

		private static readonly object _tzLock = new object();

		private readonly HttpClient _http;

		internal CxRestClient(HttpClient http) {
			_http = http;
		}

		internal async Task<XElement> GetAsync(string path, params string[] fields) {
			string qs = "";
			// A query already present in path is split off and merged with the fields, so
			// GetAsync("X?a=1", "f") requests X?a=1&show=f.
			if (path.Contains("?")) {
				qs = path.Substring(path.IndexOf('?') + 1);
				path = path.Substring(0, path.IndexOf('?'));
			}
			var queryParams = System.Web.HttpUtility.ParseQueryString(qs);
			foreach (var field in fields) {
				queryParams.Add("show", field);
			}
			using (var stream = await _http.GetStreamAsync(path + "?" + queryParams.XamarinSafeQueryToString()).ConfigureAwait(false)) {
				return XDocument.Load(stream).Root;
			}
		}

		internal async Task<XElement> PostAsync(string path, string xml) => await SendAsync(HttpMethod.Post, path, xml).ConfigureAwait(false);

		internal async Task<XElement> PutAsync(string path, string xml) => await SendAsync(HttpMethod.Put, path, xml).ConfigureAwait(false);

		private async Task<XElement> SendAsync(HttpMethod method, string path, string xml) {
			using (var content = new StringContent(xml, Encoding.UTF8, "text/xml")) {
				using (var message = new HttpRequestMessage(method, path) { Content = content }) {
					using (var response = await _http.SendAsync(message).ConfigureAwait(false)) {
						var statusCode = (int)response.StatusCode;
						using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false)) {
							// The body is parsed before the status is checked, so error responses
							// must also be XML. An NSException root becomes a CxException carrying
							// its name and reason; any other error gives an HttpRequestException
							// with the status code.
							var answer = XDocument.Load(stream).Root;
							if (200 > statusCode || statusCode > 299) {
								Logger.Error("Carerix API returned error: " + answer, "SendAsync");
								if ("NSException" == answer.Name) throw new CxException(answer.Element("name")?.Value, answer.Element("reason")?.Value);
								throw new HttpRequestException("API returned error " + statusCode);
							}
							return answer;
						}
					}
				}
			}
		}

		internal async Task<System.Collections.Generic.IEnumerable<XElement>> ListAsync(string path, string[] fields, string qualifier, int start, int count, bool includeDeleted = false) {
			var queryParams = System.Web.HttpUtility.ParseQueryString("");
			queryParams["qualifier"] = qualifier;
			queryParams["start"] = start.ToString(CultureInfo.InvariantCulture);
			queryParams["count"] = count.ToString(CultureInfo.InvariantCulture);
			if (includeDeleted) {
				// Sent only when includeDeleted is true; otherwise the parameter is left out
				// rather than set to false.
				queryParams["norestrict"] = "true";
			}
			foreach (var field in fields) {
				queryParams.Add("show", field);
			}
			using (var stream = await _http.GetStreamAsync(path + "?" + queryParams.XamarinSafeQueryToString()).ConfigureAwait(false)) {
				// The response root must be an array element; its children are returned, one per
				// record.
				return XDocument.Load(stream).Element("array").Elements();
			}
		}

		internal async Task<RawImage> GetPhotoAsync(string photoAttachmentId) {
			var attachment = await GetAttachmentAsync(photoAttachmentId).ConfigureAwait(false);
			if (attachment != null) {
				var base64Image = (string)attachment.Element("content");
				if (!String.IsNullOrEmpty(base64Image)) {
					var contents = Convert.FromBase64String(base64Image);
					if (contents.Length > 0) {
						// image/x-icon is the fallback when MimeTypeUtils does not recognize the
						// bytes. Null is returned when the attachment, its content or the decoded
						// bytes are missing or empty.
						string mimeType = "image/x-icon";
						try {
							mimeType = MimeTypeUtils.GetImageMimeType(contents);
						} catch (NotSupportedException) {
							Logger.Warning("Unrecognized image format. Trying image/x-icon...");
						}
						return new RawImage(contents, mimeType);
					}
				}
			}
			return null;
		}

		internal async Task<XElement> GetAttachmentAsync(string attachmentId) => await GetAsync($"CRAttachment/{attachmentId}", new[]{"content"}).ConfigureAwait(false);

	}
}
