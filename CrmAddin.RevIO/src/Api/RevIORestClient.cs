/*
 * Sends JSON requests for contacts to paths relative to the base address given at construction.
 * GetCustomerAsync and ListAsync issue one GET each. SearchAsync runs one GET per search field and
 * per search value in a fixed order, then merges the hits into a single object with a "records"
 * array, keeping the first copy of each contact_id. That is the shape ContactRecordType reads.
 * CreateEntity strips empty top-level fields from the object before posting it.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Networking;

namespace CrmAddin.RevIO.Api
{
    internal class RevIORestClient : BaseJsonApiClient
    {
        public RevIORestClient(HttpClient httpClient, string baseUrl) : base(httpClient)
        {
            // Every request path below, such as Contacts/7, is relative and resolves against this
            // base address.
            HttpClient.BaseAddress = new Uri(baseUrl ?? "");
        }

        internal async Task<JObject> GetCustomerAsync(string id)
        {
            return await GetAsync<JObject>($"Contacts/{id}").ConfigureAwait(false);
        }

        internal async Task<JObject> ListAsync(int page, int pagesize)
        {
            // page and pagesize are passed through unchecked as search.page and search.page_size.
            return await GetAsync<JObject>($"Contacts?search.page_size={pagesize}&search.page={page}").ConfigureAwait(false);
        }

        internal async Task<JObject> SearchAsync(SearchParameters searchParameters)
        {
            // lFoundIds holds every contact_id already in allResults. Checking it before each add
            // means the first query that finds a contact is the one that keeps it. Example:
            // contact 7 matching both mobile and phone appears once, from the mobile query.
            List<string> lFoundIds = new List<string>();
            JArray allResults = new JArray();
            // Queries run in a fixed order: mobile, phone and fax first, then name and company for
            // each name, then five address fields for each place, then email. A phone, one name,
            // one place and an email cost 3 + 2 + 5 + 1 = 11 sequential GETs. No criteria at all
            // give an empty records array with no request.
            if (searchParameters.TelephoneNumber != null && !string.IsNullOrEmpty(searchParameters.TelephoneNumber.SearchDigits))
            {
                // search phone/fax/mobile
                string cleanednumber = searchParameters.TelephoneNumber.SearchDigits;
                string[] REVFIELDS = { "mobile", "phone", "fax" };
                foreach (string crmField in REVFIELDS)
                {
                    var rcsJson1 = await GetAsync<JObject>($"Contacts?search.{crmField}={cleanednumber}").ConfigureAwait(false);
                    foreach (var customer in (JArray)rcsJson1["records"])
                    {
                        if (!lFoundIds.Contains((string)customer["contact_id"]))
                        {
                            allResults.Add(customer);
                            lFoundIds.Add((string)customer["contact_id"]);
                        }
                    }
                }
            }
            if (searchParameters.Names != null && (searchParameters.Names?.Length ?? 0) > 0)
            {
                foreach (string searchvalue in searchParameters.Names)
                {
                    string[] REVFIELDS = { "name", "company" };
                    // Each value is escaped for the query string, and a null entry is searched as
                    // an empty string.
                    string scriteriaclean = Uri.EscapeDataString(searchvalue ?? "");
                    foreach (string crmField in REVFIELDS)
                    {
                        var rcsJson1 = await GetAsync<JObject>($"Contacts?search.{crmField}={scriteriaclean}").ConfigureAwait(false);
                        foreach (var customer in (JArray)rcsJson1["records"])
                        {
                            if (!lFoundIds.Contains((string)customer["contact_id"]))
                            {
                                allResults.Add(customer);
                                lFoundIds.Add((string)customer["contact_id"]);
                            }
                        }
                    }
                }
            }
            if (searchParameters.Places != null && (searchParameters.Places?.Length ?? 0) > 0)
            {
                foreach (string searchvalue in searchParameters.Places)
                {
                    string[] REVFIELDS = { "city", "state_or_province", "postal_code", "line_1", "line_2" };
                    // Each place is tried against all five address fields, so one place value
                    // alone costs five requests.
                    string scriteriaclean = Uri.EscapeDataString(searchvalue ?? "");
                    foreach (string crmField in REVFIELDS)
                    {
                        var rcsJson1 = await GetAsync<JObject>($"Contacts?search.{crmField}={scriteriaclean}").ConfigureAwait(false);
                        foreach (var customer in (JArray)rcsJson1["records"])
                        {
                            if (!lFoundIds.Contains((string)customer["contact_id"]))
                            {
                                allResults.Add(customer);
                                lFoundIds.Add((string)customer["contact_id"]);
                            }
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                var rcsJson1 = await GetAsync<JObject>($"Contacts?search.email={Uri.EscapeDataString(searchParameters.EmailAddress)}").ConfigureAwait(false);
                foreach (var customer in (JArray)rcsJson1["records"])
                {
                    if (!lFoundIds.Contains((string)customer["contact_id"]))
                    {
                        allResults.Add(customer);
                        lFoundIds.Add((string)customer["contact_id"]);
                    }
                }
            }

            // Wraps the merged list in the same shape as a list response, so callers read
            // "records" either way.
            return new JObject
            {
                ["records"] = allResults
            };
        }

        internal async Task<JObject> CreateEntity(string entity, JObject entityObj)
        {
            // Strips empty fields from the caller's own object before posting it to the relative
            // path named by entity.
            RemoveEmptyFields(entityObj);
            return await PostAsync<JObject>(entity, entityObj).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes the empty fields.
        /// </summary>
        /// <param name="jo">The JObject</param>
        public static void RemoveEmptyFields(JObject jo)
        {
            // The properties are copied to a list first so that removing one cannot disturb the
            // enumeration.
            var lProperties = jo.Properties().ToList();
            foreach (var prop in lProperties)
            {
                // Only top-level properties are tested. A value such as "fax": "" converts to an
                // empty string and is removed, while nested objects and arrays render as non-empty
                // JSON text, even {} or [], and stay.
                if (prop.Value != null && String.IsNullOrEmpty(Convert.ToString(prop.Value)))
                {
                    prop.Remove();
                }
            }
        }
    }
}
