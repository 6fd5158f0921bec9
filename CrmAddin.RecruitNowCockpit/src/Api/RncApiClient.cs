/*
 * Wraps the Cockpit server's JSON API. CreateAsync builds a client and loads three lookups in
 * parallel before returning it: users, departments and contact-moment categories. The search, get
 * and create methods turn a resource name, id or filter into a relative path, then hand it to the
 * base class's generic GET or POST. When a request fails, TryGetApiSpecificException reads the
 * server's error body (a title plus per-field message arrays) and builds a single readable
 * UserFriendlyException message from it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Networking;

using Newtonsoft.Json.Linq;

namespace CrmAddin.RecruitNowCockpit.Api
{
    /// <summary>
    ///     An API client for the RecruitNow Cockpit HoneyComb server.
    /// </summary>
    internal class RncApiClient : BaseJsonApiClient
    {
        /// <summary>
        /// This is the only way to get an instance, because the constructor is private. Users,
        /// Departments and ContactMomentCategories are set only once the returned task completes.
        /// If any of the three loads faults, Task.WhenAll rethrows and no client is returned.
        /// </summary>
        internal static async Task<RncApiClient> CreateAsync(HttpClient httpClient, params string[] typeNames)
        {
            var client = new RncApiClient(httpClient);

            await Task.WhenAll(Task.Run(async () =>
            {
                // No filter, start 0 and limit 1000: only the first page of up to 1000 users is
                // kept, and any beyond that are not loaded.
                var results = await client.SearchAsync("users", null, 0, 1000).ConfigureAwait(false);

                return client.Users = results.Results;
            }),
            Task.Run(async () =>
            {
                var results = await client.SearchAsync("departments", null, 0, 1000).ConfigureAwait(false);

                return client.Departments = results.Results;
            }),
            Task.Run(async () => client.ContactMomentCategories =
                await client.GetContactMomentCategoriesAsync(typeNames).ConfigureAwait(false))
            );

            return client;
        }

        private RncApiClient(HttpClient httpClient) : base(httpClient)
        {}

        #region RecruitNow Cockpit API Implementation

        internal IReadOnlyDictionary<string, ContactMomentCategory[]> ContactMomentCategories { get; private set; }

        internal CockpitIdNamePair[] Users { get; private set; }

        internal CockpitIdNamePair[] Departments { get; private set; }

        internal async Task<CockpitQueryResults> SearchAsync(string resource, string filter,
            int start, int limit)
        {
            // Starts from an empty name/value collection. The filter key is added only when a
            // filter is given, so a null or empty filter sends just limit and start.
            var query = HttpUtility.ParseQueryString("");
            query["limit"] = limit.ToString();
            query["start"] = start.ToString();
            if (!string.IsNullOrEmpty(filter))
                query["filter"] = filter;

            return await GetAsync<CockpitQueryResults>(resource + "?" + query.XamarinSafeQueryToString())
                .ConfigureAwait(false);
        }
        internal async Task<JObject> GetAsync(string resource, string id)
        {
            return await GetAsync<JObject>(resource + "/" + id).ConfigureAwait(false);
        }

        /// <summary>
        /// Issues one categories request per type name, all concurrently. Each task writes its own
        /// key, hence the concurrent dictionary. A repeated type name simply overwrites the same
        /// entry.
        /// </summary>
        internal async Task<Dictionary<string,ContactMomentCategory[]>> GetContactMomentCategoriesAsync(params string[] typeNames)
        {
            var results = new ConcurrentDictionary<string, ContactMomentCategory[]>();

            await Task.WhenAll(typeNames.Select(async typeName =>
            {
                // The server expects a singular type. Note that "Contacts" maps to
                // "CompanyContact". Any other name yields an empty type, so the request ends in
                // "type=".
                var singular = typeName == "Companies" ? "Company" :
                               typeName == "Candidates" ? "Candidate" :
                               typeName == "Contacts" ? "CompanyContact" : "";


                var json = await GetAsync<JObject>($"contactmoments/categories?type={singular}")
                    .ConfigureAwait(false);

                results[typeName] = json["results"].ToObject<ContactMomentCategory[]>();
            })).ConfigureAwait(false);

            // Copies the concurrent results into a plain Dictionary to match the declared return
            // type.
            return results.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }
        internal async Task<CockpitContactMoment> CreateContactMomentAsync(string relatedRecordRef, CockpitContactMoment moment)
        {
            return await PostAsync<CockpitContactMoment>($"{relatedRecordRef}/contactmoments", moment)
                         .ConfigureAwait(false);
        }
        internal async Task<JObject> CreateRecordAsync(string resourceId, JObject json)
        {
            return await PostAsync<JObject>($"{resourceId}", json).ConfigureAwait(false);
        }

        #endregion

        #region Implementation of IJsonApiClient

        /// <summary>
        /// Returning false leaves the failure to the base class's generic handling. Returning true
        /// supplies a UserFriendlyException that wraps the original HTTP exception.
        /// </summary>
        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
        {
            var sb = new StringBuilder();

            // A body that is not a JSON object throws here, and the base class then leaves the
            // HTTP error to the caller's generic handling.
            var examClsResponse = JObject.Parse(hrx.Content);
            var title = (string) examClsResponse["title"];
            // Is null when "errors" is missing or is not a JSON object; in that case only the
            // title can be used.
            var errors = examClsResponse["errors"] as JObject;
            var totalErrorCount = 0;
            if (errors != null)
                foreach (var kvp in errors)
                    if (kvp.Value.Type == JTokenType.Array)
                        foreach (string message in (JArray) kvp.Value)
                        {
                            ++totalErrorCount;
                            // The key is matched by substring, so any field path containing
                            // "emailAddress" gets the friendly duplicate-email text. Every other
                            // message is passed on with a period suffix.
                            if (message == "ValueNotUnique" && kvp.Key.Contains("emailAddress"))
                                sb.AppendLine("The email address entered is not unique.");
                            else
                                sb.AppendLine(message.AddSuffix("."));
                        }

            // With no per-field messages the title becomes the message. If the title is also
            // empty, there is nothing better than the raw HTTP error.
            if (totalErrorCount == 0)
            {
                if (String.IsNullOrEmpty(title))
                {
                    apiException = null;
                    return false;
                }

                // ReSharper disable once StringLiteralTypo
                apiException = new UserFriendlyException(title.AddSuffix("."), hrx);
            }
            else if (totalErrorCount == 1)
                apiException = new UserFriendlyException(sb.ToString().StripSuffix("\r\n").AddSuffix("."), hrx);
            else
            {
                // With two or more messages a header line is put first, then one message per line.
                // The final line break is stripped, but no period is added.
                sb.Insert(0, "Please fix the following errors: \r\n");
                apiException = new UserFriendlyException(sb.ToString().StripSuffix("\r\n"), hrx);
            }

            return true;
        }

        #endregion // Implementation of IJsonApiClient
    }
}
