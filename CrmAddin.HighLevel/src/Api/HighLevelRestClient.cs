/*
 * Wraps a JSON REST API that authenticates with a bearer key, turns failed responses into specific
 * exceptions and retries a GET once after a 524 timeout. The base client calls
 * TryGetApiSpecificException on an HTTP failure: a 524 becomes CloudflareTimeoutException, which
 * Get catches to drive its retry.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common.Exceptions;
using Newtonsoft.Json.Linq;
using System.Net;
using IXRIRIX.Common.Networking;

namespace CrmAddin.HighLevel.Api
{
    internal class HighLevelRestClient : BaseJsonApiClient
    {
        internal HighLevelRestClient(HttpClient http, String ApiKey) : base(http)
        {
            // The key goes into the default headers, so every request sent through this HttpClient
            // carries it.
            HttpClient.DefaultRequestHeaders.Add("Authorization","Bearer "+ApiKey);
        }

        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
        {
            // Checked before parsing so a 524 always maps to the exception type Get catches.
            if(hrx.StatusCode == (System.Net.HttpStatusCode)524)
            {
                apiException = new CloudflareTimeoutException(hrx);
                return true;
            }

            try
            {
                // A body that is not a JSON object returns false and leaves the error to the base
                // class; a missing "message" gives a null message.
                var respObj = JObject.Parse(hrx.Content);
                String message = (String)respObj["message"];
                apiException = new HighLevelException(message, hrx);
                return true;
            }
            catch
            {
                apiException = null;
                return false;
            }
        }

        internal async Task<JObject> Get(String url, Boolean retry = true)
        {
            try
            {
                // A null url is sent as an empty path.
                return await base.GetAsync<JObject>(url ?? "", null, TimeSpan.FromMinutes(5)).ConfigureAwait(false);
            }
            catch(CloudflareTimeoutException)
            {
                if(retry)
                {
                    IXRIRIX.Common.Logging.Logger.Trace("Retrying as got cloudflare timeout 524");
                    // Passing false caps the work at two attempts; a second 524 returns null, so
                    // callers must handle null.
                    return await Get(url, false).ConfigureAwait(false);
                }
                else
                {
                    IXRIRIX.Common.Logging.Logger.Trace("Retried but failed giving up");
                    return null;
                }
            }
        }

        internal async Task<JObject> CreateObject(String entity, JObject data)
        {
            return await base.PostAsync<JObject>(entity, data).ConfigureAwait(false);
        }
    }
}
