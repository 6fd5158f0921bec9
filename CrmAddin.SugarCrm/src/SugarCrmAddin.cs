/*
 * Connects to a SugarCRM site's v11 REST API and exposes its modules as address book record types
 * that can be searched, paged, created, opened in a browser and linked to new call records. Load
 * must run first: it loads settings, gets password-grant tokens when none are stored, builds the
 * authorizing HttpClient, fetches the current user, discovers or upgrades modules, and builds
 * RecordTypes. Later calls read the state Load leaves behind: Settings, _apiClient, _oAuth, _me
 * and _relatedRecordTypes. Queries are JSON filter arrays sent in the query string, and results
 * are paged by offset until the server returns next_offset -1.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.SugarCrm
{
    [CrmAddinDescription(Author = "JD", Description = AddinDescription)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    public sealed partial class SugarCrmAddin
        : CrmAddinBase,
        IDisposable,
        ISearchFeature,
        ICursorFeature,
        IActionFeature,
        IActivityActionFeature,
        IModifyFeature,
        IRelatedDataFeature

    {
        /// <summary>
        /// Shared by the description attribute on the class and by the Description override, so
        /// both report the same text.
        /// </summary>
        private const string AddinDescription = "SugarCRM";

        /// <inheritdoc />
        public override string Description => AddinDescription;

        /// <summary>
        /// Assigned in Load. Module lists, field definitions, the site URL and the token JSON used
        /// by every other member come from here, so it is null before Load runs.
        /// </summary>
        internal SugarCrmSettings Settings { get; private set; }

        /// <summary>
        /// Holds the current tokens and obtains new ones when needed. Its TokensChanged event is
        /// wired to TokensRefreshed, which writes new tokens back into Settings.
        /// </summary>
        private OAuthClient _oAuth;
        private HttpClient _apiClient;
        /// <summary>
        /// Maps a related module name to a RelatedDataRecordType. Load fills it so that every
        /// address book record type, and DoActivityAction, share one instance per name; the "Calls"
        /// entry is always present after Load.
        /// </summary>
        private Dictionary<string, RelatedDataRecordType> _relatedRecordTypes;
        /// <summary>
        /// The current_user object from the "me" endpoint. It supplies the ACLs and language
        /// preference for module discovery, and the id assigned to calls created by
        /// DoActivityAction.
        /// </summary>
        private JObject _me;

        /// <summary>
        /// Given to OAuthClient to decide whether a response means the access token must be
        /// refreshed. A 401 Unauthorized yields true and any other status yields false; an
        /// exception while checking is logged and also yields true.
        /// </summary>
        internal static Task<bool> IsRefreshRequiredAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            try
            {
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    return Task.FromResult(true);
                }
                else
                {
                    return Task.FromResult(false);
                }
            }
            catch (Exception e)
            {
                e.Exception();
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Reads every record of one module in two passes. The first pass pages through the API and
        /// starts a picture download for each record that has one. The second pass awaits those
        /// downloads.
        /// </summary>
        internal async Task<IEnumerable<AddressBookRecord>> GetRecordsAsync(Api.SugarCrmModule module, CancellationToken cancel)
        {
            var records = new List<AddressBookRecord>();
            var query = HttpUtility.ParseQueryString("");
            // Paging starts at offset 0, and each response's next_offset becomes the next
            // request's offset. A next_offset of "-1" ends the loop.
            query["offset"] = "0";
            // Only the module's configured fields are requested, which is exactly what
            // CreateAddressBookRecord reads.
            query["fields"] = string.Join(",", module.Fields.Select(f => f.Field));
            // Ordering by id keeps pages stable while offsets advance.
            query["order_by"] = "id:ASC";
            while (!cancel.IsCancellationRequested && query["offset"] != "-1")
            {
                var responseJson = JObject.Parse(await (await _apiClient.GetAsync($"{module.Name}?{query}", cancel).ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false));
                foreach (var record in (JArray)responseJson["records"])
                {
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }
                    var abr = CreateAddressBookRecord(record as JObject, module);
                    // At this point the image field holds the relative file path set by
                    // CreateAddressBookRecord. Replacing it with the running download task lets
                    // pictures load while the remaining pages are fetched.
                    var pictureField = abr.Fields.FirstOrDefault(f => f.Descriptor.FieldType == FieldType.Image && f.Value != null);
                    if (pictureField != null)
                    {
                        pictureField.Value = GetImageAsync(pictureField.Value.ToString());
                    }
                    records.Add(abr);
                }
                query["offset"] = (string)responseJson["next_offset"];
            }
            // Awaits the downloads started above. If cancellation is seen here, all records
            // collected so far are discarded and an empty sequence is returned. A download that
            // failed leaves null in the field, because GetImageAsync returns null on a non-success
            // status.
            foreach (var abr in records)
            {
                if (cancel.IsCancellationRequested)
                {
                    return Enumerable.Empty<AddressBookRecord>();
                }
                var pictureField = abr.Fields.FirstOrDefault(f => f.Descriptor.FieldType == FieldType.Image && f.Value is Task<RawImage>);
                if (pictureField != null)
                {
                    pictureField.Value = await (pictureField.Value as Task<RawImage>).ConfigureAwait(false);
                }
            }
            return records;
        }

        public override ICrmConfiguration CreateConfiguration() => new SugarCrmConfig(this);

        public SugarCrmAddin(string id)
            : base(id)
        {
        }

        /// <summary>
        /// Falls back to default settings when no storage is given. Tokens are requested here only
        /// when none are stored and a password is present, so a stored password is used once to
        /// obtain tokens.
        /// </summary>
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                Settings = new SugarCrmSettings();
            }
            else
            {
                Settings = await SugarCrmSettings.LoadAsync(storage).ConfigureAwait(false);
            }
            if (string.IsNullOrEmpty(Settings.Tokens) && !string.IsNullOrEmpty(Settings.Password))
            {
                await InitializeTokensAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Obtains tokens with a password grant against the site's v11 token endpoint, using
        /// Settings.Username and Settings.Password. It stores the token JSON in Settings and saves
        /// the settings.
        /// </summary>
        private async Task InitializeTokensAsync()
        {
            var siteUrl = Settings.SiteUrl;
            // Removes a single trailing slash, so that appending "/rest/v11/..." does not produce
            // a double slash. Only one slash is removed.
            if (siteUrl.EndsWith("/", StringComparison.Ordinal))
            {
                siteUrl = siteUrl.Substring(0, siteUrl.Length - 1);
            }
            var spParams = new OAuthParams
            {
                ClientId = "sugar",
                TokenUri = siteUrl + "/rest/v11/oauth2/token",
                ClientSecret = "",
                GrantType = "password",
                CustomParams = new Dictionary<string, string> { { "platform", "crmv" } }
            };
            var spParameters = spParams.CreatePasswordTokenParameters(Settings.Username, Settings.Password);
            var tokens = await OAuthProvider.Default.RequestAccessToken(spParameters, spParams.TokenUri, false, false).ConfigureAwait(true);
            Logger.Trace("Received tokens: " + (tokens?.Json != null));
            // A lowercase "bearer" token type is rewritten to "Bearer" before storing.
            // InitializeClientAsync and TokensRefreshed apply the same rewrite.
            if ("bearer" == tokens.TokenType)
            {
                tokens.Json["token_type"] = "Bearer";
            }
            Settings.Tokens = tokens.Json.ToString();
            // The trimmed site URL is written back to Settings only when an access token was
            // actually returned.
            if (!string.IsNullOrEmpty(tokens?.AccessToken))
            {
                Settings.SiteUrl = siteUrl;
            }
            await Settings.Save().ConfigureAwait(false);
        }

        /// <summary>
        /// Runs only when no modules are stored. It discovers the modules the user can reach and
        /// enables them according to Settings.ModuleNames.
        /// </summary>
        private async Task InitializeModulesAsync()
        {
            try
            {
                var modules = await GetModulesAsync(_apiClient, null).ConfigureAwait(true);
                foreach (var module in modules)
                {
                    // Modules are matched by plural label. For example, ModuleNames ["Contacts"]
                    // enables only the module whose LabelPlural is "Contacts". When ModuleNames is
                    // null, every discovered module is enabled.
                    module.Enabled = Settings.ModuleNames?.Contains(module.LabelPlural) ?? true;
                }
                Settings.Modules = modules.ToArray();
                // Math.Max keeps any higher stored version. Reaching at least 4 makes
                // UpgradeSettingsAsync skip its rediscovery.
                Settings.Version = Math.Max(Settings.Version, 4);
                await Settings.Save().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // A discovery failure is logged and swallowed, so Load continues with whatever
                // Settings.Modules already held.
                e.Exception();
            }
        }

        /// <summary>
        /// Settings below version 4 get their modules rediscovered, reusing the cached _me. Each
        /// module keeps the Enabled flag of the stored module with the same Name. Modules that were
        /// not stored before start disabled. Version is then set to 4 and saved, so this runs only
        /// once.
        /// </summary>
        private async Task UpgradeSettingsAsync()
        {
            if (Settings.Version < 4)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                if (Settings.Version < 4)
                {
                    var modules = await GetModulesAsync(_apiClient, _me).ConfigureAwait(false);
                    foreach (var module in modules)
                    {
                        module.Enabled = Settings.Modules.FirstOrDefault(m => m.Name == module.Name)?.Enabled ?? false;
                    }
                    Settings.Modules = modules.ToArray();
                }
                Settings.Version = 4;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Builds the module list from the current user's module_list and ACLs, the modules' field
        /// metadata and the user's language strings. A module is kept only if it has at least one
        /// phone field and a contact or company name field.
        /// </summary>
        internal static async Task<IEnumerable<Api.SugarCrmModule>> GetModulesAsync(HttpClient client, JObject me = null)
        {
            // Callers that have no cached user object pass only the client, and the object is
            // fetched here.
            me = me ?? await GetMeAsync(client).ConfigureAwait(false);
            var acls = me["acl"];
            // Employees is always added; Union also removes duplicate names. Modules whose ACL
            // access is "no" are dropped. This is a deferred query, so it runs again each time it
            // is enumerated below.
            var moduleList =
                ((JArray)me["module_list"])
                .Select(m => (string)m)
                .Union(new[] { "Employees" })
                .Where(m => acls.SelectToken(m + ".access")?.ToString()?.Equals("no", StringComparison.Ordinal) != true)
                .Select(m =>
                {
                    var moduleAcls = acls[m] as JObject;
                    var name = m;
                    // A module is modifiable unless any one of edit, delete or create is "no".
                    // Missing ACL entries read as null, which is not "no", so they count as
                    // allowed.
                    var canModify = !new[] { (string)moduleAcls?["edit"], (string)moduleAcls?["delete"], (string)moduleAcls?["create"] }.Contains("no");
                    var canView = !"no".Equals((string)moduleAcls?["view"], StringComparison.Ordinal);
                    // Excludes fields whose ACL read is "no". It also excludes default-module
                    // fields that have no Properties, so those names never become fields even when
                    // their type would otherwise qualify.
                    var disallowedFields = (moduleAcls?["fields"] as JObject)
                        ?.Properties()
                        ?.Where(p => p.Value is JObject value && "no".Equals((string)value["read"], StringComparison.Ordinal))
                        ?.Select(p => p.Name)
                        ?.Concat(
                            Api.DefaultModules.All.FirstOrDefault(dm => dm.Name == m)
                                ?.Fields
                                ?.Where(df => df.Properties == null)
                                ?.Select(df => df.Field)
                            ?? Enumerable.Empty<string>())
                        ?? Enumerable.Empty<string>();
                    // A field becomes read-only when either its write or its create ACL is "no".
                    var readOnlyFields = (moduleAcls?["fields"] as JObject)
                        ?.Properties()
                        ?.Where(p =>
                            p.Value is JObject value &&
                            ("no".Equals((string)value["write"], StringComparison.Ordinal) ||
                                "no".Equals((string)value["create"], StringComparison.Ordinal)))
                        ?.Select(p => p.Name)
                        ?? Enumerable.Empty<string>();
                    return new { Name = name, CanModify = canModify, CanView = canView, DisallowedFieldNames = disallowedFields, ReadOnlyFieldNames = readOnlyFields };
                });
            // Fetches metadata for all modules in one request, with the names joined by commas.
            var metadata = await GetMetadataAsync(client, moduleList.Select(m => m.Name)).ConfigureAwait(false);
            // Labels come from the user's preferred language, or "en_US" when none is set.
            var langStrings = await GetLangStringsAsync(client, (string)me.SelectToken("preferences.language") ?? "en_US").ConfigureAwait(false);
            var result = new List<Api.SugarCrmModule>();
            foreach (var module in moduleList)
            {
                // Modules without a fields object in the metadata are skipped.
                if (metadata.SelectToken(module.Name + ".fields") is JObject fieldList)
                {
                    var defaultFields = Api.DefaultModules.All.FirstOrDefault(dm => dm.Name == module.Name)?.Fields ?? Enumerable.Empty<Api.SugarCrmField>();
                    // Keeps fields that are not disallowed and that either have one of the listed
                    // types or appear among the module's default fields.
                    var allFields = fieldList
                        .Properties()
                        ?.Where(p =>
                        {
                            var field = p.Value as JObject;
                            return
                                field != null &&
                                !module.DisallowedFieldNames.Contains((string)field["name"]) &&
                                (
                                    new[] { "phone", "email", "name", "fullname", "image", "url" }.Contains((string)field["type"]) ||
                                    defaultFields.Any(f => f.Field == (string)field["name"])
                                );
                        })
                        .Select(p => p.Value as JObject)
                        ?? Enumerable.Empty<JObject>();
                    // fields is a deferred query. Each Any and Where below runs this selector
                    // again and builds fresh SugarCrmField objects.
                    var fields = allFields.Select(field =>
                    {
                        var fieldType = (string)field["type"];
                        string[] nameParts = null;
                        // For fullname fields the component field names are kept, for example
                        // first_name and last_name. CreateOrGroup searches each part, and Save
                        // splits a name into them.
                        if ("fullname".Equals(fieldType, StringComparison.Ordinal))
                        {
                            nameParts = field["fields"].Values<string>().ToArray();
                        }
                        // Default-field properties take precedence; otherwise properties are
                        // derived from the field type. A field for which neither yields properties
                        // is dropped by the Where below.
                        var props =
                            defaultFields.FirstOrDefault(f => f.Field == (string)field["name"])?.Properties ??
                            Api.SugarCrmField.PropertiesFromFieldType((string)field["type"]);
                        if (props == null)
                        {
                            return null;
                        }
                        // Looks up the field's display label under mod_strings, using the module
                        // name and the field's vname.
                        var newName = (string)langStrings.SelectToken("mod_strings." + module.Name + "." + (string)field["vname"]);
                        // The label is applied only when the properties have no name yet. Anything
                        // from the first colon on is cut, so "Mobile:" becomes "Mobile".
                        if (!string.IsNullOrEmpty(newName) && string.IsNullOrEmpty(props.Name))
                        {
                            if (-1 != newName.IndexOf(':'))
                            {
                                newName = newName.Substring(0, newName.IndexOf(':'));
                            }
                            props.Name = newName;
                            props.Id = newName;
                        }
                        // MaxLength is 0 when the metadata has no len. Fields that are read-only
                        // by ACL, or of type relate, cannot be modified.
                        return new Api.SugarCrmField(nameParts)
                        {
                            Properties = props,
                            Field = (string)field["name"],
                            MaxLength = (int?)field["len"] ?? 0,
                            CanModify =
                                !module.ReadOnlyFieldNames.Contains((string)field["name"]) &&
                                !"relate".Equals(fieldType, StringComparison.Ordinal)
                        };
                    })
                    .Where(f => f != null);
                    // Modules lacking a phone field, or lacking both a contact name and a company
                    // name field, are left out of the result.
                    if (fields.Any(f => f.Properties.FieldType == FieldType.Phone))
                    {
                        if (fields.Any(f => FieldWellKnownName.ContactName == f.Properties.WellKnownName || FieldWellKnownName.CompanyName == f.Properties.WellKnownName))
                        {
                            var moduleToAdd = new Api.SugarCrmModule
                            {
                                Enabled = true,
                                Name = module.Name,
                                LabelPlural = (string)langStrings.SelectToken("app_list_strings.moduleList." + module.Name),
                                LabelSingular = (string)langStrings.SelectToken("app_list_strings.moduleListSingular." + module.Name),
                                CanModify = module.CanModify
                            };
                            // Every email and phone field is kept, but at most one of each other
                            // kind. The order of these Concat calls is the order of module.Fields.
                            moduleToAdd.Fields.AddRange(
                                fields.Where(f => f.Properties.WellKnownName == FieldWellKnownName.Email)
                                    .Concat(fields.Where(f => f.Properties.WellKnownName == FieldWellKnownName.CompanyName).Take(1))
                                    .Concat(fields.Where(f => f.Properties.WellKnownName == FieldWellKnownName.ContactName).Take(1))
                                    .Concat(fields.Where(f => f.Properties.WellKnownName == FieldWellKnownName.Picture).Take(1))
                                    .Concat(fields.Where(f => f.Properties.FieldType == FieldType.Phone))
                                    .Concat(fields.Where(f => f.Properties.WellKnownName == FieldWellKnownName.LastName).Take(1))
                            );
                            result.Add(moduleToAdd);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// "me" is relative, so it resolves under the client's base address. Only the current_user
        /// object of the response is returned.
        /// </summary>
        private static async Task<JObject> GetMeAsync(HttpClient client)
        {
            return (JObject)JObject.Parse(await (await client.GetAsync("me").ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false))["current_user"];
        }

        /// <summary>
        /// Requests module metadata limited to the given modules. It returns the "modules" object,
        /// which is keyed by module name.
        /// </summary>
        private static async Task<JObject> GetMetadataAsync(HttpClient client, IEnumerable<string> modules)
        {
            return
                (JObject)
                JObject.Parse(
                    await (
                        await client.GetAsync("metadata?type_filter=modules&module_filter=" + string.Join(",", modules))
                            .ConfigureAwait(false))
                            .Content.ReadAsStringAsync().ConfigureAwait(false))["modules"];
        }

        /// <summary>
        /// Returns the whole language response. GetModulesAsync reads its mod_strings and
        /// app_list_strings sections.
        /// </summary>
        private static async Task<JObject> GetLangStringsAsync(HttpClient client, string language)
        {
            return JObject.Parse(await (await client.GetAsync("lang/" + language).ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false));
        }

        /// <summary>
        /// Handles TokensChanged by normalizing the token type and persisting the new token JSON.
        /// The next Load's InitializeClientAsync then starts from the refreshed tokens.
        /// </summary>
        private async void TokensRefreshed(object sender, EventArgs e)
        {
            if ("bearer" == _oAuth.Tokens.TokenType)
            {
                _oAuth.Tokens.Json["token_type"] = "Bearer";
            }
            Settings.Tokens = _oAuth.Tokens.Json.ToString();
            await Settings.Save().ConfigureAwait(false);
        }

        /// <summary>
        /// Requires Settings.Tokens to hold token JSON and Settings.SiteUrl to be set. Both come
        /// from InitializeSettingsAsync, so this must run after it.
        /// </summary>
        private async Task InitializeClientAsync()
        {
            var tokens = new OAuthResult(null, JObject.Parse(Settings.Tokens), null);
            // Uses the same client id, token endpoint and extra "platform" parameter as
            // InitializeTokensAsync, so refreshes go to the endpoint that issued the tokens.
            _oAuth = new OAuthClient(this.GetDescription(), this.GetIcons(), IsRefreshRequiredAsync)
            {
                ClientId = "sugar",
                ClientSecret = "",
                TokenEndpoint = new Uri(Settings.SiteUrl + "/rest/v11/oauth2/token"),
                Tokens = tokens,
                ExtraParameters = new[] { new KeyValuePair<string, string>("platform", "crmv") }
            };
            _oAuth.TokensChanged += new EventHandler(TokensRefreshed);
            // The logging handler wraps the inner handler, and AuthorizingHandler wraps both. For
            // each request it asks _oAuth for the access token; for each response it asks whether
            // the request must be retried.
            _apiClient = HttpClientFactory.Default.CreateHttpClient(inner => new AuthorizingHandler(CreateLoggingHttpHandler(inner),
                (resp, ct) => _oAuth.RetryRequired(resp, ct),
                ct => _oAuth.GetAccessTokenAsync(ct),
                "Bearer"));
            // The trailing slash matters: relative paths such as "me" or "Contacts/..." resolve
            // beneath "/rest/v11/" instead of replacing its last segment.
            _apiClient.BaseAddress = new Uri(Settings.SiteUrl + "/rest/v11/");
            if ("bearer" == _oAuth.Tokens.TokenType)
            {
                _oAuth.Tokens.Json["token_type"] = "Bearer";
            }
            // Fetching the user here also makes the first authorized request, and _me is needed by
            // UpgradeSettingsAsync and DoActivityAction.
            _me = await GetMeAsync(_apiClient).ConfigureAwait(false);
        }

        /// <summary>
        /// The order is required. Settings supply the tokens and URL for the client, the client is
        /// needed for module discovery and upgrade, and RecordTypes are built from the final
        /// Settings.Modules.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await InitializeClientAsync().ConfigureAwait(false);
            // Module discovery runs only when no modules are stored; stored modules are reused as
            // they are.
            if ((Settings.Modules?.Length ?? 0) == 0)
            {
                await InitializeModulesAsync().ConfigureAwait(false);
            }
            await UpgradeSettingsAsync().ConfigureAwait(false);
            // "Calls" is inserted first, because DoActivityAction indexes this dictionary by
            // "Calls".
            _relatedRecordTypes = new Dictionary<string, RelatedDataRecordType>
            {
                {
                    "Calls",
                    new RelatedDataRecordType(this, Api.DefaultRelatedModules.Calls.Name, Api.DefaultRelatedModules.Calls.LabelPlural, Api.DefaultRelatedModules.Calls.RelationKind)
                }
            };
            // add address book record types from settings
            RecordTypes = Settings.Modules.Select(m => new AddressBookRecordType(this, m.Name, m.LabelSingular, m.CanModify, false, Api.DefaultRelatedModules.AllRelatedModules.Select(rm =>
            {
                // The Opportunities related type is attached only to the Accounts record type.
                // Nulls returned here are filtered out below.
                if (rm.Name == "Opportunities" && m.Name != "Accounts")
                {
                    return null;
                }
                return _relatedRecordTypes.GetOrAdd(rm.Name, () => new RelatedDataRecordType(this, rm.Name, rm.LabelPlural, rm.RelationKind));
            }).Where(rdrt => rdrt != null).ToArray(), false));
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Searches enabled modules in Settings order until search.Count matching records are
        /// collected. Offset counts matching records across all modules. For example, with Offset 2
        /// and Count 3, the first two matches are skipped and the next three are returned.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(IXRIRIX.Common.Core.SearchParameters search)
        {
            if (search == null)
            {
                return Array.Empty<AddressBookRecord>();
            }
            var results = new List<AddressBookRecord>();
            var skipped = 0;
            foreach (var module in Settings.Modules.Where(m => m.Enabled))
            {
                var query = HttpUtility.ParseQueryString("");
                // The server-side filter narrows candidates. Each record is then checked again
                // against the search's phone numbers before it counts toward Offset or Count.
                query["filter"] = CreateFilters(search, module);
                query["offset"] = "0";
                query["fields"] = string.Join(",", module.Fields.Select(f => f.Field));
                query["order_by"] = "id:ASC";
                // Stops paging this module once enough results exist or when the server reports
                // the last page.
                while (results.Count < search.Count && query["offset"] != "-1")
                {
                    var responseString = await _apiClient.GetStringAsync($"{module.Name}?{query}").ConfigureAwait(false);
                    var responseJson = JObject.Parse(responseString);
                    var records = responseJson["records"];
                    foreach (var record in records)
                    {
                        var abr = CreateAddressBookRecord(record as JObject, module);
                        if (abr.PhoneNumbersMatchSearchParameters(search))
                        {
                            if (skipped < search.Offset)
                            {
                                skipped++;
                            }
                            else
                            {
                                // Pictures are downloaded only when requested. Otherwise the image
                                // field keeps the relative file path set by
                                // CreateAddressBookRecord.
                                if (search.WithPictures)
                                {
                                    var pictureField = abr.Fields.FirstOrDefault(f => f.Descriptor.FieldType == FieldType.Image && f.Value != null);
                                    if (pictureField != null)
                                    {
                                        pictureField.Value = GetImageAsync(pictureField.Value.ToString());
                                    }
                                }
                                results.Add(abr);
                                if (results.Count >= search.Count)
                                {
                                    // This only leaves the record loop; the outer while loop then
                                    // sees that Count is reached and stops.
                                    break;
                                }
                            }
                        }
                    }
                    query["offset"] = (string)responseJson["next_offset"];
                }
                if (results.Count >= search.Count)
                {
                    break;
                }
            }
            // Awaits the picture downloads started while paging, so every returned record holds a
            // RawImage or null instead of a task.
            foreach (var abr in results)
            {
                var pictureField = abr.Fields.FirstOrDefault(f => f.Value is Task<RawImage>);
                if (pictureField != null)
                {
                    pictureField.Value = await (pictureField.Value as Task<RawImage>).ConfigureAwait(false);
                }
            }
            return results.ToArray();
        }

        /// <summary>
        /// path is relative to the API base address. On a non-success status the error is logged
        /// and null is returned.
        /// </summary>
        private async Task<RawImage> GetImageAsync(string path)
        {
            var response = await _apiClient.GetAsync(path).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return RawImage.FromStream(await response.Content.ReadAsStreamAsync().ConfigureAwait(false));
            }
            else
            {
                Logger.Error($"Failed to download {path}: {(int)response.StatusCode} {response.ReasonPhrase}");
            }
            return null;
        }

        /// <summary>
        /// Builds one "$or" group of contains conditions. A field with FieldParts contributes one
        /// condition per part. For example, a fullname field with parts first_name and last_name
        /// and the value "ann" yields
        /// {"$or":[{"first_name":{"$contains":"ann"}},{"last_name":{"$contains":"ann"}}]}.
        /// </summary>
        private static JObject CreateOrGroup(IEnumerable<Api.SugarCrmField> fields, string value)
        {
            return new JObject(new JProperty("$or", new JArray(fields.SelectMany(f => f.FieldParts?.Count > 0
                ? f.FieldParts.Select(fp => CreateContainsExpression(fp, value))
                : new[] { CreateContainsExpression(f.Field, value) }))));
        }

        private static JObject CreateContainsExpression(string field, string contains)
        {
            return new JObject(new JProperty(field, new JObject(new JProperty("$contains", contains))));
        }

        /// <summary>
        /// Collects the search criteria the module can support as separate entries of a JSON array,
        /// which goes into the "filter" query parameter. Criteria for which the module has no
        /// matching field are skipped. With no criteria the result is "[]".
        /// </summary>
        private static string CreateFilters(IXRIRIX.Common.Core.SearchParameters search, Api.SugarCrmModule module)
        {
            var filters = new List<JObject>();
            if (!string.IsNullOrEmpty(search.EmailAddress) && module.EmailField != null)
            {
                filters.Add(CreateContainsExpression(module.EmailField.Field, search.EmailAddress));
            }
            if (!string.IsNullOrEmpty(search.Id))
            {
                filters.Add(new JObject(new JProperty("id", search.Id)));
            }
            // Each non-empty name gets its own group across all name fields. For example, Names
            // ["ann", "lee"] yields two "$or" groups.
            if (search.Names?.Any(n => !string.IsNullOrEmpty(n)) == true && module.NameFields.Any())
            {
                foreach (var name in search.Names.Where(n => !string.IsNullOrEmpty(n)))
                {
                    filters.Add(CreateOrGroup(module.NameFields, name));
                }
            }
            // Other search terms are matched only against company name fields, so modules without
            // one ignore them.
            if (search.Others?.Any(o => !string.IsNullOrEmpty(o)) == true)
            {
                if (module.Fields.Any(f => f.Properties.WellKnownName == FieldWellKnownName.CompanyName))
                {
                    foreach (var other in search.Others.Where(o => !string.IsNullOrEmpty(o)))
                    {
                        filters.Add(
                            CreateOrGroup(
                                module.Fields
                                    .Where(f => f.Properties.WellKnownName == FieldWellKnownName.CompanyName),
                                other));
                    }
                }
            }
            if (search.Places?.Any(p => !string.IsNullOrEmpty(p)) == true && module.AddressFields.Any())
            {
                foreach (var place in search.Places.Where(o => !string.IsNullOrEmpty(o)))
                {
                    filters.Add(CreateOrGroup(module.AddressFields, place));
                }
            }
            if (search.TelephoneNumber != null && module.PhoneFields.Any())
            {
                var digits = search.TelephoneNumber.SearchDigits;
                // A "%" is placed between every digit. For example, search digits "0123" become
                // "0%1%2%3" before being used as the contains value for each phone field.
                digits = string.Join("%", digits.AsEnumerable());
                filters.Add(CreateOrGroup(module.PhoneFields, digits));
            }
            return new JArray(filters).ToString(Formatting.None);
        }

        /// <summary>
        /// Turns one API record into an AddressBookRecord, with one field per module field in
        /// module order. Email fields can expand into several entries.
        /// </summary>
        private AddressBookRecord CreateAddressBookRecord(JObject record, Api.SugarCrmModule module)
        {
            var fields = new List<AddressBookField>();
            foreach (var field in module.Fields)
            {
                object value = null;
                switch (field.Properties.FieldType)
                {
                    case FieldType.Email:
                        // The email field is an array of objects. Each email_address becomes its
                        // own field with the same descriptor. When there are none, a single null
                        // field keeps the descriptor present.
                        var emails = record[field.Field]?.Select(f => f["email_address"]?.ToString()) ?? Enumerable.Empty<string>();
                        if (emails.Any())
                        {
                            fields.AddRange(emails.Select(e => new AddressBookField(field.Descriptor, e)));
                        }
                        else
                        {
                            fields.Add(new AddressBookField(field.Descriptor, null));
                        }
                        // continue skips the single add after the switch, which would otherwise
                        // duplicate the email entry.
                        continue;
                    case FieldType.Image:
                        if (!string.IsNullOrEmpty(record[field.Field]?.ToString()))
                        {
                            // An image value becomes the relative download path
                            // "{module}/{id}/file/{field}", which Search and GetRecordsAsync can
                            // replace with the downloaded image. An empty image value leaves null.
                            value = $"{module.Name}/{record["id"]}/file/{field.Field}";
                        }
                        break;
                    default:
                        // Other fields are stored as their JSON text, or null when the record
                        // lacks the property.
                        value = record[field.Field]?.ToString();
                        break;
                }
                fields.Add(new AddressBookField(field.Descriptor, value));
            }
            // The record type is found by module name, because Load created one record type per
            // module using the module name as its id.
            return new AddressBookRecord(FindAddressBookRecordTypeById(module.Name), (string)record["id"], fields.ToArray());
        }

        /// <summary>
        /// Returns false without throwing when the record has no id or the URL cannot be built.
        /// Failures are logged as warnings.
        /// </summary>
        private bool TryGetPopUrl(AddinRecord record, bool editMode, out string popUrl)
        {
            popUrl = null;
            try
            {
                if (record?.Id != null)
                {
                    popUrl = GetPopUrl(record, editMode);
                }
            }
            catch (Exception e)
            {
                Logger.Warning("Failed to get pop url for record with id '" + record?.Id + "': " + e.Message);
            }
            return popUrl != null;
        }

        /// <inheritdoc />
        public AddinAction[] GetActions(AddinRecord record)
        {
            if (record == null)
            {
                return Array.Empty<AddinAction>();
            }

            var result = new List<AddinAction>();
            TryGetPopUrl(record, false, out var showRecordUrl);
            TryGetPopUrl(record, true, out var showRecordInEditModeUrl);
            if (record is AddressBookRecord abr)
            {
                result.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, showRecordUrl) { DisplayText = "Show " + abr.Type.Name, ImageSet = ImageSet.FromResourcesOfCallingAssembly("SugarCrmAddin") });
                result.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, showRecordInEditModeUrl) { DisplayText = "Show " + abr.Type.Name + " in edit mode", ImageSet = ImageSet.FromResourcesOfCallingAssembly("SugarCrmAddin") });
                result.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction) { DisplayText = "Create Call", ImageSet = ImageSet.FromResourcesOfCallingAssembly("SugarCrmCall") });
                result.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction) { DisplayText = "Create and show Call", ImageSet = ImageSet.FromResourcesOfCallingAssembly("SugarCrmCall") });
                result.Add(new AddinAction(record, "CreatePhoneActivityAndEdit", AddinActionKind.CallAction) { DisplayText = "Create and show Call in edit mode", ImageSet = ImageSet.FromResourcesOfCallingAssembly("SugarCrmCall") });
            }
            else if (record is RelatedDataRecord rdr)
            {
                // The label comes from the matching default related module, or falls back to the
                // type id when none matches.
                var moduleLabel = (Api.DefaultRelatedModules.AllRelatedModules.FirstOrDefault(rm => rm.Name == rdr.Type?.Id)?.LabelSingular ?? rdr.Type.Id);
                result.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, showRecordUrl) { DisplayText = "Show " + moduleLabel, ImageSet = rdr.Icon });
                result.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, showRecordInEditModeUrl) { DisplayText = "Show " + moduleLabel + " in edit mode", ImageSet = rdr.Icon });
            }

            return result.ToArray();
        }

        /// <inheritdoc />
        public Task DoAction(AddinAction addinAction)
        {
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record, false);
            }
            else if ("ShowRecordInEditMode".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record, true);
            }
            throw new ArgumentException("Action not supported: " + addinAction.Action);
        }

        /// <inheritdoc />
        public Task ShowRecord(AddinRecord addinRecord, bool showInEditMode = false)
        {
            if (addinRecord == null)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }
            var url = GetPopUrl(addinRecord, showInEditMode);
            Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds the site's hash-route URL from the type id and record id. For example, type
        /// "Contacts", id "42" and editMode true give SiteUrl + "/#Contacts/42/edit".
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord, bool editMode)
        {
            var typeId = ((addinRecord as AddressBookRecord)?.Type.Id) ?? ((addinRecord as RelatedDataRecord)?.Type.Id);
            if (typeId == null)
            {
                throw new NotSupportedException("Cannot show " + addinRecord.GetType().Name);
            }
            var result = Settings.SiteUrl + "/#" + typeId + "/" + addinRecord.Id;
            if (editMode)
            {
                result += "/edit";
            }
            return result;
        }

        /// <inheritdoc />
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            var recordType = FindAddressBookRecordTypeById(typeId);
            var sugarModule = Settings.Modules.First(f => f.Name == recordType.Id);
            return new AddressBookRecord(recordType, null, sugarModule.Fields.Where(f => f.CanModify).Select(f => new AddressBookField(f.Descriptor, null)).ToArray());
        }

        /// <inheritdoc />
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
            {
                throw new ArgumentNullException(nameof(addressBookRecord));
            }
            else if (!string.IsNullOrEmpty(addressBookRecord.Id))
            {
                throw new NotSupportedException("Updating records is not supported");
            }
            var module = Settings.Modules.First(f => f.Name == addressBookRecord.Type.Id);
            var postBody = new JObject();
            RawImage newPicture = null;
            string pictureFieldName = null;
            foreach (var field in addressBookRecord.Fields)
            {
                // Fields are matched to module fields by descriptor. Fields with no match, or that
                // cannot be modified, are ignored, as are null values.
                var moduleField = module.Fields.FirstOrDefault(mf => mf.Descriptor == field.Descriptor);
                if (moduleField != null && moduleField.CanModify)
                {
                    // The picture cannot be part of the POST body. Its upload path needs the new
                    // record's id, so it is kept for SetPictureAsync.
                    if (moduleField.Properties.FieldType == FieldType.Image)
                    {
                        pictureFieldName = moduleField.Field;
                        newPicture = field.Value as RawImage;
                    }
                    else if (field.Value != null)
                    {
                        if (field.Descriptor.FieldType == FieldType.Email)
                        {
                            // All email values go into a single "email" array. For example, two
                            // addresses give [{"email_address":a},{"email_address":b}].
                            var emailArray = postBody.Value<JArray>("email");
                            if (emailArray == null)
                            {
                                emailArray = new JArray();
                                postBody.Add("email", emailArray);
                            }
                            emailArray.Add(new JObject(new JProperty("email_address", JToken.FromObject(field.Value))));
                        }
                        else
                        {
                            if (moduleField.FieldParts?.Count > 0 &&
                                field.Value is string name &&
                                !string.IsNullOrEmpty(name))
                            {
                                // A name is split on spaces into at most three parts, and the
                                // parts are assigned from the end. For example, "A B C" gives
                                // last_name C, first_name B and salutation A; "B C" gives
                                // last_name C and first_name B; a single word fills only
                                // last_name.
                                var splitted = name.Split(new[] { ' ' }, 3);
                                if (moduleField.FieldParts.Contains("last_name"))
                                {
                                    postBody.Add("last_name", splitted[splitted.Length - 1]);
                                }
                                if (splitted.Length > 1 && moduleField.FieldParts.Contains("first_name"))
                                {
                                    postBody.Add("first_name", splitted[splitted.Length - 2]);
                                }
                                if (splitted.Length > 2 && moduleField.FieldParts.Contains("salutation"))
                                {
                                    postBody.Add("salutation", splitted[splitted.Length - 3]);
                                }
                            }
                            else
                            {
                                postBody.Add(moduleField.Field, JToken.FromObject(field.Value));
                            }
                        }
                    }
                }
            }
            // The POST goes to the module's endpoint. Its response is the created record, which is
            // mapped with the same module fields used for reading.
            var responseString = await _apiClient.PostJsonForResultAsString(addressBookRecord.Type.Id, postBody).ConfigureAwait(false);
            var responseRecord = JObject.Parse(responseString);
            var result = CreateAddressBookRecord(responseRecord, module);
            if (!string.IsNullOrEmpty(pictureFieldName) && newPicture != null)
            {
                await SetPictureAsync(module, result.Id, pictureFieldName, newPicture).ConfigureAwait(false);
                // The uploaded image replaces the returned path, so the caller gets the picture
                // without downloading it.
                result.Fields.FirstOrDefault(f => FieldType.Image == f.Descriptor.FieldType).Value = newPicture;
            }
            return result;
        }

        /// <summary>
        /// Uploads the image as multipart form data with a "format" part and a file part. The file
        /// part is named after the picture field and uses the record id as its file name. A failed
        /// upload is logged with the response body instead of throwing.
        /// </summary>
        private async Task SetPictureAsync(Api.SugarCrmModule module, string recordId, string pictureFieldName, RawImage picture)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Post, module.Name + "/" + recordId + "/file/" + pictureFieldName))
            using (var imageBytes = new ByteArrayContent(picture.Buffer))
            using (var multipart = new MultipartFormDataContent())
            using (var format = new StringContent("sugar-html-json"))
            {
                imageBytes.Headers.ContentType = new MediaTypeHeaderValue(picture.MimeType);
                multipart.Add(format, "format");
                multipart.Add(imageBytes, pictureFieldName, recordId);
                request.Content = multipart;
                var response = await _apiClient.SendAsync(request).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    Logger.Error("Failed to write picture: " + response.ReasonPhrase + " - " + (await response.Content.ReadAsStringAsync().ConfigureAwait(false)));
                }
            }
        }

        /// <inheritdoc />
        public Task Delete(AddressBookRecord addressBookRecord)
        {
            // Always throws; deletion is not offered.
            throw new NotSupportedException("Deleting records is not supported");
        }

        /// <inheritdoc />
        public bool SupportsDelta => false;

        /// <inheritdoc />
        public ICursor GetCursor(CursorParameters p) => new SugarCrmCursor(this, p);

        /// <summary>
        /// Creates a held call for the record's module, links the call to the record, and
        /// optionally opens the call page. It returns the call as a RelatedDataRecord of the shared
        /// "Calls" type.
        /// </summary>
        public async Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject activity)
        {
            var abr = (addinAction?.Record as AddressBookRecord) ?? throw new ArgumentException("Address book record is required");
            if (!(activity is CallActivityObject call))
            {
                throw new ArgumentException("Call activity is required");
            }
            // The prefix check accepts CreatePhoneActivity, CreatePhoneActivityAndShow and
            // CreatePhoneActivityAndEdit.
            if (!addinAction.Action.StartsWith("CreatePhoneActivity", StringComparison.Ordinal))
            {
                throw new ArgumentException("Action not supported: " + addinAction.Action);
            }
            var module = Settings.Modules.FirstOrDefault(m => m.Name == abr.Type.Id);
            if (module == null)
            {
                throw new ArgumentException("Cannot create call for " + abr.Type.Name);
            }
            var phone = new
            {
                name = call.Subject,
                status = "Held",
                direction = call.Direction == CallDirection.Incoming ? "Inbound" : (call.Direction == CallDirection.Outgoing ? "Outbound" : null),
                date_start = call.Start,
                date_end = call.Completed ? (DateTimeOffset?)call.Start + call.Duration : null,
                duration_hours = ((int)call.Duration.TotalHours).ToString(CultureInfo.InvariantCulture),
                duration_minutes = Math.Max(1, call.Duration.Minutes).ToString(CultureInfo.InvariantCulture),
                description = call.Description,
                parent_type = module.Name,
                parent_id = abr.Id,
                assigned_user_id = (string)_me["id"]
            };
            // The call is created first, because the link request needs its id.
            var responseString = await _apiClient.PostJsonForResultAsString("Calls", phone).ConfigureAwait(false);
            var responseRecord = JObject.Parse(responseString);
            var callId = (string)responseRecord["id"];
            var callRecord = new RelatedDataRecord(_relatedRecordTypes["Calls"], callId);
            // The link name is the lowercased module name, except that Employees links through
            // "users". The link POST that follows must succeed, or EnsureSuccessStatusCode throws.
            var linkApiName = module.Name.ToLower(System.Globalization.CultureInfo.CurrentCulture);
            if ("Employees".Equals(module.Name, StringComparison.Ordinal))
            {
                linkApiName = "users";
            }
            (await _apiClient.PostAsync($"Calls/{callId}/link/{linkApiName}/{abr.Id}", null).ConfigureAwait(false)).EnsureSuccessStatusCode();
            // AndEdit opens the call in edit mode, and AndShow opens it in view mode.
            if (addinAction.Action == "CreatePhoneActivityAndEdit" || addinAction.Action == "CreatePhoneActivityAndShow")
            {
                await ShowRecord(callRecord, addinAction.Action == "CreatePhoneActivityAndEdit").ConfigureAwait(false);
            }
            return callRecord;
        }

        /// <summary>
        /// Related data for one record, limited to a date window running from 100 months before now
        /// to one month ahead.
        /// </summary>
        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            var sp = new IXRIRIX.Common.Core.RelatedSearchParameters()
            {
                Count = limit,
                Offset = offset,
                StartDate = DateTime.UtcNow.AddMonths(-100),
                EndDate = DateTime.UtcNow.AddMonths(1),
            };
            return await GetRelatedRecordsAsync(record, sp, relatedDataTypes).ConfigureAwait(false);
        }

        /// <summary>
        /// The same related search with no parent record, so SearchRelatedRecordsAsync filters by
        /// email address instead.
        /// </summary>
        public async Task<AddinRecord[]> GetRelatedDataBySearchParameters(IXRIRIX.Common.Core.RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            return await GetRelatedRecordsAsync(null, search, relatedDataTypes).ConfigureAwait(false);
        }

        /// <summary>
        /// Walks the related types in order and applies Offset and Count across their combined
        /// results. For example, with Offset 5 and Count 10, each type is asked for 15 records. If
        /// the first type returns 3, none are kept and skip becomes 2. If the next returns 12,
        /// records 3 to 12 are kept, and the remaining count drops to 0.
        /// </summary>
        private async Task<AddinRecord[]> GetRelatedRecordsAsync(AddinRecord relatedTo, IXRIRIX.Common.Core.RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            var pagedSearch = new IXRIRIX.Common.Core.RelatedSearchParameters()
            {
                StartDate = search.StartDate,
                EmailAddress = search.EmailAddress,
                EndDate = search.EndDate,
                Count = search.Count + search.Offset,
                Offset = 0,
                WithPictures = search.WithPictures
            };
            var skip = search.Offset;
            var records = new List<AddinRecord>();
            foreach (var rdrType in relatedDataTypes)
            {
                try
                {
                    var subResults = await SearchRelatedRecordsAsync(relatedTo, pagedSearch, rdrType).ConfigureAwait(false);
                    // This takes at most Count records from each type's slice, after skipping what
                    // remains of the offset.
                    records.AddRange(subResults.Skip(skip).Take(search.Count));
                    pagedSearch.Count -= subResults.Length;
                    // Each type's results reduce the budget, so once Count plus Offset records
                    // have been seen in total, no further types are queried.
                    if (pagedSearch.Count < 1)
                    {
                        break;
                    }
                    if (skip > subResults.Length)
                    {
                        skip -= subResults.Length;
                    }
                    else
                    {
                        skip = 0;
                    }
                }
                catch (Exception e)
                {
                    Logger.Error($"Failed to get related records of type {rdrType.Id}. Exception: {e}");
                    continue;
                }
            }
            return records.ToArray();
        }

        /// <summary>
        /// Pages one related module with a filter array built from the parent record, or from the
        /// email address. A date-range condition is added when the module has a date field. It
        /// returns at most search.Count records.
        /// </summary>
        private async Task<AddinRecord[]> SearchRelatedRecordsAsync(AddinRecord relatedTo, IXRIRIX.Common.Core.RelatedSearchParameters search, RelatedDataRecordType rdrType)
        {
            var relatedModule = Api.DefaultRelatedModules.AllRelatedModules.FirstOrDefault(m => m.Name == rdrType.Id);
            var filter = new JArray();
            // With a saved address book record, the filter matches its id, and its type when set,
            // using the fields marked as parent id and parent type.
            if (relatedTo is AddressBookRecord abr && !string.IsNullOrEmpty(abr.Id))
            {
                var parentIdField = relatedModule.Fields.FirstOrDefault(f => f.Properties.Id == "RELATED#Parent Id");
                if (!string.IsNullOrEmpty(parentIdField?.Field))
                {
                    filter.Add(new JObject(new JProperty(parentIdField.Field, abr.Id)));
                }
                if (!string.IsNullOrEmpty(abr.Type.Id))
                {
                    var parentTypeField = relatedModule.Fields.FirstOrDefault(f => f.Properties.Id == "RELATED#Parent Type");
                    if (!string.IsNullOrEmpty(parentTypeField?.Field))
                    {
                        filter.Add(new JObject(new JProperty(parentTypeField.Field, abr.Type.Id)));
                    }
                }
            }
            else if (!string.IsNullOrEmpty(search.EmailAddress))
            {
                var emailFields = relatedModule.Fields.Where(f => f.Properties.FieldType == FieldType.Email);
                if (!emailFields.Any())
                {
                    return Array.Empty<AddinRecord>();
                }
                var emailAddressId = await FindEmailAddressIdAsync(search.EmailAddress).ConfigureAwait(false);
                if (string.IsNullOrEmpty(emailAddressId))
                {
                    return Array.Empty<AddinRecord>();
                }
                filter.Add(
                    new JObject(
                        new JProperty(
                            "$or",
                            new JArray(emailFields.SelectMany(f =>
                                new[]
                                {
                            new JObject(new JProperty(f.Field, new JArray(new JObject(new JProperty("email_address_id", emailAddressId))))),
                                })))));
            }
            var dateField = relatedModule.Fields.FirstOrDefault(f => f.Properties.Id == "RELATED#Date")?.Field;
            if (!string.IsNullOrEmpty(dateField))
            {
                // $dateBetween receives the start and end dates of the search as a two-element
                // array.
                filter.Add(new JObject(new JProperty(dateField, new JObject(new JProperty("$dateBetween", new JArray(search.StartDate, search.EndDate))))));
            }
            var query = HttpUtility.ParseQueryString("offset=0");
            query["filter"] = filter.ToString(Formatting.None);
            query["fields"] = string.Join(",", relatedModule.Fields.Select(f => f.Field));
            query["order_by"] = "id:ASC";
            var results = new List<RelatedDataRecord>();
            // Paging uses the same offset and next_offset rule as Search. It stops once enough
            // records exist or next_offset is "-1"; Take then trims any excess from the last page.
            while (results.Count < search.Count && query["offset"] != "-1")
            {
                var responseString = await _apiClient.GetStringAsync($"{relatedModule.Name}?{query}").ConfigureAwait(false);
                var responseJson = JObject.Parse(responseString);
                var records = ((JArray)responseJson["records"]);
                results.AddRange(records.Select(jt => CreateRelatedDataRecord(jt as JObject, relatedModule, rdrType)).Where(rdr => rdr != null));
                query["offset"] = (string)responseJson["next_offset"];
            }
            return results.Take(search.Count).ToArray();
        }

        /// <summary>
        /// Looks up the id of the EmailAddresses record whose address equals the given one, and
        /// uses the first match. It returns null when nothing matches or the request fails;
        /// failures are logged.
        /// </summary>
        private async Task<string> FindEmailAddressIdAsync(string emailAddress)
        {
            try
            {
                var query = HttpUtility.ParseQueryString("");
                query["filter"] = new JArray(new JObject(new JProperty("email_address", emailAddress))).ToString();
                query["fields"] = "id";
                var responseString = await _apiClient.GetStringAsync($"EmailAddresses?{query}").ConfigureAwait(false);
                var responseJson = JObject.Parse(responseString);
                return (string)responseJson.SelectToken("records[0].id");
            }
            catch (Exception e)
            {
                e.Exception();
                return null;
            }
        }

        /// <summary>
        /// The icon is taken from the resource named "SugarCrm" plus the module's singular label.
        /// Date, title and description come from the fields marked with the matching RELATED#
        /// property ids, with defaults when absent.
        /// </summary>
        private static RelatedDataRecord CreateRelatedDataRecord(JObject json, Api.SugarCrmModule relatedModule, RelatedDataRecordType rdrType)
        {
            var icon = IXRIRIX.Common.Graphics.ImageSet.FromResourcesOfCallingAssembly("SugarCrm" + relatedModule.LabelSingular);
            var date = GetJsonPropertyOrDefault(json, relatedModule.Fields.FirstOrDefault(f => f.Properties.Id == "RELATED#Date")?.Field, default(DateTime));
            var title = GetJsonPropertyOrDefault<string>(json, relatedModule.Fields.FirstOrDefault(f => f.Properties.Id == "RELATED#Title")?.Field);
            var description = GetJsonPropertyOrDefault<string>(json, relatedModule.Fields.FirstOrDefault(f => f.Properties.Id == "RELATED#Description")?.Field);
            // Every module field is copied into a dictionary keyed by its property name. Two
            // fields with the same name would make ToDictionary throw.
            return new RelatedDataRecord(rdrType, (string)json["id"], icon, date, title, description, relatedModule.Fields.ToDictionary(f => f.Properties.Name, f => (object)json[f.Field]));
        }

        /// <summary>
        /// Returns the default when the key is null, empty or absent from the JSON object;
        /// otherwise it converts the property value to T.
        /// </summary>
        private static T GetJsonPropertyOrDefault<T>(JObject json, string key, T defaultValue = default(T))
        {
            if (string.IsNullOrEmpty(key) || !json.ContainsKey(key))
            {
                return defaultValue;
            }
            return json.Value<T>(key);
        }
    }
}
