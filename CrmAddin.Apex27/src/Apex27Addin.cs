/*
 * Connects the host's CRM add-in interfaces to the Apex27 web API. Load reads or creates settings,
 * upgrades them, builds the API client and maps the enabled type names to record-type objects.
 * Search, GetActions and the cursor then use those record types, while actions and saves go back
 * through the shared Client and Settings. Record Ids are '/'-separated strings whose first segment
 * names the entity. Load must finish before any other member is used, because Client, Settings and
 * RecordTypes are all set there.
 */
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.Apex27.Api;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using Logger = IXRIRIX.Common.Logging.Logger;
using IXRIRIX.Common.Core;
using System;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Graphics;

namespace CrmAddin.Apex27
{
    [CrmAddinDescription(Author = "AB",Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true,CanShowActivity = true, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class Apex27Addin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature
    {
        private const string AddinDescription = "Apex27";
        /// <summary>
        /// The type names a user can enable in the configuration; the configuration also uses them
        /// as the default selection when none is stored.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } = { ContactRecordType.PluralName, BranchRecordType.PluralName };
        /// <summary>
        /// Shared by every add-in instance, so each image name is loaded from resources at most
        /// once per process in normal use.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
        /// <summary>
        /// Looks up the resource named by the description plus the type (for example "Apex27" +
        /// "Call") and falls back to the generic "Apex27Addin" set when the lookup gives null or no
        /// images. Under contention GetOrAdd may run the factory more than once, but only one
        /// result is stored.
        /// </summary>
        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(type, key =>
            {
                var imageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
                if (imageSet?.Images?.Any() != true)
                {
                    imageSet = ImageSet.FromResourcesOfCallingAssembly("Apex27Addin");
                }
                return imageSet;
            });
        }
        public override string Description => AddinDescription;
        internal Apex27ApiClient Client { get; private set; }
        internal Apex27Settings Settings { get; private set; }
        public Apex27Addin(string id) : base(id)
        {
        }
        public override ICrmConfiguration CreateConfiguration()
        {
            return new Apex27Config(this);
        }

        /// <summary>
        /// The order matters: the client needs the upgraded settings for its API key, and the
        /// record types need the enabled names.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);
            InitializeClient();
            // Names are matched without regard to case; unknown names map to null and are filtered
            // out by the Where.
            RecordTypes = Settings.EnabledRecordTypeNames.Select<string, CrmRecordType>(etn =>
            {
                if (etn.Equals(ContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                {
                    return new ContactRecordType(this);
                }
                else if (etn.Equals(BranchRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                {
                    return new BranchRecordType(this);
                }
                return null;
            }).Where(rt => rt != null);
            // Sends a request to the users endpoint once the client exists, so any failure from
            // that call propagates out of Load.
            await Client.ListAsync("users").ConfigureAwait(false);
        }
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                Settings = new Apex27Settings();
            }
            else
            {
                Settings = await Apex27Settings.LoadAsync(storage).ConfigureAwait(false);
            }
        }
        private async Task UpgradeSettingsAsync()
        {
            // Settings with a Version below 1 are raised to 1 and saved; settings already at 1 or
            // above are left untouched.
            if (1 > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = 1;
                await Settings.Save().ConfigureAwait(false);
            }
        }
        private void InitializeClient()
        {
            var httpClient = HttpClientFactory.Default.CreateHttpClient(inner =>
            {
                return CreateLoggingHttpHandler(inner);
            });
            httpClient.BaseAddress = new Uri("https://api.apex27.co.uk/");
            Client = new Apex27ApiClient(httpClient, Settings.ApiKey);
        }
        public override Task Unload()
        {
            return Task.CompletedTask;
        }
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null) { return Array.Empty<AddressBookRecord>(); }
            // Every record type is searched in parallel and the results are joined in record-type
            // order. Offset and Count then apply to the combined list, so with Offset 10 and Count
            // 5 the 11th to 15th records across all types are returned.
            var entries = (await Task.WhenAll(RecordTypes.Select(rt => (rt as CrmRecordType).SearchAsync(searchParameters))).ConfigureAwait(false)).SelectMany(rec => rec).Skip(searchParameters.Offset).Take(searchParameters.Count);
            return entries.ToArray();
        }
        public AddinAction[] GetActions(AddinRecord record)
        {            
            var actions = new List<AddinAction>();
            if (record != null)
            {
                if (record is AddressBookRecord addressRecord)
                {
                    // An address record whose type is not a CrmRecordType gets no actions at all.
                    if (!(addressRecord.Type is CrmRecordType crmRt)) { return actions.ToArray(); }
                    if (crmRt.SupportsShowRecord)
                    {
                        // The pop URL is computed here, so for a non-Contact entity the action
                        // carries a null URL.
                        actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(record)) { DisplayText = $"Show {crmRt.Name}", ImageSet = GetImage(crmRt.Name) });
                    }
                    if (crmRt.SupportsCreatePhoneActivity)
                    {
                        actions.Add(new AddinAction(record, nameof(CreatePhoneActivity), AddinActionKind.CallAction){DisplayText = "Create phone activity", ImageSet = GetImage("Call") });
                    }
                    if (crmRt.SupportsCreatePhoneActivityAndShow)
                    {
                        actions.Add(new AddinAction(record, AddinAction.CommonActions.CreatePhoneActivityAndShow, AddinActionKind.CallAction) { DisplayText = "Create and show phone activity", ImageSet = GetImage("Call") });
                    }
                }
                if (record is ActivityRecordType activityRt)
                {
                    var url = GetPopUrl(activityRt);
                    actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, url) { DisplayText = "Show phone activity", ImageSet = GetImage("Call") });
                }
            }
            return actions.ToArray();
        }
        public Task DoAction(AddinAction addinAction)
        {
            // Only the show action is handled here; phone-activity actions go through
            // DoActivityAction instead.
            if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }
            throw new NotImplementedException();
        }
        private Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null) { throw new ArgumentNullException(nameof(addinRecord)); }

            var url = GetPopUrl(addinRecord);
            // GetPopUrl returns null for entities other than contacts, which becomes this
            // exception.
            if (url == null) { throw new NotSupportedException("Cannot determine url to show " + addinRecord.GetType().Name + " record with id " + addinRecord.Id); }
            IXRIRIX.Common.Platform.Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }
        private string GetPopUrl(AddinRecord addinRecord)
        {
            if (addinRecord == null) { throw new ArgumentNullException(nameof(addinRecord)); }

            // Address book Ids are read as "Entity/id"; for example "Contact/42" gives AppBaseUrl
            // + "contacts/42/update".
            if (addinRecord is AddressBookRecord && !string.IsNullOrEmpty(addinRecord.Id))
            {
                var entity = addinRecord.Id.Split('/')[0];
                var id = addinRecord.Id.Split('/')[1];
                if (entity == "Contact")
                {
                    return Settings.AppBaseUrl + "contacts/" + id + "/update";
                }
                return null;
            }
            else if(addinRecord is ActivityRecordType)
            {
                // Activity Ids are read as having at least three '/'-separated segments, the third
                // being the contact id; the URL opens that contact's communications tab.
                var contactId = addinRecord.Id.Split('/')[2];
                return Settings.AppBaseUrl + "contacts/" + contactId + "/update#communications-tab";
            }
            return null;
        }

        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // Both a call activity and an address-book record are required; any other combination
            // is rejected before the action name is checked.
            if (!(call is CallActivityObject activityCall) || !(addinAction?.Record is AddressBookRecord addressRecord)) { throw new NotSupportedException(); }

            if (nameof(CreatePhoneActivity).Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivity(addressRecord, activityCall);
            }
            if (AddinAction.CommonActions.CreatePhoneActivityAndShow.Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivity(addressRecord, activityCall, true);
            }
            throw new NotSupportedException();
        }
        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false)
        {
            // The same "Entity/id" split as GetPopUrl; only Contact records can carry a call log.
            var entity = record.Id.Split('/')[0];
            var recordId = record.Id.Split('/')[1];
            if (entity == "Contact")
            {
                // A call counts as outbound unless its direction is Incoming. The start time is
                // formatted with the invariant culture, so the text does not depend on the machine
                // locale.
                var details = new
                {
                    user_id = 0,
                    outbound = call.Direction != CallDirection.Incoming,
                    called = call.Start.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                    body = call.Subject,
                    email_contact_onward_route = false
                };
                var apexRecord = await Client.CreateEntity($"contacts/{recordId}/call-logs", JObject.FromObject(details)).ConfigureAwait(false);
                // The new activity record takes the id returned by the API plus the contact id,
                // which is what lets GetPopUrl build a URL back to the contact.
                var newRecord = new ActivityRecordType(this, (string)apexRecord["id"], recordId);
                if (showAfterCreate) { await ShowRecord(newRecord).ConfigureAwait(false); }
                return newRecord;
            }
            throw new Exception("Apex27 cannot create an activity for branches - only contacts");
        }
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // Builds a blank record by converting an empty JSON object through the record type's
            // own mapping.
            return (FindAddressBookRecordTypeById(typeId) as CrmRecordType).GetAddressBookRecordFromJson(new JObject());
        }
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null) { throw new ArgumentNullException(nameof(addressBookRecord)); }
            // Only new records can be saved; a record that already has an Id is rejected because
            // editing is not supported.
            if (!string.IsNullOrEmpty(addressBookRecord.Id)) { throw new NotSupportedException(); }

            var recType = addressBookRecord.Type as Apex27RecordType;
            // Required fields are checked before the record is converted to JSON or sent to the
            // API.
            recType.EnsureRequiredFieldsAreSet(addressBookRecord);

            var contact = recType.GetJsonFromAddressBookRecord(addressBookRecord);
            var newContact = await Client.CreateEntity(recType.EntityApiEndPoint, contact).ConfigureAwait(false);
            // The record is rebuilt from the API response, so the caller gets the server-assigned
            // Id in place of the Id-less input.
            addressBookRecord = recType.GetAddressBookRecordFromJson(newContact);
            return addressBookRecord;
        }
        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }
        public bool SupportsDelta => true;
        public ICursor GetCursor(CursorParameters p)
        {
            return new Apex27Cursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }
    }
}
