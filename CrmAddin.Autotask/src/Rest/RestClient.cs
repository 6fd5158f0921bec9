/*
 * Wraps a REST API around a caller-supplied HttpClient that CreateClientAsync fully initializes
 * before returning it. Initialization finds the user's zone and points the shared HttpClient there
 * with credential headers. It then resolves the caller's or impersonated resource id and
 * concurrently caches entity metadata, country names and, when Companies is requested,
 * company-type picklists. Later lookups such as CanCreate, GetCountryId and
 * ParseCompanyTypeOrDefault read those caches synchronously. Every query and write goes through
 * RetryableRequest, which retries once on HTTP 500. The create methods fill a zero resource id
 * with the resolved one before posting.
 */
namespace CrmAddin.Autotask.Rest
{
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using IXRIRIX.Common.Exceptions;
    using IXRIRIX.Common.Extensions;
    using IXRIRIX.Common.Logging;

    /// <summary>
    /// A wrapper around AT's REST api offering HTTP-callable methods (<see href="https://ww1.autotask.net/help/DeveloperHelp/Content/APIs/REST/Overview/REST_API_Home.htm">API home</see>).
    /// <para/>
    /// Note: The methods in this class use AT's conventional PascalCase names for classes and properties instead of C# conventions, for easy interoperability with AT's API.
    /// </summary>
    internal class RestClient : IDisposable
    {
        /// <summary>
        /// Sent as the ApiIntegrationCode header, both on the zone lookup and on every later
        /// request through _http.
        /// </summary>
        private const string DefaultApiIntegrationCode = "YOUR_API_INTEGRATION_CODE";
        /// <summary>
        /// Used only for the zone lookup and as the source of the last path segment ("v1.0")
        /// appended to the zone URL.
        /// </summary>
        private const string AutotaskRestBaseUrl = "https://webservices.autotask.net/atservicesrest/v1.0";

        /// <summary>
        /// The constructor is private, so this is the only way to get an instance. Exceptions from
        /// initialization propagate, and no client is returned in that case.
        /// </summary>
        internal static async Task<RestClient> CreateClientAsync(HttpClient http, string apiUser, string secret, string impersonateAs, IEnumerable<string> entities)
        {
            var ret = new RestClient(http, apiUser, secret, DefaultApiIntegrationCode);
            await ret.InitializeAsync(impersonateAs, entities).ConfigureAwait(false);
            return ret;
        }

        private readonly string _user;
        private readonly string _secret;
        private readonly string _apiCode;
        /// <summary>
        /// Supplied by the caller. InitializeAsync sets its BaseAddress and default headers, and
        /// Dispose disposes it, so it must not have sent a request before CreateClientAsync;
        /// HttpClient refuses BaseAddress changes after its first request.
        /// </summary>
        private readonly HttpClient /*?*/ _http;

        private bool _disposedValue = false;

        /// <summary>
        /// Zero means unresolved. It fills missing owner and assigned resource ids on creates, and
        /// it is the ImpersonationResourceId header value when impersonating.
        /// </summary>
        private long _myOrImpersonatingResourceId = 0L;
        /// <summary>
        /// Keyed by Info.Name; holds the requested entities plus CompanyNotes.
        /// </summary>
        private Dictionary<string /* entity name */, Info /*?*/> _entityInformation;
        /// <summary>
        /// Remains 0 unless "Companies" was among the requested entities, because only then are
        /// company types loaded.
        /// </summary>
        internal int DefaultCompanyTypeId { get; private set; }

        private Dictionary<long /* country ID */, string /* country display name */> _countryNames;

        private ZoneInformation _myZone;

        /// <summary>
        /// Keyed by picklist value parsed as int; stays null unless "Companies" was requested,
        /// which all company-type methods depend on.
        /// </summary>
        private Dictionary<int, PicklistValue> _companyTypes;

        internal bool Impersonating { get; private set; }

        private RestClient(HttpClient http, string user, string secret, string apiCode)
        {
            _http = http; // note: the passed in client is already configured for basic auth with the credentials
            _user = user;
            _secret = secret;
            _apiCode = apiCode;
        }

        /// <summary>
        /// Initialize zone-specific client and impersonation headers for future requests.
        /// </summary>
        /// <param name="impersonateAs">Impersonate this user, if entered. Otherwise, the API user must be a resource in the foreground org.</param>
        /// <param name="entities">Load metadata for these entities.</param>
        private async Task InitializeAsync(string impersonateAs, IEnumerable<string> entities)
        {
            // A separate client is needed because the zone is looked up from the fixed base URL,
            // before _http's zone-specific base address is known.
            using var zoneClient = new HttpClient(); // no API Version used!
            var query = $"user={_user}";
            var headers = new Dictionary<string, string>() { ["ApiIntegrationCode"] = _apiCode };
            // ParseQueryString's ToString re-encodes the value, so a user name like "name@domain"
            // is sent URL-encoded.
            _myZone = await zoneClient.GetForResultAs<ZoneInformation>($"{AutotaskRestBaseUrl}/zoneInformation?{System.Web.HttpUtility.ParseQueryString(query)}", headers).ConfigureAwait(false);
            Logger.Info($"Zone: {_myZone.ZoneName}, Customer: {_myZone.CI}");

            var builder = new UriBuilder(_myZone.Url); // _webUrl is like "https://webservices16.autotask.net/ATServicesRest/V1.0/"
            if (!builder.Path.EndsWith("/", StringComparison.Ordinal))
            {
                builder.Path += "/"; // UriBuilder.Path must end with a "/"
            }
            // Appends "v1.0/" after the zone path. The trailing slash matters: without it,
            // relative paths such as "Companies/query" would replace the last segment instead of
            // extending it.
            builder.Path += AutotaskRestBaseUrl.Substring(AutotaskRestBaseUrl.LastIndexOf('/') + 1) + "/";

            // Must precede any request on _http, since HttpClient rejects BaseAddress changes once
            // it has sent one.
            _http.BaseAddress = builder.Uri;
            _http.DefaultRequestHeaders.Add("ApiIntegrationCode", _apiCode);
            _http.DefaultRequestHeaders.Add("UserName", _user);
            _http.DefaultRequestHeaders.Add("Secret", _secret);

            // Runs before the parallel loads so that any impersonation header is already on _http
            // when they start; the query needs the headers set above.
            await InitResourceIdAsync(impersonateAs).ConfigureAwait(false);

            // The three loads write separate fields and run concurrently; a failure in any of them
            // faults initialization and CreateClientAsync.
            await Task.WhenAll(
                InitEntityInfoAsync(entities),
                InitCountryNamesAsync(),
                entities.Any(e => "Companies".Equals(e, StringComparison.Ordinal)) ? InitCompanyTypesAsync() : Task.CompletedTask
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// All entityInformation requests run concurrently. ToDictionary throws on a repeated name,
        /// for example if the caller passes "CompanyNotes" itself.
        /// </summary>
        private async Task InitEntityInfoAsync(IEnumerable<string> entities)
        {
            var tasks = entities.Select(ent => GetEntityInformationAsync(ent))
               .Concat(new Task<Info>[] { GetEntityInformationAsync("CompanyNotes") });
            var info = await Task.WhenAll(tasks).ConfigureAwait(false);

            _entityInformation = info.ToDictionary(inf => inf.Name);
        }

        private async Task InitCompanyTypesAsync()
        {
            FieldsResponse metadata = await RetryableRequest<FieldsResponse>("Companies/entityInformation/fields").ConfigureAwait(false);
            // The field name match is case-insensitive. A missing companyType field yields an
            // empty picklist.
            var picklist = metadata.Fields.FirstOrDefault(field => "companyType".Equals(field.Name, StringComparison.OrdinalIgnoreCase));

            var types = picklist?.PicklistValues ?? Enumerable.Empty<PicklistValue>();
            // Each picklist value must be an integer string; int.Parse throws otherwise, and
            // duplicate values make ToDictionary throw.
            _companyTypes = types.ToDictionary(pv => int.Parse(pv.Value, System.Globalization.CultureInfo.InvariantCulture));
            DefaultCompanyTypeId = _companyTypes.FirstOrDefault(kvp => kvp.Value.IsDefaultValue).Key; // or 0 if not found
            // With no entry flagged as default, the first key enumerated becomes the default.
            // First throws when the picklist is empty.
            if (DefaultCompanyTypeId == 0)
            {
                DefaultCompanyTypeId = _companyTypes.Keys.First();
            }

            Logger.Info($"Retrieved {_companyTypes.Count} company types");
        }

        /// <summary>
        /// Sends a GET when body is null, otherwise POSTs body as JSON, passing resource unchanged
        /// to the helper. Only HTTP 500 is retried, exactly once and immediately; any other error,
        /// or a second failure, propagates to the caller.
        /// </summary>
        private async Task<T> RetryableRequest<T>(string resource, object body = null)
        {
            try
            {
                return body == null
                    ? await _http.GetForResultAs<T>(resource).ConfigureAwait(false)
                    : await _http.PostJsonForResultAs<T>(resource, body).ConfigureAwait(false);
            }
            catch (HttpResponseException ex) when (HttpStatusCode.InternalServerError == ex.StatusCode)
            {
                // Resources/query sometimes barfs for the first request of a boot strap.
                string error = ex.Message;

                try
                {
                    // Prefers the first entry of the response's JSON "errors" array for the log.
                    // If parsing fails, the exception message is kept; if the array is absent,
                    // error becomes null.
                    error = (string)JObject.Parse(ex.Content).Value<JArray>("errors")?[0];
                }
                catch { }

                Logger.Error($"Error 500 while {(body == null ? "GET" : "POST")}ing {resource}: {error}. Retrying...");

                return body == null
                    ? await _http.GetForResultAs<T>(resource).ConfigureAwait(false)
                    : await _http.PostJsonForResultAs<T>(resource, body).ConfigureAwait(false);
            }
        }

        private async Task InitCountryNamesAsync()
        {
            // The only condition is an existence filter on Id, and only Country.Fields are
            // requested.
            var search = CreateSearch(new ExistFilter(true) { Field = "Id" }, Country.Fields);
            QueryResponse<Country> answer = await QueryAsync<Country>("Countries/query", search).ConfigureAwait(false);
            // ToDictionary throws if two countries share an Id.
            _countryNames = answer.Items.ToDictionary(c => c.Id, c => c.DisplayName);
            Logger.Info($"Retrieved {_countryNames.Count} country names");
        }

        /// <summary>
        /// Matches Username against the text before '@' of the impersonated user, or of the API
        /// user when none is given. For example, "name@domain" gives "name", and "name" stays
        /// "name" because the appended "@" puts IndexOf at the end.
        /// </summary>
        private async Task InitResourceIdAsync(string impersonateAs)
        {
            var resFilter = new ComparisonFilter<string>() { Field = $"Username", Op = ComparisonOperator.EqualTo, Value = !string.IsNullOrEmpty(impersonateAs) ? impersonateAs.Substring(0, (impersonateAs + "@").IndexOf('@')) : _user.Substring(0, (_user + "@").IndexOf('@')) };
            try
            {
                // Runs before any ImpersonationResourceId header exists, so the search is made as
                // the API user.
                var candidates = await QueryResourcesAsync(resFilter).ConfigureAwait(false);
                if (candidates.Items.Length == 0)
                {
                    // Either user or impersonate user not working.
                    if (!string.IsNullOrEmpty(impersonateAs))
                    {
                        // Give up early, let's not impersonate.
                        Logger.Error("Impersonation resource ('" + resFilter.Value + "') cannot be found. The addin will function without impersonation.");
                        // Falls back to resolving the API user. Passing null keeps the recursion
                        // from re-entering this branch, and Impersonating stays false.
                        await InitResourceIdAsync(null).ConfigureAwait(false);
                        return;
                    }
                    else
                    {
                        Logger.Error("API user resource ('" + resFilter.Value + "') cannot be found. Creating notes (activity actions) will not be available.");
                    }
                }
                else
                {
                    // When several resources share the user name, the first one returned is taken.
                    _myOrImpersonatingResourceId = candidates.Items[0].Id;
                }
            }
            catch (HttpResponseException ex) when (HttpStatusCode.Unauthorized == ex.StatusCode)
            {
                Logger.Error("Not authorized to search resources. The addin will function without impersonation. " +
                    $"Creating notes (activity actions) will not be available. Exception: {ex}");
                // must avoid having a null as Resource ID in Company entities.
            }

            // Zero here means the resource was not found or the search was unauthorized. No header
            // is added, and creates later fill in 0.
            if (0L != _myOrImpersonatingResourceId)
            {
                if (string.IsNullOrEmpty(impersonateAs))
                {
                    Logger.Info($"User resource id: {_myOrImpersonatingResourceId}");
                }
                else
                {
                    Impersonating = true;
                    Logger.Info($"Impersonating resource id: {_myOrImpersonatingResourceId}");
                    // Added after the lookup, so every subsequent request carries the
                    // impersonation header.
                    _http.DefaultRequestHeaders.Add("ImpersonationResourceId", _myOrImpersonatingResourceId.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
            }
        }

        private async Task<Info> GetEntityInformationAsync(string entityName)
        {
            var info = await RetryableRequest<EntityInformationResponse>($"{entityName}/entityInformation").ConfigureAwait(false);
            Logger.Info($"Retrieved {entityName} information");
            return info.Info;
        }

        internal bool CanCreate(string entityNameSingular)
        {
            // The key must equal a loaded Info.Name, or the indexer throws KeyNotFoundException.
            // Any access value other than "None", compared case-insensitively, counts as
            // permitted.
            return !"None".Equals(_entityInformation[entityNameSingular].UserAccessForCreate, StringComparison.OrdinalIgnoreCase);
        }

        internal long? GetCountryId(string name)
        {
            // Linear, case-insensitive search on display name. With no match, FirstOrDefault
            // yields a pair with key 0, which becomes null.
            var kvp = _countryNames.FirstOrDefault(kvp => kvp.Value.Equals(name, StringComparison.OrdinalIgnoreCase));
            return kvp.Key == 0L ? (long?)null : kvp.Key;
        }

        /// <summary>
        /// Returns null for an id not in the loaded country list.
        /// </summary>
        internal string GetCountryName(long id) => _countryNames.TryGetValue(id, out var name) ? name : null;

        internal int ParseCompanyTypeOrDefault(string companyType)
        {
            int id = _companyTypes.FirstOrDefault(kvp => kvp.Value.Label.Equals(companyType, StringComparison.OrdinalIgnoreCase)).Key; // or 0 if not found
            // Label matching is case-insensitive; an unknown or null companyType falls back to
            // DefaultCompanyTypeId.
            if (id == 0)
            {
                id = DefaultCompanyTypeId;
            }

            return id;
        }

        /// <summary>
        /// An unknown id falls back to the default type's label. Company types must have been
        /// loaded for either lookup.
        /// </summary>
        internal string GetCompanyType(int id) => _companyTypes.TryGetValue(id, out PicklistValue value) ? value.Label : _companyTypes[DefaultCompanyTypeId].Label;

        internal async Task<ThresholdInformation> GetThresholdInformationAsync()
        {
            // A plain GET through the retry path; the result is not cached.
            return await RetryableRequest<ThresholdInformation>("ThresholdInformation").ConfigureAwait(false);
        }

        internal async Task<QueryResponse<Company>> QueryCompaniesAsync(Filter filter, IEnumerable<string> wantedFields = null, int? maxRecords = null)
        {
            // Defaults to Company.Fields; a null maxRecords leaves MaxRecords unset in the search
            // body.
            Search body = CreateSearch(filter, wantedFields ?? Company.Fields, maxRecords);
            return await QueryAsync<Company>("Companies/query", body).ConfigureAwait(false);
        }

        internal async Task<QueryResponse<Company>> QueryMoreCompaniesAsync(string nextPageUrl, Filter filter, IEnumerable<string> wantedFields = null, int? maxRecords = null)
        {
            Search body = CreateSearch(filter, wantedFields ?? Company.Fields, maxRecords);
            // nextPageUrl replaces the query path, and a fresh search body is built from the same
            // arguments and posted to it.
            return await RetryableRequest<QueryResponse<Company>>(nextPageUrl, body).ConfigureAwait(false);
        }

        internal async Task<QueryResponse<Contact>> QueryContactsAsync(Filter filter)
        {
            Search body = CreateSearch(filter, Contact.Fields);
            return await QueryAsync<Contact>("Contacts/query", body).ConfigureAwait(false);
        }
        internal async Task<QueryResponse<Contact>> QueryMoreContactsAsync(string nextPageUrl, Filter filter)
        {
            Search body = CreateSearch(filter, Contact.Fields);
            return await RetryableRequest<QueryResponse<Contact>>(nextPageUrl, body).ConfigureAwait(false);
        }

        internal async Task<QueryResponse<Resource>> QueryResourcesAsync(Filter filter)
        {
            Search body = CreateSearch(filter, Resource.Fields);
            return await QueryAsync<Resource>("Resources/query", body).ConfigureAwait(false);
        }
        internal async Task<QueryResponse<Resource>> QueryMoreResourcesAsync(string nextPageUrl, Filter filter)
        {
            Search body = CreateSearch(filter, Resource.Fields);
            return await RetryableRequest<QueryResponse<Resource>>(nextPageUrl, body).ConfigureAwait(false);
        }

        /// <summary>
        /// Wraps the single filter in a one-element array and materializes fields once into an
        /// array.
        /// </summary>
        private static Search CreateSearch(Filter filter, IEnumerable<string> fields, int? maxRecords = null) => new Search
        {
            Filter = new Filter[] { filter },
            IncludeFields = fields.ToArray(),
            MaxRecords = maxRecords
        };

        private async Task<QueryResponse<T>> QueryAsync<T>(string queryPath, Search body) where T : IEntity
        {
            return await RetryableRequest<QueryResponse<T>>(queryPath, body).ConfigureAwait(false);
        }

        internal string /*?*/ GetPopUrl(string entityTypeId, long id, bool edit)
        {
            if ("Resources".Equals(entityTypeId, StringComparison.OrdinalIgnoreCase) && !edit)
            {
                return $"{_myZone.WebUrl}Autotask35/grapevine/Profile.aspx?resourceId={id}";
            }
            else if ("Companies".Equals(entityTypeId, StringComparison.OrdinalIgnoreCase))
            {
                return $"{_myZone.WebUrl}Autotask/AutotaskExtend/AutotaskCommand.aspx?Code={(edit ? "Edit" : "Open")}Account&AccountID={id}";
            }
            else if ("ToDo".Equals(entityTypeId, StringComparison.OrdinalIgnoreCase) && !edit)
            {
                return $"{_myZone.WebUrl}Autotask/AutotaskExtend/AutotaskCommand.aspx?Code=OpenToDo&ToDoID={id}";
            }
            else if ("Contacts".Equals(entityTypeId, StringComparison.OrdinalIgnoreCase))
            {
                return $"{_myZone.WebUrl}Autotask/AutotaskExtend/AutotaskCommand.aspx?Code={(edit ? "Edit" : "Open")}Contact&ContactID={id}";
            }

            throw new NotSupportedException($"Cannot pop '{entityTypeId}' entity '{id}' in {(edit ? "edit" : "view")} mode.");
        }
        #region write ops

        internal async Task<long> CreateContactForCompanyAsync(Contact contact)
        {
            // POSTs to the company's Contacts child collection and returns the response's itemId;
            // the cast fails if itemId is missing.
            var answer = await RetryableRequest<JObject>($"Companies/{contact.CompanyID}/Contacts", contact).ConfigureAwait(false);
            return (long)answer["itemId"];
        }

        internal async Task<long> CreateCompanyAsync(Company company)
        {
            // Mutates the caller's object: a zero owner becomes the resolved resource id, which is
            // itself 0 when resolution failed.
            if (0L == company.OwnerResourceID)
            {
                company.OwnerResourceID = _myOrImpersonatingResourceId;
                // Otherwise, "ValidationError: The following field has a validation error: OwnerResourceID: Resource ID is required. (OwnerResourceID)."
            }
            var answer = await RetryableRequest<JObject>("Companies", company).ConfigureAwait(false);
            return (long)answer["itemId"];
        }

        internal async Task<long?> FindCompanyIdAsync(string companyName)
        {
            // Exact-name match requesting only Id and at most one record. The result is null when
            // nothing matches and the first record otherwise.
            var response = await QueryCompaniesAsync(new ComparisonFilter<string>()
            {
                Field = nameof(Company.CompanyName),
                Op = ComparisonOperator.EqualTo,
                Value = companyName
            }, new[] { nameof(IEntity.Id) }, 1).ConfigureAwait(false);
            return 1 > response.Items.Length ? (long?)null : response.Items[0].Id;
        }

        internal async Task<long> CreateCompanyNoteAsync(CompanyNote note)
        {
            // Same substitution as in CreateCompanyAsync, applied to AssignedResourceID.
            if (0L == note.AssignedResourceID)
            {
                note.AssignedResourceID = _myOrImpersonatingResourceId;
                // Otherwise, "ValidationError: The following field has a validation error: AssignedResourceID: Resource ID is required. (AssignedResourceID)."
            }
            var answer = await RetryableRequest<JObject>($"Companies/{note.CompanyID}/Notes", note).ConfigureAwait(false);
            return (long)answer["itemId"];
        }

        #endregion write ops

        /// <summary>
        /// The _disposedValue flag makes repeated calls harmless. The shared _http is disposed only
        /// when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposedValue)
            {
                if (disposing)
                {
                    _http?.Dispose();
                }

                this._disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Disposes the HttpClient the caller passed in, so it cannot be reused afterwards.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
