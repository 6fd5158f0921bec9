/*
 * Sends XML requests to the SmartOffice API through a caller-supplied HttpClient and returns the
 * root element of the XML reply. GET requests carry the requested fields as query parameters. POST
 * goes through SendAsync, which turns a failed status or an error element in the reply into an
 * exception.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using System.Linq;
using IXRIRIX.Common;
using System.Web;
namespace CrmAddin.SmartOffice.Api
{
	internal class SmartOfficeApiClient
	{
		private readonly System.Net.Http.HttpClient _http;
		#region Public Methods

		internal SmartOfficeApiClient(System.Net.Http.HttpClient http)
		{
			_http = http;
		}

		/// <summary>
		/// Splits the path at its first '?', keeps its existing query and adds one "show" entry per
		/// field. For example, "contacts?id=5" with ["Name","Phone"] yields
		/// id=5&amp;show=Name&amp;show=Phone.
		/// </summary>
		internal async Task<XElement> GetAsync(string path, string[] fields)
		{
			var queryStr = "";
			if (path.Contains("?")) {
				queryStr = path.Substring(path.IndexOf('?') + 1);
				path = path.Substring(0, path.IndexOf('?'));
			}
			var query = HttpUtility.ParseQueryString(queryStr);
			foreach (var f in fields) {
				query.Add("show", f);
			}
			using (var response = await _http.GetStreamAsync(path + "?" + query.XamarinSafeQueryToString()).ConfigureAwait(false))
				return XDocument.Load(response).Root;
		}

		internal async Task<XElement> PostAsync(string path, string xml)
		{
			return await SendAsync(System.Net.Http.HttpMethod.Post, path, xml).ConfigureAwait(false);
		}
		#endregion

		#region Private Methods

		private async Task<XElement> SendAsync(System.Net.Http.HttpMethod method, string path, string xml)
		{
			using (var sc = new System.Net.Http.StringContent(xml, System.Text.Encoding.UTF8, "text/xml")) {
				using (var message = new System.Net.Http.HttpRequestMessage(method, path) { Content = sc }) {
					using (var response = await _http.SendAsync(message).ConfigureAwait(false)) {
						using (var result = await response.Content.ReadAsStreamAsync().ConfigureAwait(false)) {
							if (response.IsSuccessStatusCode) {
								var doc = XDocument.Load(result);
								XElement r = doc.Root;
								// The error element may sit at any depth. A single match is logged
								// and thrown as SmartOfficeException. More than one match makes
								// SingleOrDefault throw InvalidOperationException instead.
								if (r.Descendants().SingleOrDefault(x => x.Name == "error") != null) {
									Logger.Error($"SmartOffice API returned error: {r.ToString()}");
									throw new SmartOfficeException(r.Descendants().SingleOrDefault(x => x.Name == "error")?.Value);
								}
								return r;
							}
							// On a non-success status, the reply body is not read; only the
							// headers and status code are kept.
							throw new HttpResponseException(response.Headers, response.StatusCode, "API returned error");
						}
					}
				}
			}
		}
		#endregion
	}
}
