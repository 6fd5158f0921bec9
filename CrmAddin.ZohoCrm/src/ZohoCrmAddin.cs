/*
 * Connects the host to Zoho CRM as an address book, activity target and related-data source. Load
 * must run first: it loads settings, runs browser authorization when no tokens are stored, and
 * builds the OAuth client and the REST client from the stored token's api_domain. It then migrates
 * old settings, reads the organization id and describes each enabled module's fields to build
 * Modules and RecordTypes. Search, record creation, call logging and related-data paging all go
 * through that client, and browser links combine the account server with the organization id.
 * Static helpers run the authorization-code flow and cache the account-server table and icons for
 * the whole process.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ZohoCrm
{
    /// <summary>
    /// These attributes advertise the add-in's abilities. Activities can be created and shown, and
    /// records can be shown. Contacts can be added, but editing is declared unavailable, which
    /// matches Save rejecting records that already have an Id.
    /// </summary>
    [CrmAddinDescription(Author = "Example Dev", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class ZohoCrmAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, ISearchFeature, IModifyFeature, IRelatedDataFeature
    {
        public bool SupportsDelta => false;

        private const string AddinDescription = "Zoho CRM";
        /// <summary>
        /// Shared by all instances and keyed by the name passed to GetImage, so each resource
        /// lookup result is kept for the life of the process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        /// <summary>
        /// Lazily filled by GetAccountServerAsync and shared by all instances. Its "locations"
        /// object maps a location code from the authorization redirect to an account-server base
        /// URL.
        /// </summary>
        private static JObject _accountServers;

        /// <summary>
        /// Set during Load and interpolated after "org" in every URL built by GetPopUrl.
        /// </summary>
        private object _orgId;

        private string _currentAccountServer;

        /// <summary>
        /// Built on the first call to GetRelatedRecordTypes and reused for every module afterwards;
        /// each module receives a filtered or extended copy.
        /// </summary>
        private List<ZohoCrmRelatedDataRecordType> _types;

        public override string Description => AddinDescription;

        /// <summary>
        /// Assigned in InitializeSettingsAsync. The TokensChanged handler writes refreshed tokens
        /// into it and saves it.
        /// </summary>
        internal ZohoCrmSettings Settings
        {
            get;
            private set;
        }

        internal OAuthClient OAuth
        {
            get;
            private set;
        }

        internal RestClient Client
        {
            get;
            private set;
        }

        /// <summary>
        /// Filled by InitializeRecordTypesAsync, so Search and CreateEmptyRecord depend on Load
        /// having completed.
        /// </summary>
        internal ZohoCrmModule[] Modules
        {
            get;
            private set;
        }

        public ZohoCrmAddin(string id) : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration() => new ZohoCrmConfig(this);

        /// <summary>
        /// The order matters. The client needs the Tokens and Location that settings or first-run
        /// authorization provide. The organization id and field descriptions need the client. The
        /// upgrade must precede record-type setup because it fills EnabledModuleNames for version-1
        /// settings.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await InitializeClientAsync().ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            var orgId = await Client.GetOrganizationId().ConfigureAwait(false);
            _orgId = orgId;

            await InitializeRecordTypesAsync().ConfigureAwait(false);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            var settings = await ZohoCrmSettings.LoadAsync(storage).ConfigureAwait(false);

            Settings = settings;

            // AuthorizeAsync writes Tokens, Location and the client credentials into this same
            // settings object, so its return value is not needed here.
            if (string.IsNullOrEmpty(Settings.Tokens))
            {
                // First run
                Logger.Info("Performing first-run authorization...");
                await AuthorizeAsync(Settings).ConfigureAwait(false);
            }
        }

        private async Task InitializeClientAsync()
        {
            // An unknown or missing location falls back to the default account server inside
            // GetAccountServerAsync.
            var accountServer = await GetAccountServerAsync(Settings.Location).ConfigureAwait(false);

            _currentAccountServer = accountServer;

            // Wraps the stored token JSON. Besides the tokens, its api_domain value becomes the
            // REST base address below.
            var token = new OAuthResult(null, JObject.Parse(Settings.Tokens), null);

            // IsRefreshRequiredAsync is handed in as the callback that decides whether a failed
            // response calls for a token refresh. The endpoints, scope and redirect URI match
            // those used by AuthorizeAsync and RequestTokens, so refreshed tokens stay valid for
            // the same grant.
            OAuth = new OAuthClient(this.GetDescription(), this.GetIcons(), IsRefreshRequiredAsync)
            {
                AuthorizationEndpoint = new Uri(accountServer + "/oauth/v2/auth"),
                ClientId = Settings.ClientId ?? "YOUR_ZOHO_CLIENT_ID",
                ClientSecret = Settings.ClientSecret ?? OAuthDetails.GetOldSecret(Settings.Location),
                GrantType = "authorization_code",
                ResponseMethod = OAuthResponseMethod.LocalServer,
                RedirectEndpoint = new Uri("http://localhost/"),
                Scope = "ZohoCRM.settings.fields.READ,ZohoCRM.modules.ALL,ZohoCRM.org.READ,ZohoCRM.coql.READ",
                TokenEndpoint = new Uri(accountServer + "/oauth/v2/token"),
                Tokens = token,
                ExpiresInMilliseconds = false,
                PromptMode = "consent",
                ExtraParameters = new Dictionary<string, string>
                {
                    ["access_type"] = "offline"
                }
            };

            // Persists every token change, so a refreshed access token survives a restart instead
            // of being lost with this instance.
            OAuth.TokensChanged += async (sender, e) =>
            {
                Settings.Tokens = OAuth.Tokens.Json.ToString();
                await Settings.Save().ConfigureAwait(false);
            };

            Client = new RestClient(this, new Uri((string)token.Json["api_domain"]));
        }

        /// <summary>
        /// Returns true for 401 Unauthorized. It also returns true for 400 Bad Request when the
        /// body is JSON whose "code" equals "invalid_token", compared case-insensitively. Any other
        /// response returns false. If inspecting the response throws, for example because it has no
        /// content type, the error is logged and a refresh is requested anyway.
        /// </summary>
        private async Task<bool> IsRefreshRequiredAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            try
            {
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    return true;
                }

                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    if (response.Content.Headers.ContentType.MediaType == "application/json")
                    {
                        var json = JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));

                        if ("invalid_token".Equals((string)json["code"], StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                return true;
            }
        }

        /// <summary>
        /// Only settings below version 2 are touched. Version 1 stores a module list; its enabled
        /// entries are converted to plural names. For example, Leads enabled and Deals disabled
        /// gives EnabledModuleNames ["Leads"]. Version 0 is only stamped as 2. Either way the new
        /// version is saved, so this runs once.
        /// </summary>
        private async Task UpgradeSettingsAsync()
        {
            if (Settings.Version < 2)
            {
                Logger.Info("Upgrading settings");

                if (Settings.Version == 1)
                {
                    var modules = Settings.Modules;

                    Settings.EnabledModuleNames = modules.Where(m => m.Enabled).Select(m => m.PluralName).ToArray();
                }

                Settings.Version = 2;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Describes every enabled module's fields in parallel. Task.WhenAll returns results in
        /// input order, so modules keep the configured order. Each module becomes an address-book
        /// record type carrying its related-data types.
        /// </summary>
        private async Task InitializeRecordTypesAsync()
        {
            var moduleDescriptions = await Task.WhenAll(
                Settings.EnabledModuleNames.Select(m => Client.DescribeFieldsAsync(m))).ConfigureAwait(false);

            var modules = Modules = ZohoCrmModule.BuildModules(moduleDescriptions).ToArray();

            RecordTypes = modules.Select(m => new AddressBookRecordType(this, m.ApiName, m.SingularName, true, false, GetRelatedRecordTypes(this, m), false));
        }

        /// <summary>
        /// The first constructor argument is the type Id that the filters below compare against.
        /// Accounts drop Campaigns and Invited_Events and gain Child_Accounts and Contacts. Leads
        /// drop Deals. Contacts keep all seven shared types and gain Reporting_Contacts. Every
        /// other module gets no related types. The extra types are created anew on each call, while
        /// the shared seven come from the cached list.
        /// </summary>
        internal ZohoCrmRelatedDataRecordType[] GetRelatedRecordTypes(ZohoCrmAddin addin, ZohoCrmModule module)
        {
            if (_types == null)
            {
                _types = new List<ZohoCrmRelatedDataRecordType>
                {
                    // Notes
                    new ZohoCrmRelatedDataRecordType(addin, "Notes", "Notes", "Note", RelatedDataKind.Activity,
                        new[] { "Note_Title", "Note_Content", "Created_Time", "Modified_Time" }, "Modified_Time", "Note_Title", "Note_Content", ""),

                    // Deals
                    new ZohoCrmRelatedDataRecordType(addin, "Deals", "Deals", "Deal", RelatedDataKind.Child,
                        new[] { "Deal_Name", "Closing_Date", "Account_Name", "Stage", "Type", "Contact_Name", "Created_Time", "Modified_Time", "Description" },
                        "Closing_Date", "Deal_Name", "Description", "Potentials"),

                    // Open activities
                    new ZohoCrmRelatedDataRecordType(addin, "Activities", "Activities", "Open Activity", RelatedDataKind.Activity,
                        new[] { "Subject", "Activity_Type", "Description", "Due_Date", "Status", "Priority", "Closed_Time", "Start_DateTime", "End_DateTime", "Participants" },
                        "Due_Date", "Subject", "Description", ""),

                    // Closed activities
                    new ZohoCrmRelatedDataRecordType(addin, "Activities_History", "Activities", "Closed Activity", RelatedDataKind.Activity,
                        new[] { "Subject", "Activity_Type", "Description", "Due_Date", "Status", "Priority", "Closed_Time", "Start_DateTime", "End_DateTime", "Participants" },
                        "Closed_Time", "Subject", "Description", ""),

                    // Events
                    new ZohoCrmRelatedDataRecordType(addin, "Invited_Events", "Events", "Invited Meeting", RelatedDataKind.Activity,
                        new[] { "Event_Title", "Venue", "Start_DateTime", "End_DateTime", "All_day", "Participants", "Description" },
                        "Start_DateTime", "Event_Title", "Description", "Events"),

                    // Email
                    new ZohoCrmRelatedDataRecordType(addin, "Emails", "Emails", "Email", RelatedDataKind.Activity,
                        new[] { "subject", "to", "sent_time", "status", "from" },
                        "sent_time", "subject", "", ""),

                    // Campaigns
                    new ZohoCrmRelatedDataRecordType(addin, "Campaigns", "Campaigns", "Campaign", RelatedDataKind.Child,
                        new[] { "Type", "Campaign_Name", "Status", "Start_Date", "End_Date", "Description" },
                        "Start_Date", "Campaign_Name", "Description", "Campaigns"),
                };
            }

            if (module.ApiName == "Accounts")
            {
                return _types.Where(t => t.Id != "Campaigns" && t.Id != "Invited_Events").Concat(new[]
                {
                    // Child Accounts
                    new ZohoCrmRelatedDataRecordType(addin, "Child_Accounts", "Accounts", "Member Account", RelatedDataKind.Child,
                        new[] { "Modified_Time", "Account_Name", "Description" },
                        "Modified_Time", "Account_Name.name", "Description", "Accounts"),

                    // Contacts
                    new ZohoCrmRelatedDataRecordType(addin, "Contacts", "Contacts", "Contact", RelatedDataKind.Child,
                        new[] { "Modified_Time", "Full_Name", "Account_Name", "Description" },
                        "Modified_Time", "Full_Name", "Description", "Contacts")
                }).ToArray();
            }

            if (module.ApiName == "Leads")
            {
                return _types.Where(t => t.Id != "Deals").ToArray();
            }

            if (module.ApiName == "Contacts")
            {
                return _types.Concat(new[]
                {
                    // Reporting Contacts
                    new ZohoCrmRelatedDataRecordType(addin, "Reporting_Contacts", "Contacts", "Reporting Contact", RelatedDataKind.Child,
                        new[] { "Modified_Time", "Full_Name", "Account_Name", "Description" },
                        "Modified_Time", "Full_Name", "Description", "Contacts")
                }).ToArray();
            }

            return Array.Empty<ZohoCrmRelatedDataRecordType>();
        }

        public override Task Unload() => Task.CompletedTask;

        /// <summary>
        /// A null search yields an empty result. Each module is queried in turn. A failure in one
        /// module is logged and the loop moves on to the next, so one bad module does not fail the
        /// whole search.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters search)
        {
            if (search == null)
            {
                return Array.Empty<AddressBookRecord>();
            }

            var results = new List<AddressBookRecord>();

            foreach (var module in Modules)
            {
                try
                {
                    var query = HttpUtility.ParseQueryString("");
                    query["per_page"] = search.Count.ToString(CultureInfo.InvariantCulture);

                    // A lookup by Id is tried in every module, and a module without a match adds
                    // nothing.
                    if (!string.IsNullOrEmpty(search.Id))
                    {
                        var rec = await Client.GetRecordAsync(module, search.Id).ConfigureAwait(false);

                        if (rec != null)
                        {
                            results.Add(rec);
                        }
                    }
                    else
                    {
                        // Only one criterion is sent per module, in priority order: phone digits
                        // if the module has a phone field, then email if it has an email field,
                        // then free-text words, then criteria built from names and places.
                        if (search.TelephoneNumber != null &&
                            module.Fields.Any(f => f.Descriptor.FieldType == FieldType.Phone))
                        {
                            query["phone"] = search.TelephoneNumber.SearchDigits;
                        }
                        else if (!string.IsNullOrEmpty(search.EmailAddress) &&
                            module.Fields.Any(f => f.Descriptor.FieldType == FieldType.Email))
                        {
                            query["email"] = search.EmailAddress;
                        }
                        else if (search.Others?.Length > 0)
                        {
                            query["word"] = string.Join(" ", search.Others);
                        }
                        else
                        {
                            query["criteria"] = module.GetSearchCriteria(search.Names, search.Places);
                        }

                        // per_page is always present, so a count of one or less means no criterion
                        // key was added for this module.
                        if (query.Count <= 1)
                        {
                            Logger.Error("No relevant searchable fields in " + module.PluralName);
                            continue;
                        }

                        results.AddRange(await Client.SearchRecordsAsync(module, query).ConfigureAwait(false));
                    }

                    // No need to query any more modules if we have enough results
                    if (results.Count > (search.Count + search.Offset))
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error($"Search {module.PluralName} failed. Trying next module. Exception: {ex}");
                }
            }

            // The sort by type id and then record id makes paging stable across calls. The query
            // is deferred, but it yields the same record objects each time, so pictures set during
            // WhenAll remain on the records that ToArray returns.
            var wantedResults = results.OrderBy(r => r.Type.Id).ThenBy(r => r.Id).Skip(search.Offset).Take(search.Count);

            if (search.WithPictures)
            {
                await
                    Task.WhenAll(
                        wantedResults.Select(async rec =>
                        {
                            await SetPicture(rec).ConfigureAwait(false);
                        })).ConfigureAwait(false);
            }

            return wantedResults.ToArray();
        }

        /// <summary>
        /// Only a picture field that already has a value is filled, so that value acts as the
        /// marker that a picture exists. A failed download is logged and the value cleared, leaving
        /// the record without a picture instead of failing the search.
        /// </summary>
        internal async Task SetPicture(AddressBookRecord record)
        {
            var pictureField = record.Fields.FirstOrDefault(f => f.Descriptor.WellKnownName == FieldWellKnownName.Picture);

            if (pictureField?.Value != null)
            {
                try
                {
                    pictureField.Value = await Client.GetPictureAsync(record.Type.Id, record.Id).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                    pictureField.Value = null;
                }
            }
        }

        /// <summary>
        /// A null record gives no actions. Address-book records get show and edit actions, which
        /// carry no URL while the record is unsaved, plus three call-logging actions that
        /// DoActivityAction handles. Activity records get show and edit. Related-data records get
        /// an action only when GetPopUrl yields a URL.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();

            if (record != null)
            {
                if (record is AddressBookRecord abr)
                {
                    actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, string.IsNullOrEmpty(abr.Id) ? null : GetPopUrl(abr, false))
                    {
                        DisplayText = "Show " + abr.Type.Name,
                        ImageSet = GetImage(abr.Type.Name)
                    });
                    actions.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, string.IsNullOrEmpty(abr.Id) ? null : GetPopUrl(abr, true))
                    {
                        DisplayText = "Show " + abr.Type.Name + " in edit mode",
                        ImageSet = GetImage(abr.Type.Name)
                    });
                    actions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null)
                    {
                        DisplayText = "Create Call Activity",
                        ImageSet = GetImage("Call")
                    });
                    actions.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, null)
                    {
                        DisplayText = "Create and show Call Activity",
                        ImageSet = GetImage("Call")
                    });
                    actions.Add(new AddinAction(record, "CreatePhoneActivityAndEdit", AddinActionKind.CallAction, null)
                    {
                        DisplayText = "Create and show Call Activity in edit mode",
                        ImageSet = GetImage("Call")
                    });
                }
                else if (record is ActivityRecord)
                {
                    actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, string.IsNullOrEmpty(record.Id) ? null : GetPopUrl(record, false))
                    {
                        DisplayText = "Show Call Activity",
                        ImageSet = GetImage("Call")
                    });
                    actions.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, string.IsNullOrEmpty(record.Id) ? null : GetPopUrl(record, true)) { DisplayText = "Show Call Activity in edit mode", ImageSet = GetImage("Call") });
                }
                else if (record is RelatedDataRecord rdr)
                {
                    var url = GetPopUrl(rdr, false);
                    if (!string.IsNullOrEmpty(url))
                    {
                        actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, url)
                        {
                            DisplayText = "Show " + rdr.Type.Name,
                            ImageSet = rdr.Icon
                        });
                    }

                    var editUrl = GetPopUrl(rdr, true);
                    if (!string.IsNullOrEmpty(editUrl))
                    {
                        actions.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, editUrl)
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
        /// Only the two show actions are handled here, matched ordinally. Call-logging and any
        /// other actions throw.
        /// </summary>
        public Task DoAction(AddinAction addinAction)
        {
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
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
        /// Opens the record in the default browser at the URL built by GetPopUrl.
        /// </summary>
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

        private string GetPopUrl(AddinRecord addinRecord, bool editMode)
        {
            var baseUrl = $"https://crm.{_currentAccountServer.Substring(_currentAccountServer.IndexOf('.') + 1)}/crm/org{_orgId}";

            var id = addinRecord.Id;

            string prefix;

            if (addinRecord is AddressBookRecord ar)
            {
                prefix = ar.Type.Id + "/";
            }
            else if (addinRecord is ActivityRecord)
            {
                prefix = "Calls/";
            }
            else if (addinRecord is RelatedDataRecord rdr)
            {
                prefix = "";
                if (!rdr.Id.Contains("/"))
                {
                    return null;
                }
            }
            else
            {
                Logger.Error("Can only show Address Book Records, Activities, or Related Data Records. Given: " + addinRecord.GetType().FullName);
                return null;
            }

            if (editMode)
            {
                id += "/edit";
            }

            return $"{baseUrl}/tab/{prefix}{id}";
        }

        /// <summary>
        /// Module and record type are both matched case-insensitively. The new record has a null Id
        /// and null field values, so Save will treat it as an insert.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            var module = Modules.FirstOrDefault(m => m.ApiName.Equals(typeId, StringComparison.OrdinalIgnoreCase));

            return new AddressBookRecord(RecordTypes.First(rt => rt.Id.Equals(typeId, StringComparison.OrdinalIgnoreCase)), null,
                module.Fields.Select(f => new AddressBookField(f.Descriptor, null)).ToArray());
        }

        /// <summary>
        /// Only inserts are supported: a record with a non-empty Id already exists in the CRM and
        /// is rejected.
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

            return await Client.InsertAsync(addressBookRecord).ConfigureAwait(false);
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException("Deleting records is not supported");
        }

        public ICursor GetCursor(CursorParameters p) => new ZohoCrmCursor(this, p);

        /// <summary>
        /// Requires an action starting with "CreatePhoneActivity", a call activity and an
        /// address-book record; anything else throws before a request is made.
        /// </summary>
        public async Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject activity)
        {
            if (!(addinAction?.Action?.StartsWith("CreatePhoneActivity", StringComparison.Ordinal) ?? false))
            {
                throw new NotImplementedException("Action not supported: " + addinAction?.Action);
            }

            if (!(activity is CallActivityObject callActivity))
            {
                throw new ArgumentException("Expected a CallActivityObject", nameof(activity));
            }

            if (!(addinAction.Record is AddressBookRecord abr))
            {
                throw new ArgumentException("Expected an AddressBookRecord", nameof(addinAction));
            }

            // The duration is written as whole minutes, a colon and seconds without padding: 125
            // seconds gives "2:5". An explicit call direction wins; otherwise a Called cause means
            // Outbound and anything else means Inbound. A Contacts record is linked through WhoId,
            // and any other module through WhatId.
            var call = new CallActivity
            {
                Subject = callActivity.Subject,
                Description = callActivity.Description,
                CallDuration = callActivity.Duration is TimeSpan d ? $"{(int)d.TotalMinutes}:{d.Seconds}" : null,
                CallDurationInSeconds = (int)(callActivity.Duration as TimeSpan?)?.TotalSeconds,
                CallStartTime = callActivity.Start.ToLocalTime().ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture),
                CallType = callActivity.Direction == CallDirection.Incoming ? "Inbound" : (callActivity.Direction == CallDirection.Outgoing ? "Outbound" : (callActivity.CausesActivity == CausesActivityContact.Called ? "Outbound" : "Inbound")),
                Module = abr.Type.Id,
                WhatId = abr.Type.Id.Equals("Contacts", StringComparison.Ordinal) ? null : new ZohoId { Id = abr.Id },
                WhoId = !abr.Type.Id.Equals("Contacts", StringComparison.Ordinal) ? null : new ZohoId { Id = abr.Id }
            };

            var response = await Client.AddActivityAsync(call).ConfigureAwait(false);

            // Any item with status "error" aborts the operation: the full response is logged and
            // the item's message is thrown.
            foreach (var item in (JArray)response["data"])
            {
                if ("error".Equals((string)item["status"], StringComparison.Ordinal))
                {
                    Logger.Error("Create call activity failed: " + response);
                    throw new ArgumentException((string)item["message"]);
                }
            }

            // The new activity's id is read from the first data item, so the returned record and
            // any show link point at that call.
            var ar = new ActivityRecord(this, (string)response.SelectToken("data[0].details.id"));

            // AndShow opens the call in view mode and AndEdit opens it in edit mode; the plain
            // action only returns the record.
            if (addinAction.Action == "CreatePhoneActivityAndEdit" || addinAction.Action == "CreatePhoneActivityAndShow")
            {
                await ShowRecord(ar, addinAction.Action == "CreatePhoneActivityAndEdit").ConfigureAwait(false);
            }

            return ar;
        }

        /// <summary>
        /// Unsaved or non-address-book records return an empty array. The foreach casts each
        /// requested type, so every entry must be a ZohoCrmRelatedDataRecordType. Errors are logged
        /// and rethrown.
        /// </summary>
        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            try
            {
                var result = new List<AddinRecord>();

                if (!(record is AddressBookRecord abr) || string.IsNullOrEmpty(abr.Id))
                {
                    return result.ToArray();
                }

                // Asks each type for up to offset+limit records and decreases the remaining count
                // by what came back. Example: offset 5, limit 10 gives 15. Notes returns 8,
                // leaving 7. Deals returns 9, of which 7 are kept, and the loop stops. The 15
                // collected records are then paged to the last 10.
                var count = offset + limit;

                foreach (ZohoCrmRelatedDataRecordType rdrType in relatedDataTypes)
                {
                    var response = await Client.GetRelatedRecordsAsync(abr.Type.Id, abr.Id, rdrType.RelatedApiName, rdrType.Fields, count).ConfigureAwait(false);

                    var records = response.Select(j => rdrType.GetRdr(j)).ToArray();

                    result.AddRange(records.Take(count));

                    count -= records.Length;

                    if (count <= 0)
                    {
                        break;
                    }
                }

                return result.Skip(offset).Take(limit).ToArray();
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                throw;
            }
        }

        /// <summary>
        /// Always returns an empty array with a warning, whatever the parameters.
        /// </summary>
        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            Logger.Warning("The Zoho CRM addin does not support searching for related data records by email address.");
            return Task.FromResult(Array.Empty<AddinRecord>());
        }

        /// <summary>
        /// Runs the browser authorization-code flow. Stored client credentials take precedence over
        /// the branding ones. A random GUID state is sent and must come back unchanged. A missing
        /// redirect URI counts as cancellation.
        /// </summary>
        internal static async Task<OAuthResult> AuthorizeAsync(ZohoCrmSettings settings)
        {
            var clientId = settings.ClientId ?? OAuthDetails.BrandingClientId;
            var clientSecret = settings.ClientSecret ?? OAuthDetails.BrandingClientSecret;

            var state = Guid.NewGuid().ToString();
            var accountServer = await GetAccountServerAsync(settings.Location).ConfigureAwait(false);
            var parameters = new OAuthParams
            {
                AuthorizeUri = accountServer + "/oauth/v2/auth",
                ClientId = clientId,
                ResponseType = "code",
                Scope = "ZohoCRM.settings.fields.READ,ZohoCRM.modules.ALL,ZohoCRM.org.READ,ZohoCRM.coql.READ",
                RedirectUri = "http://localhost/",
                State = state,
                ExchangeCodeForToken = false,
                CustomParams = new Dictionary<string, string>
                {
                    ["access_type"] = "offline",
                    ["prompt"] = "consent"
                }
            };

            var result = await OAuthProvider.Default
                .PerformOAuth(AddinDescription, GetImage("Addin"), parameters, OAuthResponseMethod.LocalServer).ConfigureAwait(true);

            if (result?.Uri == null)
            {
                throw new OperationCanceledException();
            }

            var query = HttpUtility.ParseQueryString(result.Uri.Query);

            // Uses error_description when it is present. Otherwise the error code is shown with
            // underscores turned into spaces, so "access_denied" becomes "access denied", passed
            // through AddSuffix with ".".
            if (!string.IsNullOrEmpty(query["error"]))
            {
                var message = query["error_description"];

                if (string.IsNullOrEmpty(message))
                {
                    message = query["error"].Replace('_', ' ');
                }

                throw new UserFriendlyException(message.AddSuffix("."));
            }

            if (state != query["state"])
            {
                throw new UserFriendlyException("Incorrect state.");
            }

            // The location comes from the redirect and is stored before the token request, because
            // RequestTokens resolves its token endpoint from settings.Location. The account server
            // used above for the authorize URL came from the earlier location.
            settings.Location = query["location"];
            settings.ClientId = clientId;
            settings.ClientSecret = clientSecret;

            var tokens = await RequestTokens(settings, query["code"]).ConfigureAwait(true);
            settings.Tokens = tokens.Json.ToString(Formatting.None);

            // Settings without storage are only updated in memory.
            if (settings.Storage != null)
            {
                await settings.Save().ConfigureAwait(false);
            }

            return tokens;
        }

        internal static async Task<string> GetAccountServerAsync(string location)
        {
            if (_accountServers == null)
            {
                _accountServers = await RestClient.GetServersAsync().ConfigureAwait(false);
            }

            return ((string)_accountServers?["locations"]?[location]) ?? "https://accounts.zoho.com";
        }

        /// <summary>
        /// Exchanges an authorization code at the token endpoint of the settings' location. Only
        /// whether tokens arrived is logged, never the token values.
        /// </summary>
        internal static async Task<OAuthResult> RequestTokens(ZohoCrmSettings settings, string code)
        {
            var accountServer = await GetAccountServerAsync(settings.Location).ConfigureAwait(false);
            var parameters = new OAuthParams
            {
                RedirectUri = "http://localhost/",
                TokenUri = accountServer + "/oauth/v2/token",
                ClientId = settings.ClientId,
                ClientSecret = settings.ClientSecret,
                GrantType = "authorization_code"
            };

            var request = parameters.CreateExchangeTokenParameters(code);

            var result = await OAuthProvider.Default.RequestAccessToken(request, parameters.TokenUri, false).ConfigureAwait(false);

            Logger.Trace("Received tokens: " + (result?.Json != null ? "yes" : "none"));

            return result;
        }

        /// <summary>
        /// Reads the refresh token from the stored token JSON and requests new tokens from the
        /// location's token endpoint.
        /// </summary>
        internal static async Task<OAuthResult> RefreshTokens(ZohoCrmSettings settings)
        {
            var accountServer = await GetAccountServerAsync(settings.Location).ConfigureAwait(false);
            var parameters = new OAuthParams
            {
                TokenUri = accountServer + "/oauth/v2/token",
                ClientId = settings.ClientId,
                ClientSecret = settings.ClientSecret,
                RedirectUri = "http://localhost/"
            };

            var token = new OAuthResult(null, JObject.Parse(settings.Tokens), null);

            return await OAuthProvider.Default.RequestRefreshToken(parameters, token.RefreshToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Backslash-escapes the separators used in search criteria: "Smith, (Jr)" becomes "Smith\,
        /// \(Jr\)".
        /// </summary>
        internal static string EscapeCriteriaValue(string unescaped)
        {
            return unescaped.Replace(",", "\\,").Replace("(", "\\(").Replace(")", "\\)");
        }

        /// <summary>
        /// Looks up resources named "ZohoCrm" plus the type. The generic add-in image is used only
        /// when that lookup returns a set whose image list is empty.
        /// </summary>
        internal static ImageSet GetImage(string type)
        {
            // Try add-in specific image first, then generic addin image
            return _cachedImages.GetOrAdd(type, key =>
            {
                var set = ImageSet.FromResourcesOfCallingAssembly("ZohoCrm" + key);
                return set?.Images?.Any() == false ? ImageSet.FromResourcesOfCallingAssembly(nameof(ZohoCrmAddin)) : set;
            });
        }
    }
}
