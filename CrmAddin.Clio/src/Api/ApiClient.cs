/*
 * Wraps the remote REST API (version 4) in typed calls. Each method builds a resource path and
 * query string relative to the base address set in the constructor, sends it through the GET or
 * POST helpers of BaseJsonApiClient, and unwraps the data envelope. Requests and responses share
 * the SingleResult and MultiResult envelope types, and the Meta.Paging.Next link lets callers
 * fetch the next page. WhoAmIAsync goes through GetOrThrow, which turns error responses into
 * ClioForbiddenException or ClioRestException; the other calls do not translate errors this way.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Clio.Api
{
    class ApiClient : BaseJsonApiClient
    {

        /// <summary>
        /// Shared by every instance and separate from the HttpClient given to the constructor, so
        /// absolute avatar URLs are fetched without that client's base address.
        /// </summary>
        private static readonly HttpClient _avatarDownloader = HttpClientFactory.Default.CreateHttpClient();

        public ApiClient(HttpClient httpClient, string baseUrl) : base(httpClient)
        {
            // Trailing slashes on baseUrl are removed so exactly one slash comes before api/v4/.
            // Because the base address ends in a slash, relative resources such as contacts.json
            // resolve beneath it rather than replacing its last segment.
            HttpClient.BaseAddress = new Uri(baseUrl.TrimEnd('/') + "/api/v4/");
        }

        internal async Task<ContactEntity> WhoAmIAsync()
        {
            var result = await GetOrThrow<SingleResult<ContactEntity>>("users/who_am_i.json").ConfigureAwait(false);
            return result.Data;
        }

        /// <summary>
        /// Any failure, such as a bad URL or a network error, is logged and yields null instead of
        /// an exception, so callers must handle a null image.
        /// </summary>
        internal static async Task<RawImage> DownloadAvatarAsync(string url)
        {
            try
            {
                return new RawImage(await _avatarDownloader.GetByteArrayAsync(url).ConfigureAwait(false));
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                return null;
            }
        }

        /// <summary>
        /// Requests one page of contacts ordered by name. count is capped at 200: count 500 sends
        /// limit 200, while count 50 sends 50. An empty type adds no type filter, and errors are
        /// not translated the way GetOrThrow translates them.
        /// </summary>
        internal async Task<IEnumerable<ContactEntity>> SearchContactsAsync(string query, int count, int offset, bool withPictures, string type = "")
        {
            // ParseQueryString on an empty string returns a collection whose ToString URL-encodes
            // its values, so query text containing spaces or ampersands stays inside one
            // parameter.
            var pars = HttpUtility.ParseQueryString("") ;
            pars["fields"] = ContactEntity.FieldList + (withPictures ? ",avatar{url}" : "");
            pars["limit"] = Math.Min(200, count).ToString(CultureInfo.InvariantCulture);
            pars["order"] = "name(asc)";
            pars["offset"] = offset.ToString(CultureInfo.InvariantCulture);
            pars["query"] = query;
            if (!string.IsNullOrEmpty(type)) pars["type"] = type;
            var results = await GetAsync<MultiResult<ContactEntity>>($"contacts.json?{pars}").ConfigureAwait(false);
            return results.Data;
        }

        /// <summary>
        /// An absolute pageUrl, as returned in Meta.Paging.Next, is fetched unchanged. Anything
        /// else, including an empty or null string, starts from a first page ordered by id with
        /// avatar URLs included.
        /// </summary>
        internal async Task<MultiResult<ContactEntity>> ListContactsAsync(string type, string pageUrl)
        {
            Uri url;
            if (!Uri.TryCreate(pageUrl, UriKind.Absolute, out url))
            {
                var pars = HttpUtility.ParseQueryString("order=id(asc)");
                pars["fields"] = ContactEntity.FieldList + ",avatar{url}";
                if (!string.IsNullOrEmpty(type)) pars["type"] = type;
                url = new Uri($"contacts.json?{pars}", UriKind.Relative);
            }
            return await GetAsync<MultiResult<ContactEntity>>(url.ToString()).ConfigureAwait(false);
        }

        /// <summary>
        /// withPictures adds avatar{url} to the requested fields, as in SearchContactsAsync.
        /// </summary>
        internal async Task<ContactEntity> GetContactAsync(string id, bool withPictures)
        {
            var pars = HttpUtility.ParseQueryString("");
            pars["fields"] = ContactEntity.FieldList + (withPictures ? ",avatar{url}" : "");
            var result = await GetAsync<SingleResult<ContactEntity>>($"contacts/{id}.json?{pars}").ConfigureAwait(false);
           return result.Data;
        }

        /// <summary>
        /// On an HTTP error response, reads error.message from the JSON body and rethrows it as
        /// ClioForbiddenException for status 403 or ClioRestException for any other status, keeping
        /// the original as the inner exception. A body that is not JSON raises JsonException, which
        /// is swallowed so that the original HttpResponseException is rethrown unchanged.
        /// </summary>
        private async Task<T> GetOrThrow<T>(string resource)
        {
            try
            {
                return await GetAsync<T>(resource).ConfigureAwait(false);
            }
            catch (HttpResponseException hre)
            {
                try
                {
                    var errorObj = (string)JObject.Parse(hre.Content)["error"]["message"];
                    if (HttpStatusCode.Forbidden == hre.StatusCode)
                    {
                        throw new ClioForbiddenException(errorObj, hre);
                    }
                    throw new ClioRestException(errorObj, hre);
                }
                catch (JsonException) { }
                throw;
            }
        }

        /// <summary>
        /// The contact is wrapped in a data envelope, and the fields parameter makes the created
        /// contact come back with its avatar URL.
        /// </summary>
        internal async Task<ContactEntity> InsertContactAsync(ContactEntity contact)
        {
            var pars = HttpUtility.ParseQueryString("");
            pars["fields"] = ContactEntity.FieldList + ",avatar{url}";
            var obj = new SingleResult<ContactEntity> { Data = contact };
            return (await PostAsync<SingleResult<ContactEntity>>($"contacts.json?{pars}", obj).ConfigureAwait(false)).Data;
        }

        internal async Task<Communication> InsertCommunicationAsync(Communication communication)
        {
            var obj = new SingleResult<Communication> { Data = communication };
            var result = await PostAsync<SingleResult<Communication>>("communications.json", obj).ConfigureAwait(false);
            return result.Data;
        }

        /// <summary>
        /// The created activity returned in the response is discarded.
        /// </summary>
        internal async Task InsertTimeEntryActivityAsync(TimeEntry activity)
        {
            var obj = new SingleResult<TimeEntry> { Data = activity };
            await PostAsync<SingleResult<TimeEntry>>("activities.json", obj).ConfigureAwait(false);
        }

        /// <summary>
        /// Accepts any resource path or URL and leaves each item as a raw JObject, for callers that
        /// read fields this client has no type for.
        /// </summary>
        internal async Task<MultiResult<JObject>> ListAsJObjectsAsync(string url)
        {
            return await GetAsync<MultiResult<JObject>>(url).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Snake-case naming maps Data to the data key of the envelope in both directions.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class SingleResult<T>
    {
        public T Data { get; set; }
    }

    /// <summary>
    /// Envelope for list responses: data holds one page, and meta.paging carries the links to the
    /// neighbouring pages.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class MultiResult<T>
    {
        public IReadOnlyList<T> Data { get; set; }
        public Meta Meta { get; set; }
    }

    public class Meta
    {
        public Paging Paging { get; set; }
    }

    /// <summary>
    /// Next is null when no page follows, and the contact cursor stops paging at that point.
    /// </summary>
    public class Paging
    {
        public string Previous { get; set; }
        public string Next { get; set; }
    }

    /// <summary>
    /// Raised by GetOrThrow for status 403. The configuration screen catches it and tells the user
    /// to grant the Read Users permission.
    /// </summary>
    public class ClioForbiddenException : Exception
    {
        public ClioForbiddenException() { }
        public ClioForbiddenException(string message) : base(message) { }
        public ClioForbiddenException(string message, Exception innerException) : base(message, innerException) { }
        protected ClioForbiddenException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
