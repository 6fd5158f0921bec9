/*
 * JSON client for the HighLevel API, built on BaseJsonApiClient. It turns error responses into
 * CloudflareTimeoutException for status 524, or into HighLevelException carrying the body's
 * "message". Get and Search depend on this: each catches the timeout, retries once, and returns
 * null if the second attempt also times out. ListContacts builds a contact search body and sends
 * it through Search, while CreateObject posts without any retry.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Configuration;
using IXRIRIX.Common.Crypto;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.HighLevel.Api
{
    class HighLevelRestClientV2 : BaseJsonApiClient
    {
        internal HighLevelRestClientV2(HttpClient http) : base(http)
        {
        }

        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
        {
            // 524 has no HttpStatusCode member, so the integer is cast. It is checked first, so a
            // 524 response always maps to the timeout type whatever its body holds.
            if (hrx.StatusCode == (HttpStatusCode)524 /* CloudFlare Timeout */)
            {
                apiException = new CloudflareTimeoutException(hrx);
                return true;
            }

            // If the body is not a JSON object, Parse throws and the method returns false, so no
            // API-specific exception is produced.
            try
            {
                apiException = new HighLevelException((string)JObject.Parse(hrx.Content)["message"], hrx);
                return true;
            }
            catch
            {
                apiException = null;
                return false;
            }
        }

        internal async Task<JObject> Get(
            string url, bool retry = true
        )
        {
            try
            {
                return await GetAsync<JObject>(
                    url ?? "", null, TimeSpan.FromMinutes(5)
                ).ConfigureAwait(false);
            }
            catch (CloudflareTimeoutException)
            {
                // The recursive call passes retry as false, so there are at most two attempts, and
                // callers must be ready for null.
                if (retry)
                {
                    Logger.Trace("Retrying as got cloudflare timeout 524");
                    // Retry but don't further retry
                    return await Get(url, false)
                        .ConfigureAwait(false);
                }
                // Give up but don't crash
                Logger.Trace("Retried but failed giving up");
                return null;
            }
        }

        internal async Task<JArray> ListContacts(string locationId, int PageNo, int PageLimit, DateTime dtChangeSince)
        {
            string contactsApiUrl = @"https://services.leadconnectorhq.com/contacts/search";

            // The anonymous object becomes the search JSON. The @ lets the C# keyword serve as the
            // property name "operator".
            var requestBody = new
            {
                locationId = locationId,
                page = PageNo,
                pageLimit = PageLimit,
                filters = new[]
                {
                    new
                    {
                        field = "dateUpdated",
                        @operator = "range",
                        value = new
                        {
                            gt = dtChangeSince.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture),
                        }
                    }
                }
            };

            JObject data = await Search(contactsApiUrl, JObject.FromObject(requestBody), true).ConfigureAwait(false);
            // A response with no "contacts" property yields an empty array instead of null.
            return (JArray)data["contacts"] ?? new JArray();
        }

        internal async Task<JObject> Search(string url, JObject content, bool retry = true)
        {
            try
            {
                // Unlike Get, no explicit timeout is given here, only default.
                return await PostAsync<JObject>(
                    url ?? "", content, null, default
                ).ConfigureAwait(false);
            }
            catch (CloudflareTimeoutException)
            {
                if (retry)
                {
                    Logger.Trace("Retrying as got cloudflare timeout 524");
                    // Retry but don't further retry
                    return await Search(url, content, false)
                        .ConfigureAwait(false);
                }
                // Give up but don't crash
                Logger.Trace("Retried but failed giving up");
                return null;
            }

        }

        internal async Task<JObject> CreateObject(string entity, JObject data)
        {
            // There is no 524 handling or retry here, unlike Get and Search.
            return await PostAsync<JObject>(
                entity, data, null, default
            ).ConfigureAwait(false);
        }
    }
}
