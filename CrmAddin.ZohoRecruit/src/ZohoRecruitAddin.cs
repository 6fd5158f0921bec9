/*
 * Connects the host's CRM add-in framework to a recruiting service's REST API. It loads settings
 * and OAuth tokens from storage, builds an authenticated RestClient, and reads the organization
 * and the field layout of each enabled module. After that it answers searches, related-data
 * queries, record inserts and call-activity creation through that client. Load must run first,
 * because Settings, Client, Modules, RecordTypes, _org and _currentAccountServer are all set there
 * and later methods read them. Browser links are built from the account server host and the
 * organization id, and Show actions are offered only when their link can be built.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ZohoRecruit
{
    /// <summary>
    /// Declares that contacts can be added but not edited, and that activities can be created and
    /// shown and records shown; Save and Delete below reject updates and deletions to match.
    /// </summary>
    [CrmAddinDescription(Author = "XYZ", Description = AddinDescription)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    public sealed class ZohoRecruitAddin : CrmAddinBase, IActionFeature, ICursorFeature, IModifyFeature, IActivityActionFeature, IRelatedDataFeature
    {
        private const string AddinDescription = "Zoho Recruit";
        /// <summary>
        /// Static and keyed by image type name, so repeated requests for the same name reuse the
        /// image set stored first, across all add-in instances.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
        /// <summary>
        /// Account-server map fetched on first use and then kept for the process; its "locations"
        /// object maps a location code to an account server URL.
        /// </summary>
        private static JObject _accountServers;

        /// <summary>
        /// Looks up the image set named after the add-in plus the type, so type "Call" gives
        /// resource name ZohoRecruitCall. When that lookup gives null or an empty image list, the
        /// add-in's general image set is used instead.
        /// </summary>
        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(type, key =>
            {
                var imageSet = ImageSet.FromResourcesOfCallingAssembly($"{nameof(ZohoRecruit)}{key}");
                if (imageSet is null || !imageSet.Images?.Any() == true)
                {
                    imageSet = ImageSet.FromResourcesOfCallingAssembly(nameof(ZohoRecruitAddin));
                }

                return imageSet;
            });
        }

        /// <summary>
        /// Exchanges an authorization code for tokens at the token endpoint of the account server
        /// chosen by settings.Location. The redirect URI must match the one used when the code was
        /// issued, as OAuth requires. Only whether JSON came back is logged, not the tokens.
        /// </summary>
        internal static async Task<OAuthResult> RequestTokens(ZohoRecruitSettings settings, string code)
        {
            var accountServer = await GetAccountServerAsync(settings.Location).ConfigureAwait(false);
            var oauthParams = new OAuthParams
            {
                RedirectUri = "http://localhost/",
                TokenUri = accountServer + "/oauth/v2/token",
                ClientId = settings.ClientId,
                ClientSecret = settings.ClientSecret,
                GrantType = "authorization_code"
            };
            Dictionary<string, string> parameters = oauthParams.CreateExchangeTokenParameters(code);
            OAuthResult tokens = await OAuthProvider.Default.RequestAccessToken(parameters, oauthParams.TokenUri, false, false).ConfigureAwait(false);

            Logger.Trace("Received tokens: " + (tokens?.Json != null), nameof(RequestTokens));
            return tokens;
        }

        internal static async Task<string> GetAccountServerAsync(string location)
        {
            // A null map is fetched again on the next call, so an empty or failed fetch is retried
            // later.
            if (_accountServers == null)
            {
                _accountServers = await RestClient.GetServersAsync().ConfigureAwait(false);
            }

            // A missing map, locations object or location code falls back to the default account
            // server given here, so an unknown code still yields a usable server.
            return (string) _accountServers?["locations"]?[location] ?? "https://accounts.zoho.com";
        }

        /// <summary>
        /// Takes the refresh token from the JSON stored in settings.Tokens and asks the account
        /// server for new tokens; settings.Tokens must hold valid JSON or JObject.Parse throws.
        /// </summary>
        internal static async Task<OAuthResult> RefreshTokens(ZohoRecruitSettings settings)
        {
            var accountServer = await GetAccountServerAsync(settings.Location).ConfigureAwait(false);
            var oauthParams = new OAuthParams
            {
                TokenUri = accountServer + "/oauth/v2/token",
                ClientId = settings.ClientId,
                ClientSecret = settings.ClientSecret,
                RedirectUri = "http://localhost/"
            };
            var oldResult = new OAuthResult(null, JObject.Parse(settings.Tokens), null);
            OAuthResult tokens = await OAuthProvider.Default.RequestRefreshToken(oauthParams, oldResult.RefreshToken).ConfigureAwait(false);

            Logger.Trace("Received refreshed tokens: " + (tokens?.Json != null), nameof(RefreshTokens));
            return tokens;
        }

        /// <summary>
        /// Backslash-escapes commas and parentheses so a value can sit inside a search criteria
        /// expression, e.g. "Smith, (Jr)" becomes "Smith\, \(Jr\)"; a null input throws.
        /// </summary>
        internal static string EscapeCriteriaValue(string unescaped)
        {
            return unescaped.Replace(",", @"\,").Replace("(", @"\(").Replace(")", @"\)");
        }

        public bool SupportsDelta => false;

        public override string Description => AddinDescription;

        internal ZohoRecruitSettings Settings { get; private set; }
        internal OAuthClient OAuth { get; private set; }
        internal RestClient Client { get; private set; }
        /// <summary>
        /// One entry per enabled module name, in the order of EnabledModuleNames, filled by
        /// InitializeRecordTypesAsync; Search walks them in this order.
        /// </summary>
        internal ZohoRecruitModule[] Modules { get; private set; }
        /// <summary>
        /// _org and _currentAccountServer are set during Load and feed GetPopUrl; before Load sets
        /// them, building a link throws, and TryGetPopUrl reports that as no link.
        /// </summary>
        private Org _org;
        private string _currentAccountServer;

        public ZohoRecruitAddin(string id) : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new ZohoRecruitConfig(this);
        }

        /// <summary>
        /// Without storage, a fresh settings object with its defaults is used.
        /// </summary>
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage is null)
            {
                this.Settings = new ZohoRecruitSettings();
                return;
            }
            this.Settings = await ZohoRecruitSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        /// <summary>
        /// Settings below version 2 are lifted to version 2 and saved. From version 1, the plural
        /// names of modules marked enabled are copied into EnabledModuleNames, which
        /// InitializeRecordTypesAsync reads. Example: version 1 with Candidates enabled and
        /// Contacts disabled yields EnabledModuleNames containing only Candidates.
        /// </summary>
        private async Task UpgradeSettingsAsync()
        {
            if (2 > this.Settings.Version)
            {
                Logger.Info("Upgrading settings", nameof(UpgradeSettingsAsync));

                if (this.Settings.Version is 1)
                {
                    this.Settings.Version = 2;
                    var modules = this.Settings.Modules;
                    this.Settings.EnabledModuleNames = modules.Where(m => m.Enabled).Select(m => m.PluralName).ToArray();
                }

                this.Settings.Version = 2;
                await this.Settings.Save().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Requires settings.Tokens to be JSON. The account server found here is kept for building
        /// browser links.
        /// </summary>
        private async Task InitializeClientAsync()
        {
            _currentAccountServer = await GetAccountServerAsync(Settings.Location).ConfigureAwait(false);
            var tokens = new OAuthResult(null, JObject.Parse(this.Settings.Tokens), null);
            // When no client id or secret is configured, the branding values are used.
            // IsRefreshRequiredAsync is handed over as the callback that decides whether a
            // response means the tokens must be refreshed.
            this.OAuth = new OAuthClient(this.GetDescription(), this.GetIcons(), IsRefreshRequiredAsync)
            {
                AuthorizationEndpoint = new Uri(_currentAccountServer + "/oauth/v2/authorize"),
                ClientId = this.Settings.ClientId ?? OAuthDetails.BrandingClientId,
                ClientSecret = this.Settings.ClientSecret ?? OAuthDetails.BrandingClientSecret,
                GrantType = "authorization_code",
                ResponseMethod = OAuthResponseMethod.Query,
                TokenEndpoint = new Uri(_currentAccountServer + "/oauth/v2/token"),
                Tokens = tokens,
                ExpiresInMilliseconds = false
            };
            // Each token change is written back into settings and saved, so a later Load starts
            // from the newest tokens.
            OAuth.TokensChanged += async (sender, e) =>
            {
                this.Settings.Tokens = this.OAuth.Tokens.Json.ToString();
                await this.Settings.Save().ConfigureAwait(false);
            };

            // The API base URL comes from the api_domain returned with the tokens, falling back to
            // the configured location inside GetBaseUrlFromApiDomain.
            this.Client = new RestClient(this, GetBaseUrlFromApiDomain((string) tokens.Json["api_domain"]));
        }

        internal Uri GetBaseUrlFromApiDomain(string apiDomain)
        {
            var gotUri = Uri.TryCreate(apiDomain, UriKind.Absolute, out var uri);
            if (gotUri && uri.Host.StartsWith("www.zohoapis.", StringComparison.OrdinalIgnoreCase))
            {
                return new Uri("https://recruit.zoho." + uri.Host.Substring(13) + "/recruit/v2/");
            }
            return GetBaseUrlFromLocation(this.Settings.Location);
        }

        /// <summary>
        /// The order matters. Settings must exist before the client reads tokens, and the client
        /// must exist before the organization and module fields are fetched. The upgraded
        /// EnabledModuleNames must be in place before record types are built.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await InitializeClientAsync().ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            var org = await Client.GetOrganizationId().ConfigureAwait(false);
            _org = org;

            await InitializeRecordTypesAsync().ConfigureAwait(false);
        }

        private async Task InitializeRecordTypesAsync()
        {
            // Field descriptions for all enabled modules are fetched in parallel; if any request
            // fails, Task.WhenAll rethrows and Load fails with it.
            var modules = await Task.WhenAll(this.Settings.EnabledModuleNames.Select(async moduleName =>
            {
                var fields = await Client.DescribeFieldsAsync(moduleName).ConfigureAwait(false);
                return ZohoRecruitModule.BuildModule(moduleName, fields);
            })).ConfigureAwait(false);

            this.Modules = modules;

            // Each module becomes one record type whose id is the module's API name, which
            // CreateEmptyRecord, Save and GetPopUrl later compare against.
            this.RecordTypes = this.Modules.Select(m => new AddressBookRecordType(this, m.ApiName, m.SingularName, true, false, GetRelatedTypes(m), false));
        }

        /// <summary>
        /// Starts from every related-data type and removes those whose Id is listed for the module.
        /// Modules other than Candidates, Contacts and Clients get no related data. Example: a
        /// Clients record keeps every type except Reviews and Invited_Events.
        /// </summary>
        private RelatedDataRecordType[] GetRelatedTypes(ZohoRecruitModule m)
        {
            string[] unwanted;
            var allTypes = new List<RelatedDataRecordType>
            {
                new ZohoRecruitRelatedNotesType(this),
                new ZohoRecruitRelatedReviewsType(this),
                new ZohoRecruitRelatedJobOpeningsType(this),
                new ZohoRecruitRelatedInvitedEventsType(this),
                new ZohoRecruitRelatedInterviewsType(this),
                new ZohoRecruitRelatedContactsType(this),
                new ZohoRecruitRelatedAttachmentsType(this),
                new ZohoRecruitRelatedTodosType(this),
                new ZohoRecruitRelatedMemberClientsType(this)
            };
            switch (m.ApiName)
            {
                case "Candidates":
                    unwanted = new[] { "Job_Openings", "Contacts", "Child_Clients" };
                    break;
                case "Contacts":
                    unwanted = new[] { "Reviews", "Contacts", "Child_Clients" };
                    break;
                case "Clients":
                    unwanted = new[] { "Reviews", "Invited_Events" };
                    break;
                default:
                    return Array.Empty<RelatedDataRecordType>();
            }
            return allTypes.Where(rdt => !unwanted.Contains(rdt.Id)).ToArray();
        }

        /// <summary>
        /// Asks the OAuth client to refresh on 401, or on 400 with a JSON body whose code is
        /// invalid_token in any letter case.
        /// </summary>
        private async Task<bool> IsRefreshRequiredAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            try
            {
                if (HttpStatusCode.Unauthorized == response.StatusCode)
                {
                    return true;
                }

                if (HttpStatusCode.BadRequest == response.StatusCode && response.Content.Headers.ContentType.MediaType == "application/json")
                {
                    var json = JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                    if ("invalid_token".Equals((string)json["code"], StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                return true;
            }
        }

        /// <summary>
        /// Maps a location code, case-insensitively, to a host suffix. EU and IN use the
        /// lower-cased code itself, AU and CN use "com." plus the code, and anything else,
        /// including null, uses com. Example: "au" gives recruit.zoho.com.au.
        /// </summary>
        internal static Uri GetBaseUrlFromLocation(string location)
        {
            var extension = "com";
            switch (location?.ToUpperInvariant())
            {
                case "EU":
                case "IN":
                    extension = location.ToLowerInvariant();
                    break;
                case "AU":
                case "CN":
                    extension = "com." + location.ToLowerInvariant();
                    break;
            }
            return new Uri("https://recruit.zoho." + extension + "/recruit/v2/");
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Queries each module in turn and gathers matches into one list shared by all modules. It
        /// stops early once more than Count + Offset records are held. A failure in one module is
        /// logged and the next module is tried.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters is null)
            {
                return Array.Empty<AddressBookRecord>();
            }
            var results = new List<AddressBookRecord>();

            // find in all modules
            foreach (var module in this.Modules)
            {
                try
                {
                    // ParseQueryString on an empty string gives an empty, editable query
                    // collection; per_page is set first and asks each request for Count records.
                    var query = System.Web.HttpUtility.ParseQueryString(string.Empty);
                    query["per_page"] = searchParameters.Count.ToString(CultureInfo.InvariantCulture);

                    // An id lookup skips the term search and is tried in each module in turn,
                    // until the early stop is reached.
                    if (!string.IsNullOrEmpty(searchParameters.Id))
                    {
                        var record = await Client.GetRecordAsync(module, searchParameters.Id).ConfigureAwait(false);
                        if (record != null)
                        {
                            results.Add(record);
                        }
                    }
                    else
                    {
                        // Only one search key is used, in this priority: phone if the module has a
                        // phone field, else email if it has an email field, else free words, else
                        // criteria built from names and places.
                        if (searchParameters.TelephoneNumber != null && module.Fields.Any(f => f.Descriptor.FieldType == FieldType.Phone))
                        {
                            query["phone"] = searchParameters.TelephoneNumber.DialString;
                        }
                        else if (!string.IsNullOrEmpty(searchParameters.EmailAddress) && module.Fields.Any(f => f.Descriptor.FieldType == FieldType.Email))
                        {
                            query["email"] = searchParameters.EmailAddress;
                        }
                        else if (searchParameters.Others?.Any() == true)
                        {
                            query["word"] = string.Join(" ", searchParameters.Others);
                        }
                        else
                        {
                            query["criteria"] = module.GetSearchCriteria(searchParameters.Names, searchParameters.Places);
                        }

                        // per_page is always the first key, so a count below two means no second
                        // search key made it into the query, and the module is skipped.
                        if (2 > query.Count)
                        {
                            Logger.Error("No relevant searchable fields in " + module.PluralName, nameof(Search));
                            continue;
                        }
                        results.AddRange(await Client.SearchRecordsAsync(module, query).ConfigureAwait(false));

                        // When the dial-string phone search leaves too few results, the module is
                        // searched again with the E.164 form, unless both forms are equal.
                        // Example: Count 10, Offset 0 and 3 results so far across modules triggers
                        // the second search.
                        if (results.Count < searchParameters.Count + searchParameters.Offset && !string.IsNullOrEmpty(query["phone"]) && query["phone"] != searchParameters.TelephoneNumber.E164)
                        {
                            query["phone"] = searchParameters.TelephoneNumber.E164;
                            results.AddRange(await Client.SearchRecordsAsync(module, query).ConfigureAwait(false));
                        }
                    }

                    // The early stop needs strictly more than Count + Offset records, so reaching
                    // exactly that number still moves on to the next module.
                    if (results.Count > searchParameters.Count + searchParameters.Offset)
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    Logger.Error($"Search {module.PluralName} failed. Trying next module. Exception: {e}", nameof(Search));
                }
            }

            // order according to 'wanted' criteria and apply paging
            var wantedResults = results.OrderBy(r => r.Type.Id).ThenBy(r => r.Id).Skip(searchParameters.Offset).Take(searchParameters.Count);

            if (searchParameters.WithPictures)
            {
                // add the pictures
                await Task.WhenAll(wantedResults.Select(async rec => { await this.SetPicture(rec).ConfigureAwait(false); })).ConfigureAwait(false);
            }

            return wantedResults.ToArray();
        }

        /// <summary>
        /// Only records with a picture field get a request. An empty or missing picture leaves the
        /// field unchanged, while a failed request clears it to null.
        /// </summary>
        internal async Task SetPicture(AddressBookRecord record)
        {
            AddressBookField pictureField = record.Fields.FirstOrDefault(f => f.Descriptor.WellKnownName == FieldWellKnownName.Picture);
            if (pictureField != null)
            {
                try
                {
                    var picture = await this.Client.GetPictureAsync(record.Type.Id, record.Id).ConfigureAwait(false);
                    if (0 < picture?.Buffer?.Length)
                    {
                        pictureField.Value = picture;
                    }
                }
                catch (Exception e)
                {
                    Logger.Exception(e);
                    pictureField.Value = null;
                }
            }
        }

        /// <summary>
        /// Both links are computed first. A record with no Id, an unsupported record kind or a
        /// failed link build yields no Show action of that kind.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord addinRecord)
        {
            var actions = new List<AddinAction>();
            var popIsPossible = TryGetPopUrl(addinRecord, false, out var popUrl);
            var editPopIsPossible = TryGetPopUrl(addinRecord, true, out var editPopUrl);

            if (addinRecord != null)
            {
                if (addinRecord is AddressBookRecord abr)
                {
                    if (popIsPossible)
                    {
                        actions.Add(new AddinAction(addinRecord, nameof(ShowRecord), AddinActionKind.Default, popUrl)
                        {
                            DisplayText = "Show " + abr.Type.Name,
                            ImageSet = GetImage(abr.Type.Name)
                        });
                    }

                    if (editPopIsPossible)
                    {
                        actions.Add(new AddinAction(addinRecord, "ShowRecordInEditMode", AddinActionKind.Default, editPopUrl)
                        {
                            DisplayText = "Show " + abr.Type.Name + " in edit mode",
                            ImageSet = GetImage(abr.Type.Name)
                        });
                    }
                    // Address book records also get three call-activity actions without a URL.
                    // DoActivityAction handles these, not DoAction.
                    actions.Add(new AddinAction(addinRecord, "CreatePhoneActivity", AddinActionKind.CallAction) { DisplayText = "Create Call Activity", ImageSet = GetImage("Call") });
                    actions.Add(new AddinAction(addinRecord, "CreatePhoneActivityAndShow", AddinActionKind.CallAction) { DisplayText = "Create and show Call Activity", ImageSet = GetImage("Call") });
                    actions.Add(new AddinAction(addinRecord, "CreatePhoneActivityAndEdit", AddinActionKind.CallAction) { DisplayText = "Create and show Call Activity in edit mode", ImageSet = GetImage("Call") });
                }
                else if (addinRecord is ActivityRecord)
                {
                    if (popIsPossible)
                    {
                        actions.Add(new AddinAction(addinRecord, nameof(ShowRecord), AddinActionKind.Default, popUrl)
                        {
                            DisplayText = "Show Call Activity",
                            ImageSet = GetImage("Call")
                        });
                    }

                    if (editPopIsPossible)
                    {
                        actions.Add(new AddinAction(addinRecord, "ShowRecordInEditMode", AddinActionKind.Default, editPopUrl)
                        {
                            DisplayText = "Show Call Activity in edit mode",
                            ImageSet = GetImage("Call")
                        });
                    }
                }
                else if (addinRecord is RelatedDataRecord rdr)
                {
                    if (popIsPossible)
                    {
                        // An attachment whose Id is not a ViewAttachment path is returned by
                        // GetPopUrl as the link itself, so its action is labelled as opening a
                        // link.
                        if (rdr.Type.Name == "Attachment" && !rdr.Id.StartsWith("ViewAttachment?"))
                        {
                            actions.Add(new AddinAction(addinRecord, nameof(ShowRecord), AddinActionKind.Default, popUrl)
                            {
                                DisplayText = "Open link",
                                ImageSet = rdr.Icon
                            });
                        }
                        else
                        {
                            actions.Add(new AddinAction(addinRecord, nameof(ShowRecord), AddinActionKind.Default, popUrl)
                            {
                                DisplayText = "Show " + rdr.Type.Name,
                                ImageSet = rdr.Icon
                            });
                        }
                    }

                    if (editPopIsPossible)
                    {
                        actions.Add(new AddinAction(addinRecord, "ShowRecordInEditMode", AddinActionKind.Default, editPopUrl)
                        {
                            DisplayText = "Show " + rdr.Type.Name + " in edit mode",
                            ImageSet = rdr.Icon
                        });
                    }
                }
            }

            return actions.ToArray();
        }

        /// <summary>
        /// Handles only the two show actions by name. The call-activity actions and any other name,
        /// including a null action, throw NotImplementedException.
        /// </summary>
        public Task DoAction(AddinAction addinAction)
        {
            if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }
            if ("ShowRecordInEditMode".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record, true);
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// GetPopUrl throws NotSupportedException for record kinds it does not know and may return
        /// null for related types lacking the requested mode. The URL it gives is handed to the
        /// platform to open in a browser.
        /// </summary>
        public Task ShowRecord(AddinRecord addinRecord, bool showInEditMode = false)
        {
            if (addinRecord is null)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }
            var url = GetPopUrl(addinRecord, showInEditMode);
            Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Turns link-building failures into a logged warning and a false result, so GetActions can
        /// probe both modes without throwing. True means a non-null URL was built.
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
                Logger.Warning("Failed to get pop url for record with id '" + record?.Id + "': " + e.Message, nameof(TryGetPopUrl));
            }

            return popUrl != null;
        }

        private string GetPopUrl(AddinRecord addinRecord, bool editMode)
        {
            // The account server host after its first dot becomes the web host. For an account
            // server accounts.<domain>, the home URL is recruit.<domain> plus /recruit/org and the
            // organization's Zgid.
            var homeUrl = "https://recruit." + this._currentAccountServer.Substring(this._currentAccountServer.IndexOf('.') + 1) + "/recruit/org" + this._org.Zgid;
            var editOrView = editMode ? "EditEntity.do" : "EntityInfo.do";
            if (addinRecord is AddressBookRecord abr)
            {
                return homeUrl + "/" + editOrView + "?module=" + abr.Type.Id + "&id=" + addinRecord.Id;
            }
            if (addinRecord is ActivityRecord)
            {
                return homeUrl + "/" + editOrView + "?module=Calls&id=" + addinRecord.Id;
            }
            // Related types that do not support the requested mode give null, which TryGetPopUrl
            // turns into no action.
            if (addinRecord is RelatedDataRecord rdr && rdr.Type is ZohoRecruitRelatedDataRecordType zrrt)
            {
                if (editMode && !zrrt.SupportsEdit) return null;
                if (!editMode && !zrrt.SupportsShow) return null;
                if (zrrt.Id == "Attachments")
                {
                    // ViewAttachment ids are paths under the home URL; any other attachment id is
                    // used as a complete URL.
                    if (rdr.Id.StartsWith("ViewAttachment?"))
                    {
                        return homeUrl + "/" + rdr.Id;
                    }
                    return rdr.Id;
                }
                // To-do ids already hold the query part, so they are appended after the question
                // mark unchanged.
                if (zrrt.Id.StartsWith("To_Dos")) return homeUrl + "/" + editOrView + "?" + rdr.Id;
                if (zrrt.Id == "Contacts") return homeUrl + "/" + editOrView + "?module=" + zrrt.Id + "&id=" + rdr.Id;
                if (zrrt.Id == "Child_Clients") return homeUrl + "/" + editOrView + "?module=Clients&id=" + rdr.Id;
                // Other related types use their own id both as module and as submodule.
                return homeUrl + "/" + editOrView + "?module=" + zrrt.Id + "&id=" + rdr.Id + "&submodule=" + zrrt.Id;
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds an unsaved record with one empty field per module field. The type id is matched
        /// case-insensitively, and an id matching no record type makes First throw.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            var module = Modules.FirstOrDefault(m => m.ApiName.Equals(typeId, StringComparison.OrdinalIgnoreCase));
            return new AddressBookRecord(RecordTypes.First(rt => rt.Id.Equals(typeId, StringComparison.OrdinalIgnoreCase)), null,
                module.Fields.Select(f => new AddressBookField(f.Descriptor, null)).ToArray());
        }

        /// <summary>
        /// Only inserts new records. A record with an Id is rejected, Clients records need a
        /// company name, and every other type needs a contact name before InsertAsync sends it.
        /// </summary>
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
            {
                throw new ArgumentNullException(nameof(addressBookRecord));
            }
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
            {
                throw new NotSupportedException("Updating records is not supported");
            }
            if (addressBookRecord.Type.Id == "Clients" && string.IsNullOrEmpty(addressBookRecord.CompanyName))
            {
                throw new ArgumentException("Company name is required");
            }
            if (addressBookRecord.Type.Id != "Clients" && string.IsNullOrEmpty(addressBookRecord.ContactName))
            {
                throw new ArgumentException("Last name is required");
            }
            return await Client.InsertAsync(addressBookRecord).ConfigureAwait(false);
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException("Deleting records is not supported");
        }

        public ICursor GetCursor(CursorParameters p)
        {
            return new ZohoRecruitCursor(this, p);
        }

        /// <summary>
        /// Accepts any action whose name starts with CreatePhoneActivity. It needs a call activity
        /// object and an address book record, returns the created activity, and opens it afterwards
        /// for the Show and Edit variants.
        /// </summary>
        public async Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            if (!addinAction?.Action?.StartsWith("CreatePhoneActivity", StringComparison.Ordinal) ?? true)
            {
                throw new NotImplementedException("Action not supported: " + addinAction?.Action);
            }

            var phoneCallActivityObject = call as CallActivityObject;
            if (phoneCallActivityObject is null)
            {
                throw new ArgumentException("Expected a CallActivityObject", nameof(call));
            }

            if (!(addinAction.Record is AddressBookRecord abr))
            {
                throw new ArgumentException("Expected an AddressBookRecord", nameof(addinAction));
            }

            var description = phoneCallActivityObject.Description;

            // Descriptions longer than 120 characters are cut at the last line break found
            // searching back from index 120, or else to 119 characters plus an ellipsis. Example:
            // 200 characters with a line break at index 80 keep the first 80.
            if (description.Length > 120)
            {
                var lastSpace = description.LastIndexOf(Environment.NewLine, 120, StringComparison.Ordinal);
                if (-1 == lastSpace)
                {
                    description = description.Substring(0, 119) + "…";
                }
                else
                {
                    description = description.Substring(0, lastSpace);
                }
            }

            var newActivity = new CallActivity
            {
                Subject = phoneCallActivityObject.Subject,
                Description = description,
                CallDuration = $"{(int) phoneCallActivityObject.Duration.TotalMinutes}:{phoneCallActivityObject.Duration.Seconds}",
                CallDurationInSeconds = (int) phoneCallActivityObject.Duration.TotalSeconds,
                CallStartTime = phoneCallActivityObject.Start.ToLocalTime().ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture),
                CallType = phoneCallActivityObject.Direction == CallDirection.Incoming || phoneCallActivityObject.CausesActivity == CausesActivityContact.Called ? "Inbound" : "Outbound",
                WhatId = "Contacts".Equals(abr.Type.Id, StringComparison.Ordinal) ? (long?) null : Convert.ToInt64(abr.Id, CultureInfo.InvariantCulture),
                WhoId = "Contacts".Equals(abr.Type.Id, StringComparison.Ordinal) ? Convert.ToInt64(abr.Id, CultureInfo.InvariantCulture) : (long?) null,
                Module = abr.Type.Id
            };

            var json = await Client.AddActivityAsync(newActivity).ConfigureAwait(false);
            // Any entry in the response's data array with status "error" is logged with the whole
            // response and raised as an ArgumentException carrying that entry's message.
            foreach (var data in (JArray) json["data"])
            {
                if ("error".Equals((string) data["status"], StringComparison.Ordinal))
                {
                    Logger.Error("Create call activity failed: " + json.ToString(), nameof(DoActivityAction));
                    throw new ArgumentException((string) data["message"]);
                }
            }
            // The new activity's id is read from the first data entry's details.
            var activity = new ActivityRecord(this, (string) json.SelectToken("data[0].details.id"));

            if (addinAction.Action == "CreatePhoneActivityAndEdit" ||
                addinAction.Action == "CreatePhoneActivityAndShow")
            {
                await ShowRecord(activity, addinAction.Action == "CreatePhoneActivityAndEdit").ConfigureAwait(false);
            }

            return activity;
        }

        /// <summary>
        /// Only address book records have related data; anything else gets an empty array.
        /// </summary>
        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            if (!(record is AddressBookRecord abr))
            {
                return Array.Empty<AddinRecord>();
            }
            // Each requested related type is fetched in parallel with offset + limit records, then
            // all are merged, sorted by type id and record id, and paged. Example: offset 10 and
            // limit 5 fetch 15 per type, skip 10 and keep 5.
            var results = (await Task.WhenAll(relatedDataTypes.Select(async rdt =>
            {
                var newIds = await Client.ListRelatedRecordsAsync(abr.Type.Id, abr.Id, rdt.Id, offset + limit);
                // The cast throws InvalidCastException for any related type not derived from
                // ZohoRecruitRelatedDataRecordType.
                var recruitRrt = (ZohoRecruitRelatedDataRecordType)rdt;
                return newIds.Select(j => recruitRrt.GetRelatedDataRecordFromJson(j));
            })).ConfigureAwait(false))
                .SelectMany(r => r)
                .OrderBy(rdr => rdr.Type.Id).ThenBy(rdr => rdr.Id)
                .Skip(offset).Take(limit).ToArray();
            return results;
        }

        /// <summary>
        /// Related data is not looked up by search parameters; every call yields an empty array.
        /// </summary>
        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            return Task.FromResult(Array.Empty<AddinRecord>());
        }
    }
}
