/*
 * Builds JSON API requests on top of BaseJsonApiClient, adding the Accept and User-Agent headers
 * to every call. Listing and searching turn their optional arguments into query filters. The
 * GetRequest override makes every request carry those headers and gives requests with a body a
 * JSON API content type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Street.Api
{
    internal class StreetClient : BaseJsonApiClient
    {
        /// <summary>
        /// Passed with each request made by this class, so every request asks for the JSON API
        /// media type.
        /// </summary>
        private readonly KeyValuePair<string, string>[] _headers =
        {
            new KeyValuePair<string, string>("Accept", "application/vnd.api+json"),
            new KeyValuePair<string, string>("User-Agent", "Integrator")
        };

        public StreetClient(HttpClient httpClient) : base(httpClient)
        {
        }

        /// <summary>
        /// https://developers.street.co.uk/v1.3.0/reference#request-the-full-list-of-people-that-have-been-created-or-updated-in-the-last-7-days? 
        /// </summary>
        /// <param name="resource">branches, companies, enquiries, landlords, people, notes</param>
        internal async Task<JObject> ListAsync(string resource, int pageNo = 0, int pageSize = 0, DateTime modifiedSince = default)
        {
            // An empty query collection; its ToString joins the pairs and URL-encodes them,
            // bracketed names included.
            var qs = HttpUtility.ParseQueryString(string.Empty);
            // Zero page number, zero page size and the default date each mean "leave the parameter
            // out". Example: pageNo 2, pageSize 0 sends only the page number.
            if (pageNo != 0)
            {
                qs["page[number]"] = pageNo.ToString(CultureInfo.InvariantCulture);
            }

            if (pageSize != 0)
            {
                qs["page[size]"] = pageSize.ToString(CultureInfo.InvariantCulture);
            }

            if (modifiedSince != default)
            {
                // The date is formatted as it stands, with a literal Z and no conversion, so the
                // caller must pass a UTC time.
                qs["filter[updated_from]"] = modifiedSince.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            }

            return await GetAsync<JObject>($"{resource}?{qs}", _headers).ConfigureAwait(false);
        }

        internal async Task<JObject> GetAsync(string resource, string id)
        {
            return await GetAsync<JObject>($"{resource}/{id}", _headers).ConfigureAwait(false);
        }

        /// <summary>
        /// A null telephone or email omits that filter. Passing both sends both filters, and
        /// passing neither sends a bare listing request.
        /// </summary>
        internal async Task<JObject> SearchAsync(string resource, string telephone, string email)
        {
            var qs = HttpUtility.ParseQueryString(string.Empty);
            if (email != null) qs["filter[email_address]"] = email;
            if (telephone != null) qs["filter[telephone_number]"] = telephone;
            return await GetAsync<JObject>($"{resource}?{qs}", _headers).ConfigureAwait(false);
        }

        internal async Task<JObject> CreateEntity(string entity, JObject data)
        {
            return await PostAsync<JObject>(entity, data, _headers).ConfigureAwait(false);
        }

        protected override HttpRequestMessage GetRequest(HttpMethod method, string uri, object content,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            var msg = new HttpRequestMessage(method, uri);
            // A null headers argument adds none.
            foreach (var header in headers ?? Enumerable.Empty<KeyValuePair<string, string>>())
            {
                msg.Headers.Add(header.Key, header.Value);
            }

            // The content is serialized whatever its value, but it is attached only when it is not
            // null.
            var stringContent = new StringContent(
                JsonConvert.SerializeObject(content),
                Encoding.UTF8,
                "application/vnd.api+json");

            // No charset after content type in the Content-Type header
            stringContent.Headers.ContentType.CharSet = string.Empty;

            // Without content, as for the GET calls above, the request carries no body and no
            // content headers.
            if (content != null)
            {
                msg.Content = stringContent;
            }

            return msg;
        }
    }
}
