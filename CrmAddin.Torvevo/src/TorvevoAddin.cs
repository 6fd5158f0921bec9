/*
 * Connects the CRM to the host add-in framework: loading settings, building the ApiClient, and
 * offering lead search, browser display of leads and call notes, call logging and lead creation.
 * Load must run before any other member is used, since it sets Settings, ApiClient, the browser
 * URL base and RecordTypes. Searches pass through ApiClient and turn the returned XML into records
 * through Leads. Display actions build back-office URLs from the site's scheme and host, and
 * logged calls come back as NoteRecord objects that link the new activity to its lead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;


namespace CrmAddin.Torvevo
{
    [CrmAddinDescription(
      Author = "QXR",
      Description = "TORVEVO CRM"
    )]
    [CrmAddinModifyFeatureParameters(
      CanAddContact = true,
      CanEditContact = false
    )]
    [CrmAddinActionFeatureParameters(
      CanCreateActivity = true
      , CanShowActivity = true
      , CanShowRecord = true
    )]
    public sealed class TorvevoAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature
    {
        private const string AddinDescription = "TORVEVO CRM";

        /// <summary>
        /// Scheme, host and port of the configured URL with no trailing slash. Set in Load and
        /// prefixed to the page paths in GetPopUrl.
        /// </summary>
        private string _popBase;

        public override string Description => AddinDescription;

        internal TorvevoSettings Settings { get; private set; }
        internal LeadRecordType Leads { get; }
        internal ApiClient ApiClient { get; private set; }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new TorvevoConfig(this);
        }

        public TorvevoAddin(string id) : base(id)
        {
            Leads = new LeadRecordType(this);
        }

        /// <summary>
        /// With no storage, default settings are used, so every later step reads the default URL,
        /// key and lead group.
        /// </summary>
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null) {
                Settings = new TorvevoSettings();
            } else {
                Settings = await TorvevoSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// A version below 1 marks settings from before versioning; the new version is saved so the
        /// next load skips this step.
        /// </summary>
        private async Task UpgradeSettingsAsync()
        {
            if (Settings.Version < 1) {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = 1;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            // All API traffic passes through the logging handler wrapped around the factory's
            // inner handler.
            var httpClient = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
            // Setting Path drops any path in the configured URL, so host/crm becomes host/api/.
            // The trailing slash matters: relative names such as APILead.php resolve beneath it,
            // whereas without it they would replace the last path segment.
            var apiUri = new UriBuilder(Settings.Url) { Path = "/api/" };
            httpClient.BaseAddress = apiUri.Uri;

            ApiClient = new ApiClient(httpClient, Settings.AccessKey, Settings.LeadGroupId);

            // GetLeftPart with Authority keeps only the scheme, host and port, so the pop URLs
            // ignore the /api/ path.
            _popBase = apiUri.Uri.GetLeftPart(UriPartial.Authority);

            // Leads is the only record type this add-in exposes.
            RecordTypes = new AddressBookRecordType[] { Leads };
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null) {
                return Array.Empty<AddressBookRecord>();
            }

            var results = new List<AddressBookRecord>();

            // A lookup by Id reads exactly one lead and skips the paging below.
            if (!string.IsNullOrEmpty(searchParameters.Id)) {
                var result = await ApiClient.ReadLeadAsync(searchParameters.Id).ConfigureAwait(false);
                if (result.Lead != null && result.Code == "0") {
                    results.Add(Leads.FromXml(result.Lead));
                }
            } else {
                // Only the first non-empty criterion is used, in this order: phone, email, names,
                // places, others. If none is set, the search term stays empty.
                string searchTerm = "";
                if (!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.DialString)) {
                    searchTerm = searchParameters.TelephoneNumber.DialString;
                } else if (!string.IsNullOrEmpty(searchParameters.EmailAddress)) {
                    searchTerm = searchParameters.EmailAddress;
                } else if (searchParameters.Names?.Any(n => !string.IsNullOrWhiteSpace(n)) == true) {
                    // Blank entries are dropped and the rest are joined with single spaces, so
                    // names "Ann", " " and "Lee" give "Ann Lee".
                    searchTerm = string.Join(" ", searchParameters.Names.Where(n => !string.IsNullOrWhiteSpace(n)));
                } else if (searchParameters.Places?.Any(p => !string.IsNullOrWhiteSpace(p)) == true) {
                    searchTerm = string.Join(" ", searchParameters.Places.Where(p => !string.IsNullOrWhiteSpace(p)));
                } else if (searchParameters.Others?.Any(w => !string.IsNullOrWhiteSpace(w)) == true) {
                    searchTerm = string.Join(" ", searchParameters.Others.Where(w => !string.IsNullOrWhiteSpace(w)));
                }

                // Pages of 25 are fetched until enough filtered matches for the requested offset
                // and count are collected or a short page shows the data has run out.
                int page = 1;
                int perPage = 25;
                int numResults = 0;
                // Results that fail the local match check are dropped, so more pages may be
                // needed; a single pass can overshoot the requested amount.
                while (results.Count < (long)searchParameters.Offset + searchParameters.Count) {
                    // The widest date range is sent so that dates do not narrow the search; the
                    // status value is passed through as it stands.
                    var result = await ApiClient.SearchLeadsAsync(DateTime.MinValue, DateTime.MaxValue, searchTerm, "p-oc", page++, perPage).ConfigureAwait(false);
                    numResults = result.Records.Length;
                    var abrs = result.Records
                        .Select(rec => Leads.FromXml(rec))
                        .Where(abr => abr.MatchesSearchParameters(searchParameters));
                    results.AddRange(abrs);
                    // A full page of exactly 25 keeps the loop going, so when the total is a
                    // multiple of 25, one more request returns the short or empty page that ends
                    // it.
                    if (numResults < perPage) {
                        break;
                    }
                }
            }

            // Offset and Count apply only to the gathered matches; an offset past all matches
            // returns nothing.
            return results.Skip(searchParameters.Offset).Take(searchParameters.Count).ToArray();
        }

        /// <summary>
        /// A lead record gets four actions: a summary view, an edit view, and two call actions that
        /// log the current call, one of which also opens the new note. A note record gets only a
        /// view of the call. Any other record, or null, yields an empty array. A record counts as a
        /// lead when its type Id equals Leads.Id.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord addinRecord)
        {
            var actions = new List<AddinAction>();

            if (addinRecord != null) {
                if (addinRecord is AddressBookRecord abr && abr.Type.Id == Leads.Id) {
                    actions.Add(new AddinAction(
                        record: addinRecord,
                        action: "ShowRecord",
                        kind: AddinActionKind.Default,
                        url: GetPopUrl(addinRecord, false)
                    ) { DisplayText = "Show " + abr.Type.Name, ImageSet = ImageSet.FromResourcesOfCallingAssembly("TorvevoLead") });

                    actions.Add(new AddinAction(
                        record: addinRecord,
                        action: "ShowRecordInEditMode",
                        kind: AddinActionKind.Default,
                        url: GetPopUrl(addinRecord, true)
                    ) { DisplayText = "Show " + abr.Type.Name + " in edit mode", ImageSet = ImageSet.FromResourcesOfCallingAssembly("TorvevoLead") });

                    actions.Add(new AddinAction(
                        record: addinRecord,
                        action: "CreatePhoneActivity",
                        kind: AddinActionKind.CallAction,
                        url: null
                    ) { DisplayText = "Create telephone call", ImageSet = ImageSet.FromResourcesOfCallingAssembly("TorvevoCall") });

                    actions.Add(new AddinAction(
                        record: addinRecord,
                        action: "CreatePhoneActivityAndShow",
                        kind: AddinActionKind.CallAction,
                        url: null
                    ) { DisplayText = "Create and show telephone call", ImageSet = ImageSet.FromResourcesOfCallingAssembly("TorvevoCall") });
                } else if (addinRecord is NoteRecord nr) {
                    actions.Add(new AddinAction(
                        record: nr,
                        action: "ShowRecord",
                        kind: AddinActionKind.Default,
                        url: GetPopUrl(addinRecord, false)
                    ) { DisplayText = "Show telephone call", ImageSet = ImageSet.FromResourcesOfCallingAssembly("TorvevoCall") });
                }
            }

            return actions.ToArray();
        }

        /// <summary>
        /// Only the two display actions are handled here; the call actions arrive through
        /// DoActivityAction instead. Any other name, or a null action, throws
        /// NotImplementedException.
        /// </summary>
        public Task DoAction(AddinAction addinAction)
        {
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal)) {
                return ShowRecord(addinAction.Record);
            }
            if ("ShowRecordInEditMode".Equals(addinAction?.Action, StringComparison.Ordinal)) {
                return ShowRecord(addinAction.Record, showInEditMode: true);
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// The browser is opened before returning, so the returned task is already complete.
        /// </summary>
        public Task ShowRecord(AddinRecord addinRecord, bool showInEditMode = false)
        {
            if (addinRecord == null) {
                throw new ArgumentNullException(nameof(addinRecord));
            }

            string popUrl = GetPopUrl(addinRecord, showInEditMode);

            Platform.Current.OpenUrlInBrowser(popUrl);

            return Task.CompletedTask;
        }

        /// <summary>
        /// A lead opens the summary or update page keyed by its Id. A note opens the item view with
        /// both ids, so lead 12 and note 34 give
        /// /bo/BOLeadItemView.php?intLeadID=12&amp;intNoteID=34 after _popBase. Any other record
        /// type throws NotSupportedException.
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord, bool showInEditMode)
        {
            if (addinRecord?.Id == null) {
                return null;
            }

            if (addinRecord is AddressBookRecord) {
                return _popBase + "/bo/BOLead" + (showInEditMode ? "Update" : "Summary") + ".php?intLeadID=" + addinRecord.Id;
            }

            if (addinRecord is NoteRecord nr) {
                return _popBase + "/bo/BOLeadItemView.php?intLeadID=" + nr.LeadId + "&intNoteID=" + nr.NoteId;
            }

            throw new NotSupportedException("Cannot pop " + addinRecord.GetType().Name);
        }

        /// <summary>
        /// The call must be a CallActivityObject and the action's record an AddressBookRecord;
        /// otherwise NotSupportedException is thrown, as it is for an unknown action name.
        /// </summary>
        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            if (!(call is CallActivityObject callActivity) || !(addinAction?.Record is AddressBookRecord addressBookRecord)) {
                throw new NotSupportedException();
            }

            if ("CreatePhoneActivity".Equals(addinAction?.Action, StringComparison.Ordinal)) {
                return CreatePhoneActivity(addressBookRecord, callActivity);
            }

            if ("CreatePhoneActivityAndShow".Equals(addinAction?.Action, StringComparison.Ordinal)) {
                return CreatePhoneActivity(addressBookRecord, callActivity, true);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// A call that is not completed is sent with DateTime.MinValue, which ApiClient treats as
        /// having no end. A completed call ends at Start + Duration, so a 10:00:00 start lasting 90
        /// seconds ends at 10:01:30. The returned note pairs the new activity id with the lead id,
        /// which GetPopUrl needs to build its view URL.
        /// </summary>
        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false)
        {
            var res = await ApiClient.CreateActivityAsync(
                record.Id, call.Start, "Telephone Call", call.Subject, call.Description, call.Completed ? call.Start + call.Duration : DateTime.MinValue
            ).ConfigureAwait(false);
            var newNote = new NoteRecord(this, res.Id, record.Id);
            if (showAfterCreate) {
                await ShowRecord(newNote).ConfigureAwait(false);
            }
            return newNote;
        }

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            if (typeId != Leads.Id) {
                throw new NotSupportedException("Cannot create records of type: " + typeId);
            }

            // The new record has a null Id, which Save requires, and one empty field for each key
            // of the lead descriptor map.
            return new AddressBookRecord(Leads, null, LeadRecordType.LeadDescriptorMap.Keys.Select(f => new AddressBookField(f, null)).ToArray());
        }

        /// <summary>
        /// Only creation is supported: a record that already has an Id throws. The new id is taken
        /// from the first reply item; failed replies have already been raised as exceptions by
        /// ApiClient.
        /// </summary>
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null) {
                throw new ArgumentNullException(nameof(addressBookRecord));
            }
            if (!string.IsNullOrEmpty(addressBookRecord.Id)) {
                throw new NotSupportedException();
            }

            var result = await ApiClient.CreateLeadAsync(LeadRecordType.ToXml(addressBookRecord)).ConfigureAwait(false);

            return addressBookRecord.AssignId(result.Items[0].Id.ToString(CultureInfo.InvariantCulture));
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        public bool SupportsDelta => false;

        public ICursor GetCursor(CursorParameters p)
        {
            // A null parameter object is rejected before any cursor is built.
            return new TorvevoCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }
    }
}
