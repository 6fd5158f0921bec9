/*
 * Wraps the two OptifiNow webservice calls, posting JSON bodies to paths relative to the
 * HttpClient's base address. Caller lookup and completed-call reporting each send their own
 * credential pair in an Authorization header.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Networking;

namespace CrmAddin.OptifiNow.Api
{
    internal class OptifiNowApiClient : BaseJsonApiClient
    {
        private Dictionary<string, string> _lookupHeaders;
        private Dictionary<string, string> _completeHeaders;

        internal OptifiNowApiClient(HttpClient apiClient, OptifiNowSettings settings) : base(apiClient)
        {
            // Header values are built once here from the settings, so changed credentials take
            // effect only when a new client is created.
            _lookupHeaders = new Dictionary<string, string>
            {
                { "Authorization", "APIAuth " + settings.LookupUsername + ":" + settings.LookupPassword }
            };
            _completeHeaders = new Dictionary<string, string>
            {
                { "Authorization", "APIAuth " + settings.CallerUsername + ":" + settings.CallerPassword }
            };
        }

        /*Caller Lookup*/
        internal async Task<JObject> CallerLookup(string PhoneNumber)
        {
            var body = new
            {
                Caller = PhoneNumber
            };

            // Posts {"Caller": number} and returns the parsed response, whose Status field the
            // callers check.
            return await PostAsync<JObject>("callerlookup.php", JObject.FromObject(body), _lookupHeaders)
                .ConfigureAwait(false);
        }

        internal async Task<JObject> CompletedCall(JObject data)
        {
            return await PostAsync<JObject>("completedcall.php", JObject.FromObject(data), _completeHeaders)
                .ConfigureAwait(false);
        }
    }
}
