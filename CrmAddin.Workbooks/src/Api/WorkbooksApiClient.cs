/*
 * Wraps the Workbooks web API over a caller-supplied HttpClient. GetRequest overrides the base
 * request builder: it moves every parameter into a form-encoded body, sends GET calls as POST with
 * _method=GET, and adds the session id once LoginAsync has filled LoginInfo. Each query helper
 * builds Workbooks filter parameters, either _ff/_ft/_fc triples or a _filter_json array joined by
 * an _fm expression. If a failure looks like an expired session, the helper logs in again and
 * resends once; otherwise it throws WorkbooksException carrying the server's failure messages.
 * CreateRecordAsync needs a prior LoginAsync for its authenticity token, and the date converter
 * shares the fixed UTC text format used by the cache query.
 */
using CrmAddin.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Workbooks.Api
{
    class WorkbooksApiClient : BaseJsonApiClient
    {
        /// <summary>
        /// Sent as api_key on every LoginAsync call, so a re-login after expiry needs no user
        /// input.
        /// </summary>
        private readonly string _apiKey;

        /// <summary>
        /// Null until LoginAsync succeeds, replaced by each later login, and reset to null by
        /// LogoutAsync.
        /// </summary>
        internal LoginInfo LoginInfo { get; private set; }

        public WorkbooksApiClient(HttpClient httpClient, string apiKey) : base(httpClient)
        {
            _apiKey = apiKey;

            // Mutates the passed HttpClient, so any other user of the same instance also gets this
            // base address and the User-Agent below.
            httpClient.BaseAddress = new Uri("https://secure.workbooks.com/");

            // Cleared first so that building the client twice on one HttpClient does not stack
            // duplicate product tokens.
            httpClient.DefaultRequestHeaders.UserAgent.Clear();

            var workbooksAssemblyName = typeof(WorkbooksAddin).Assembly.GetName();
            // GetEntryAssembly can return null when the process was not started from a managed
            // executable, so the add-in's own assembly stands in.
            var venusAssemblyName = (Assembly.GetEntryAssembly() ?? typeof(WorkbooksAddin).Assembly).GetName();

            // The branding name is URL-encoded, then backslashes and quotes are escaped, so it can
            // sit inside the parenthesised User-Agent comment built below.
            var venusProductName = HttpUtility.UrlEncode(Branding.Current?.TryGetStringOrDefault("ProductNameString",
                venusAssemblyName.Name) ?? venusAssemblyName.Name)
                .Replace("\\", "\\\\")
                .Replace("\"", "\\\"");

            httpClient.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue("WorkbooksAddin", workbooksAssemblyName.Version.ToString()));

            // TryParseAdd returns false instead of throwing when the text is not a valid comment;
            // the fixed fallback comment still records the host version.
            if (!httpClient.DefaultRequestHeaders.UserAgent.TryParseAdd($"({venusProductName} v{venusAssemblyName.Version})"))
            {
                httpClient.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue($"(Venus v{venusAssemblyName.Version})"));
            }
        }

        internal async Task LoginAsync()
        {
            // Clears the old session first so GetRequest does not attach a stale session_id to the
            // login request itself.
            if (LoginInfo?.SessionId != null)
            {
                LoginInfo.SessionId = null;
            }

            var queryCollection = HttpUtility.ParseQueryString("api_version=1&client=api");
            queryCollection["api_key"] = _apiKey;

            var login = await PostAsync<LoginInfo>("login.api", queryCollection).ConfigureAwait(false);
            // Replacing the whole object also refreshes AuthenticityToken, which CreateRecordAsync
            // reads after a re-login.
            LoginInfo = login;

            Logger.Info($"Session logged in as {LoginInfo.LoginName} to database {LoginInfo.DatabaseName} using API version {LoginInfo.ApiVersion}.");
        }

        internal async Task LogoutAsync()
        {
            // Skips the call when there is no session. LoginInfo is cleared only if SendAsync
            // returns; the response is disposed unread, so an error status still counts as logged
            // out.
            if (!string.IsNullOrEmpty(LoginInfo?.SessionId))
            {
                using (var req = GetRequest(HttpMethod.Post, "logout"))
                using (await HttpClient.SendAsync(req).ConfigureAwait(false))
                {
                    LoginInfo = null;
                }
            }
        }

        protected override HttpRequestMessage GetRequest(HttpMethod method, string uri, object content = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            // The fixed host is prepended here, so the HttpClient BaseAddress does not affect
            // these URLs.
            var uriB = new UriBuilder("https://secure.workbooks.com/" + uri);

            // Any query string in uri is parsed and then stripped from the URL, so all parameters
            // end up in the form body instead.
            var query = HttpUtility.ParseQueryString(uriB.Query);

            uriB.Query = null;

            // A NameValueCollection passed as content is used only when uri had no query of its
            // own. It is the caller's own collection, so the session_id and _dc writes below land
            // in it. Because the indexer replaces values, a retry sends the new session id rather
            // than two.
            if (query.Count == 0 && content is NameValueCollection contentNameValueCollection)
            {
                query = contentNameValueCollection;
            }

            // GET requests are tunnelled as POST with _method=GET, which lets long filter lists
            // travel in the body rather than the URL.
            if (method == HttpMethod.Get)
            {
                query["_method"] = "GET";
                method = HttpMethod.Post;
            }

            if (!string.IsNullOrEmpty(LoginInfo?.SessionId))
            {
                query["session_id"] = LoginInfo.SessionId;
            }

            // A millisecond timestamp makes each request URL-distinct, so no cache can answer it.
            query["_dc"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();

            var msg = new HttpRequestMessage(method, uriB.Uri);

            // Expands multi-valued keys into one pair per value. For example, _ff[] holding
            // parent_record_id and parent_record_type becomes two _ff[] fields in that order.
            var formContent = new List<KeyValuePair<string, string>>(
                query.AllKeys.SelectMany(k => query.GetValues(k).Select(v => new KeyValuePair<string, string>(k, v))));

            msg.Content = new FormUrlEncodedContent(formContent);

            foreach (var kvp in headers ?? Enumerable.Empty<KeyValuePair<string, string>>())
            {
                msg.Headers.Add(kvp.Key, kvp.Value);
            }

            return msg;
        }

        internal async Task<JObject[]> GetRelatedListAsync(string controllerPath, string recordType, string recordId, int limit,
            int start, string[] columns)
        {
            // The indexer writes set the first filter triple and Add appends the second. The
            // server pairs _ff[]/_ft[]/_fc[] by position: parent_record_id eq recordId, then
            // parent_record_type eq recordType.
            var q = HttpUtility.ParseQueryString("_method=GET");
            q["limit"] = limit.ToString();
            q["start"] = start.ToString();
            q["_ff[]"] = "parent_record_id";
            q["_ft[]"] = "eq";
            q["_fc[]"] = recordId;
            q.Add("_ff[]", "parent_record_type");
            q.Add("_ft[]", "eq");
            q.Add("_fc[]", recordType);
            q["_fm"] = "AND";
            foreach (var col in columns)
            {
                q.Add("_select_columns[]", col);
            }

            var result = await PostAsync<GetResponse<JObject[]>>($"{controllerPath}.api", q).ConfigureAwait(false);
            // Retries once after re-login; if the second attempt also fails, its failures are
            // thrown.
            if (await LoginIfRequired(result).ConfigureAwait(false))
            {
                result = await PostAsync<GetResponse<JObject[]>>($"{controllerPath}.api", q).ConfigureAwait(false);
            }
            if (result.Success)
            {
                return result.Data;
            }
            throw new WorkbooksException(result.Failures);
        }

        internal async Task<GetResponse<JObject[]>> GetRecordsForCacheAsync(string controllerPath, string[] columns,
            DateTime updatedSinceUtc, int start, int limit)
        {
            var q = HttpUtility.ParseQueryString("");
            // Ascending updated_at order keeps paging by _start stable while a cache catches up
            // from updatedSinceUtc.
            q["_sort"] = "updated_at";
            q["_dir"] = "ASC";
            // The value is formatted as-is, without a UTC conversion, so callers must pass a UTC
            // time. It uses the same pattern as WorkbooksDateTimeStringConverter.FormatString.
            var filterJson = new JArray {
                new JArray{ "updated_at",  "ge",  updatedSinceUtc.ToString("ddd MMM dd HH:mm:ss UTC yyyy", CultureInfo.InvariantCulture) },
                new JArray{ "is_deleted",  "eq",  "0" },
                new JArray{ "is_deleted",  "eq",  "1" }
            };
            q["_filter_json"] = filterJson.ToString(Formatting.None);
            // Conditions are numbered by their position in the filter array. The result is updated
            // since the cutoff AND (not deleted OR deleted), so deleted rows are returned too and
            // a cache can remove them.
            q["_fm"] = "1 AND (2 OR 3)";
            q["_start"] = start.ToString(CultureInfo.InvariantCulture);
            q["_limit"] = limit.ToString(CultureInfo.InvariantCulture);
            // Skips the total row count; callers page until a short or empty page instead.
            q["__skip_total_rows"] = "true";
            foreach (var col in columns)
            {
                q.Add("_select_columns[]", col);
            }

            q["_method"] = "GET";

            var result = await PostAsync<GetResponse<JObject[]>>($"{controllerPath}.api", q).ConfigureAwait(false);

            if (await LoginIfRequired(result).ConfigureAwait(false))
            {
                result = await PostAsync<GetResponse<JObject[]>>($"{controllerPath}.api", q).ConfigureAwait(false);
            }

            if (result.Success)
            {
                return result;
            }
            throw new WorkbooksException(result.Failures);

        }

        internal async Task<GetResponse<RecordTypeMetadata>> GetMetadataAsync(string controllerPath)
        {
            // Issued as a GET, which GetRequest turns into a POST with _method=GET.
            var result = await GetAsync<GetResponse<RecordTypeMetadata>>($"{controllerPath}/metadata.api").ConfigureAwait(false);
            if (await LoginIfRequired(result).ConfigureAwait(false))
            {
                result = await GetAsync<GetResponse<RecordTypeMetadata>>($"{controllerPath}/metadata.api").ConfigureAwait(false);
            }
            if (result.Success)
            {
                return result;
            }
            throw new WorkbooksException(result.Failures);
        }

        internal async Task<GetResponse<RecordTypeMetadata[]>> GetMetadataTypesAsync(params string[] classNames)
        {
            var q = HttpUtility.ParseQueryString("");
            q["class_names"] = string.Join(",", classNames);

            // The query is built into the URL here, but GetRequest moves it into the form body.
            var result = await GetAsync<GetResponse<RecordTypeMetadata[]>>($"metadata/types.api?{q.XamarinSafeQueryToString()}").ConfigureAwait(false);
            if (await LoginIfRequired(result).ConfigureAwait(false))
            {
                result = await GetAsync<GetResponse<RecordTypeMetadata[]>>($"metadata/types.api?{q.XamarinSafeQueryToString()}").ConfigureAwait(false);
            }
            if (result.Success)
            {
                var data = result.Data;

                // Keeps only entries whose ClassName exactly matches a requested name,
                // case-sensitively. Passing no class names therefore yields an empty array.
                result.Data = data.Where(d => classNames.Contains(d.ClassName)).ToArray();
                return result;
            }
            throw new WorkbooksException(result.Failures);
        }

        internal async Task<GetResponse<CustomField[]>> GetCustomFieldsAsync(string[] dataTypes, string[] resourceTypes)
        {
            var q = HttpUtility.ParseQueryString("");

            var filterJson = new JArray();

            foreach (var dataType in dataTypes)
            {
                filterJson.Add(new JArray { "data_type", "eq", dataType });
            }

            foreach (var resourceType in resourceTypes)
            {
                filterJson.Add(new JArray { "resource_type", "eq", resourceType });
            }

            // With no data or resource types, no filter is sent and every custom field is
            // returned.
            if (resourceTypes.Length + dataTypes.Length > 0)
            {
                q["_filter_json"] = filterJson.ToString(Formatting.None);

                // Numbers follow the order the filters were added. For example, two data types and
                // one resource type give filters 1 and 2 for data types and 3 for the resource
                // type, producing _fm "(1 OR 2) AND (3)".
                var fmDataType = dataTypes.Length > 0 
                    ? $"({string.Join(" OR ", Enumerable.Range(1, dataTypes.Length))})"  
                    : "";

                var andSeparator = resourceTypes.Length > 0 && dataTypes.Length > 0 ? " AND " : "";

                var fmResourceType = resourceTypes.Length > 0 
                    ? $"({string.Join(" OR ", Enumerable.Range(dataTypes.Length + 1, resourceTypes.Length))})"  
                    : "";

                q["_fm"] = fmDataType + andSeparator + fmResourceType;
            }
            foreach (var col in new[] { "name", "data_type", "value_column_name", "resource_type", "required", "default_value_phone_link", "default_value_email_link", "read_only" })
            {
                q.Add("_select_columns[]", col);
            }

            q["_method"] = "GET";

            var result = await PostAsync<GetResponse<CustomField[]>>("admin/custom_fields.api", q).ConfigureAwait(false);

            if (await LoginIfRequired(result).ConfigureAwait(false))
            {
                result = await PostAsync<GetResponse<CustomField[]>>("admin/custom_fields.api", q).ConfigureAwait(false);
            }
            if (result.Success)
            {
                return result;
            }
            throw new WorkbooksException(result.Failures);
        }

        internal async Task<GetResponse<CustomRecordType[]>> GetCustomRecordTypesAsync(string filterField,
            string[] filterCriteria)
        {
            // Null or empty criteria return an empty array without contacting the server.
            if ((filterCriteria?.Length ?? 0) == 0)
            {
                return new GetResponse<CustomRecordType[]>
                {
                    Data = Array.Empty<CustomRecordType>()
                };
            }

            var filterJson = new JArray();

            foreach (var c in filterCriteria)
            {
                filterJson.Add(new JArray { filterField, "eq", c });
            }

            var q = HttpUtility.ParseQueryString("_filter_json=" + filterJson.ToString(Formatting.None));
            // Any single criterion matching filterField is enough for a record type to be
            // returned.
            q["_fm"] = "OR";
            foreach (var col in new[] {"resource_type", "name_plural", "route_suffix", "name"})
            {
                q.Add("_select_columns[]", col);
            }

            q["_method"] = "GET";
            var result = await PostAsync<GetResponse<CustomRecordType[]>>("admin/custom_record_types.api", q).ConfigureAwait(false);

            if (await LoginIfRequired(result).ConfigureAwait(false))
            {
                result = await PostAsync<GetResponse<CustomRecordType[]>>("admin/custom_record_types.api", q).ConfigureAwait(false);
            }
            if (result.Success)
            {
                return result;
            }
            throw new WorkbooksException(result.Failures);
        }


        internal async Task<GetResponse<JObject[]>> SearchAsync(string controllerPath, string[] selectColumns, string matchMode, int start = 0, int limit = 100, params SearchFilter[] filters)
        {
            var q = HttpUtility.ParseQueryString("");
            foreach (var col in selectColumns)
            {
                q.Add("_select_columns[]", col);
            }

            if (!string.IsNullOrEmpty(matchMode))
            {
                // Counts case-sensitive occurrences of OR and AND. A mode with only ANDs, such as
                // "1 AND 2", collapses to "AND", one with only ORs collapses to "OR", and a mixed
                // expression like "1 OR 2 AND 3" is sent unchanged.
                var orCount = System.Text.RegularExpressions.Regex.Matches(matchMode, "OR", System.Text.RegularExpressions.RegexOptions.Compiled).Count;
                var andCount = System.Text.RegularExpressions.Regex.Matches(matchMode, "AND", System.Text.RegularExpressions.RegexOptions.Compiled).Count;
                if (orCount == 0 && andCount > 0)
                {
                    matchMode = "AND";
                }
                else if (orCount > 0 && andCount == 0)
                {
                    matchMode = "OR";
                }

                // _fm is set only when the mode holds AND or OR and there is more than one filter;
                // otherwise the server's default combination applies.
                if ((orCount > 0 || andCount > 0) && (filters.Length > 1))
                {
                    q["_fm"] = matchMode;
                }
            }
            q["_start"] = start.ToString();
            q["_limit"] = limit.ToString();
            var filterJson = new JArray();
            foreach (var f in filters)
            {
                filterJson.Add(f.ToJArray());
            }
            q["_filter_json"] = filterJson.ToString(Formatting.None);
            q["_method"] = "GET";
            var result = await PostAsync<GetResponse<JObject[]>>($"{controllerPath}.api", q).ConfigureAwait(false);
            if (await LoginIfRequired(result).ConfigureAwait(false))
            {
                result = await PostAsync<GetResponse<JObject[]>>($"{controllerPath}.api", q).ConfigureAwait(false);
            }
            if (result.Success)
            {
                return result;
            }
            throw new WorkbooksException(result.Failures);
        }

        internal async Task<Dictionary<long, string>> GetSalesLeadsObjectUrlsByIds(long[] ids)
        {
            var q = HttpUtility.ParseQueryString("_fm=OR");
            q.Add("_select_columns[]", "id");
            q.Add("_select_columns[]", "object_url");
            // Builds one id equality filter per requested id, combined by the _fm=OR set above.
            var filterJson = new JArray(ids.Select(id => new JArray{"id", "eq", id}));
            q["_filter_json"] = filterJson.ToString(Formatting.None);
            q["_method"] = "GET";
            var results = await PostAsync<GetResponse<JObject[]>>("crm/sales_leads.api", q).ConfigureAwait(false);
            if (await LoginIfRequired(results).ConfigureAwait(false))
            {
                results = await PostAsync<GetResponse<JObject[]>>("crm/sales_leads.api", q).ConfigureAwait(false);
            }
            if (!results.Success) throw new WorkbooksException(results.Failures);
            // Only ids the server returned appear as keys; a repeated id in the response makes
            // ToDictionary throw.
            return results.Data.ToDictionary(j => (long) j["id"], j => (string) j["object_url"]);
        }

        internal async Task<JObject> CreateRecordAsync(string controllerPath, JObject json)
        {
            var q = HttpUtility.ParseQueryString("");
            foreach (var prop in json.Properties())
            {
                // Each property becomes a name[] field. The string cast handles primitive values,
                // but a nested object or array value makes Newtonsoft throw.
                q.Add(prop.Name+"[]", (string)prop.Value);
            }

            // id and lock_version of 0 with __method[]=POST ask the PUT endpoint to create a new
            // record rather than update one.
            q["_ff[]"] = "id";
            q["_ft[]"] = "eq";
            q["_fc[]"] = "0";
            q["lock_version[]"] = "0";
            q["id[]"] = "0";
            q["__method[]"] = "POST";
            // Throws NullReferenceException if LoginAsync has not run, since LoginInfo is still
            // null.
            q["_authenticity_token"] = LoginInfo.AuthenticityToken;

            var resp = await PutAsync<PutResponse>($"{controllerPath}.api", q).ConfigureAwait(false);
            if (!resp.Success)
            {
                if (MaybeSessionExpired(resp.Failures))
                {
                    await LoginAsync().ConfigureAwait(false);
                    // A new login issues a new authenticity token, so the stored value must be
                    // replaced before resending.
                    q["_authenticity_token"] = LoginInfo.AuthenticityToken;

                    resp = await PutAsync<PutResponse>($"{controllerPath}.api", q).ConfigureAwait(false);
                }

                // The server's failure texts are not included here, unlike the read methods, which
                // throw WorkbooksException.
                if (!resp.Success) throw new UserFriendlyException("Failed to create the record.");
            }
            // The created record is the first affected object in the response.
            return resp.AffectedObjects[0];
        }

        /// <summary>
        /// Returns true only after a successful re-login, which tells the caller to resend once. An
        /// exception from LoginAsync propagates to the caller.
        /// </summary>
        private async Task<bool> LoginIfRequired<T>(GetResponse<T> response)
        {
            if (!response.Success && MaybeSessionExpired(response.Failures))
            {
                await LoginAsync().ConfigureAwait(false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Matches case-sensitive substrings in any failure message; null failures mean no expiry
        /// was detected.
        /// </summary>
        private static bool MaybeSessionExpired(string[] failures)
        {
            if (failures == null) return false;

            return failures.Any(f =>
                f.Contains("session expired") || f.Contains("Invalid _authenticity_token"));
        }
    }

    public class WorkbooksDateTimeStringConverter : JsonConverter<DateTime>
    {
        /// <summary>
        /// The literal UTC in the pattern is matched as text, so parsed values carry no offset
        /// information of their own.
        /// </summary>
        public const string FormatString = "ddd MMM dd HH:mm:ss UTC yyyy";

        internal static DateTime Deserialize(string value)
        {
            // AssumeUniversal with AdjustToUniversal returns a DateTime whose Kind is Utc.
            return DateTime.ParseExact(value, FormatString, CultureInfo.InvariantCulture.DateTimeFormat,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }

        public override DateTime ReadJson(JsonReader reader, Type objectType, DateTime existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // A non-string token gives null here, and ParseExact then throws
            // ArgumentNullException.
            return Deserialize(reader.Value as string);
        }

        public override void WriteJson(JsonWriter writer, DateTime value, JsonSerializer serializer)
        {
            // The value is written without a UTC conversion, so a local-time DateTime would be
            // labelled UTC.
            writer.WriteValue(value.ToString(FormatString, CultureInfo.InvariantCulture));
        }
    }

    [Serializable]
    class WorkbooksException : UserFriendlyException
    {
        /// <summary>
        /// Each failure goes through StripSuffix for a trailing newline and AddSuffix with a
        /// period, and the results are joined with newlines. Null failures become an empty list,
        /// and OrDefaultIfNullOrEmpty supplies the fallback text.
        /// </summary>
        public WorkbooksException(string[] failures) : base(string.Join(Environment.NewLine, (failures ?? Array.Empty<string>())
            .Select(str => str.StripSuffix(Environment.NewLine, StringComparison.OrdinalIgnoreCase).AddSuffix(".",
                StringComparison.OrdinalIgnoreCase))).OrDefaultIfNullOrEmpty("An error occurred."))
        {
        }

    }
}
