/*
 * Connects the host's CRM add-in framework to Freshsales. Load reads and upgrades the settings,
 * builds the contact and account record types from the enabled names, and then creates an
 * authenticated HTTP client and fetches the contact-status and business-type lookup tables. Search
 * runs every record type's search, merges and pages the results, and downloads avatar images in
 * parallel. GetActions offers show and call-logging actions for each record; DoAction and
 * DoActivityAction dispatch them by action name. Logging a call posts it and returns a call record
 * whose id encodes the browser path. Save creates new records and links a contact to an account
 * found by company name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using CrmAddin.Freshsales.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Freshsales
{
    /// <summary>
    /// Sample Freshsales CRM Addin.
    /// </summary>
    [CrmAddinDescription(Author = "Jane Doe", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class FreshsalesAddin
        : CrmAddinBase
            , IActionFeature
            , IActivityActionFeature
            , ICursorFeature
            , IModifyFeature
            , ISearchFeature
    {

        private const string AddinDescription = "Freshsales";

        /// <summary>
        /// Images are cached per type key for the life of the process and shared by all add-in
        /// instances.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages =
            new ConcurrentDictionary<string, ImageSet>();

        internal static ImageSet GetImage(string type)
        {
            // The resource name is the description prefix plus the key, such as the prefix
            // followed by "Call". If no such resource exists, the generic "FreshsalesAddin" image
            // is used and cached under that key.
            return _cachedImages.GetOrAdd(type, key => ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key) ??
                                                       ImageSet.FromResourcesOfCallingAssembly("FreshsalesAddin"));
        }

        /// <inheritdoc />
        public override string Description => AddinDescription;

        internal FreshsalesSettings Settings { get; private set; }

        internal FreshsalesApiClient Client { get; private set; }

        /// <summary>
        /// These map Freshsales selector ids to display names. They are filled by
        /// InitializeClientAsync, so they are empty until Load has completed.
        /// </summary>
        internal ReadOnlyDictionary<long, string> ContactStatuses { get; private set; }

        internal ReadOnlyDictionary<long, string> BusinessTypes { get; private set; }

        /// <summary>
        /// This client has no base address or auth header, because avatar URLs are absolute and are
        /// fetched separately from API calls.
        /// </summary>
        private readonly HttpClient _avatarsHttpClient = HttpClientFactory.Default.CreateHttpClient();

        /// <inheritdoc />
        public FreshsalesAddin(string id) : base(id)
        {
        }

        /// <inheritdoc />
        public override ICrmConfiguration CreateConfiguration() => new FreshsalesConfig(this);

        /// <inheritdoc />
        public override async Task Load(IKeyValueStorage storage)
        {
            // The order matters. Settings must exist before they are upgraded, and record types
            // and the client are both built from them.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);
            // Enabled names are matched case-insensitively against the two supported plural names.
            // Unknown names produce null and are filtered out, so an empty list gives no record
            // types.
            RecordTypes = Settings.EnabledRecordTypeNames
                .Select(etn =>
                {
                    if (etn.Equals(FreshsalesContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return (AddressBookRecordType)new FreshsalesContactRecordType(this);
                    }
                    if (etn.Equals(FreshsalesAccountRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return new FreshsalesAccountRecordType(this);
                    }
                    return null;
                }).Where(rt => rt != null);
            // The client is created last because it needs the base URL and API key from the
            // settings that were loaded and upgraded above.
            await InitializeClientAsync().ConfigureAwait(false);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // Without storage, default settings are used and nothing is loaded.
            Settings = storage == null
                ? new FreshsalesSettings()
                : await FreshsalesSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        private async Task UpgradeSettingsAsync()
        {
            // Settings below version 1 are raised to 1 and saved, so this branch runs only once
            // per stored configuration.
            if(1 > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");

                Settings.Version = 1;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        private async Task InitializeClientAsync()
        {
            var httpClient =
                HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
            httpClient.BaseAddress = new Uri(Settings.ApiBaseUrl);
            // Freshsales expects the scheme "Token" with the value "token=<key>".
            httpClient.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Token", "token=" + Settings.ApiKey);
            Client = new FreshsalesApiClient(httpClient);

            // Each selector entry must have numeric "id" and string "name" properties.
            // ToDictionary throws if two entries share an id.
            var contactStatuses = await Client.GetSelectorAsync("contact_statuses").ConfigureAwait(false);
            ContactStatuses = new ReadOnlyDictionary<long, string>(contactStatuses.ToDictionary(
                json => (long)json["id"],
                json => (string)json["name"]));

            var businessTypes = await Client.GetSelectorAsync("business_types").ConfigureAwait(false);
            BusinessTypes = new ReadOnlyDictionary<long, string>(businessTypes.ToDictionary(
                json => (long)json["id"],
                json => (string)json["name"]));
        }

        /// <inheritdoc />
        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// This turns pending avatar downloads into their results. A download that fails resolves
        /// to null (see GetAvatarAsync), so the field ends up null rather than faulted.
        /// </summary>
        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
            {
                // The IO to download images will have been started already (see GetAvatarAsync),
                // so here we move on instantly by design, and then wait on each future
                // for the IO to complete later.

                if (field.Value is Task<RawImage> futureImage)
                {
                    field.Value = await futureImage.ConfigureAwait(false);
                }
            }
        }

        /// <inheritdoc />
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            // A null request returns no records instead of throwing.
            if (searchParameters == null)
            {
                return Array.Empty<AddressBookRecord>();
            }

            // All record types are searched concurrently. Their results are then merged and
            // ordered by Id before paging.
            var recordSets = await Task.WhenAll(RecordTypes.Select(rt => (rt as CrmRecordType).SearchAsync(searchParameters)))
                .ConfigureAwait(false);
            // Paging is applied to the merged list, not to each type. With Offset 10 and Count 5,
            // the 11th to 15th records across all types are returned.
            var records =
                recordSets
                    .SelectMany(rec => rec)
                    .OrderBy(abr => abr.Id)
                    .Skip(searchParameters.Offset)
                    .Take(searchParameters.Count);
            // Every picture field is rewritten. A valid absolute URL becomes a running download
            // task; anything else, or any field when pictures are not requested, becomes null.
            foreach (var field in records.SelectMany(abr => abr.GetFields(FieldWellKnownName.Picture)))
            {
                if (searchParameters.WithPictures
                    && field != null
                    && Uri.TryCreate(field.Value as string, UriKind.Absolute, out var avatarUri))
                {
                    // The download is started but not awaited here, so all avatars download in
                    // parallel and are awaited together below.
                    field.Value = GetAvatarAsync(avatarUri);
                }
                else
                {
                    field.Value = null;
                }
            }

            if (searchParameters.WithPictures)
            {
                // Wait for any pictures to load
                await Task
                    .WhenAll(records.Select(abr =>
                    {
                        try
                        {
                            return AwaitPhotosAsync(abr);
                        }
                        catch (Exception ex)
                        {
                            Logger.Exception(ex);
                            return Task.CompletedTask;
                        }
                    })).ConfigureAwait(false);
            }

            return records.ToArray();
        }

        /// <inheritdoc />
        public AddinAction[] GetActions(AddinRecord record)
        {
            // A record that matches neither case gets an empty action array.
            var actions = new List<AddinAction>();
            switch (record)
            {
                case AddressBookRecord abr:

                    // Set actions appropriately, as per the feature APIs on the CRM entity

                    if (!(abr.Type is CrmRecordType recordType))
                    {
                        return actions.ToArray();
                    }

                    // For showing a contact within Freshsales

                    if (recordType.SupportsShowRecord)
                    {
                        // The URL is computed now and stored on the action. It is null when the
                        // record id has nothing after its '/'.
                        actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record, false))
                        {
                            DisplayText = "Show " + recordType.Name,
                            ImageSet = GetImage(recordType.Name)
                        });
                    }

                    // For phone calls when an editable contact record is loaded

                    if (recordType.SupportsCreatePhoneActivity)
                    {
                        actions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null)
                        {
                            DisplayText = "Add call log",
                            ImageSet = GetImage("Call")
                        });
                    }

                    if (recordType.SupportsCreatePhoneActivityAndShow)
                    {
                        actions.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, null)
                        {
                            DisplayText = "Add call log and show " + recordType.Name,
                            ImageSet = GetImage("Call")
                        });
                    }

                    break;

                // A call record's Id has the form "TypeName|path", as built in
                // CreatePhoneActivity, so the text before '|' is the record type name.
                case FreshsalesCallRecord _:

                    // For when a phone call log has been saved

                    actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record, true))
                    {
                        DisplayText = "Show " + record.Id.Substring(0, record.Id.IndexOf('|')),
                        ImageSet = GetImage("Addin")
                    });
                    break;
            }
            return actions.ToArray();
        }

        /// <inheritdoc />
        public Task DoAction(AddinAction addinAction)
        {
            // A null action or an unknown name falls to the default branch and throws.
            // "ShowRecordInEditMode" opens the record on its conversations tab.
            return addinAction?.Action switch
            {
                "ShowRecord" => ShowRecord(addinAction.Record, false),
                "ShowRecordInEditMode" => ShowRecord(addinAction.Record, showConversationsTab: true),
                _ => throw new NotImplementedException(),
            };
        }

        private Task ShowRecord(AddinRecord addinRecord, bool showConversationsTab)
        {
            if (addinRecord == null)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }

            string popUrl = GetPopUrl(addinRecord, showConversationsTab);
            // A null URL means the record is neither a Freshsales address-book record with a
            // usable id nor a call record.
            if (popUrl == null)
            {
                throw new NotSupportedException("Cannot determine URL to show " + addinRecord.GetType().Name
                                                + " record with id " + addinRecord.Id);
            }

            Platform.Current.OpenUrlInBrowser(popUrl);

            return Task.CompletedTask;
        }

        /// <summary>
        /// For address-book records, the URL is the base URL with a trailing slash, then the type's
        /// path, then the part of the id after the first '/'. For example, an id of "contact/42"
        /// gives ".../&lt;PopPath&gt;/42".
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord, bool showConversationsTab)
        {
            // The length check requires at least one character after the '/'. An id like
            // "contact/" is rejected, while an id with no '/' (IndexOf returns -1) is used whole.
            if (addinRecord is AddressBookRecord abr &&
                abr.Type is FreshsalesRecordType recordType &&
                abr.Id != null && abr.Id.Length > abr.Id.IndexOf('/') + 1)
            {
                var result = Settings.PopBaseUrl.AddSuffix("/", StringComparison.OrdinalIgnoreCase)
                       + recordType.PopPath + "/"
                       + abr.Id.Substring(abr.Id.IndexOf('/') + 1);
                if (showConversationsTab)
                {
                    result += "?tab=conversations";
                }
                return result;
            }

            // For a call record, the text after '|', for example "<PopPath>/42?tab=conversations",
            // is appended directly to the base URL.
            if (addinRecord is FreshsalesCallRecord)
            {
                return Settings.PopBaseUrl.AddSuffix("/", StringComparison.OrdinalIgnoreCase)
                       + addinRecord.Id.Substring(addinRecord.Id.IndexOf('|') + 1);
            }

            return null;
        }

        /// <inheritdoc />
        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // Only call activities on address-book records are supported. Everything else,
            // including a null action, throws NotSupportedException.
            if (!(call is CallActivityObject phoneCallActivity)
                || !(addinAction?.Record is AddressBookRecord abr))
            {
                throw new NotSupportedException();
            }
            return addinAction.Action switch
            {
                "CreatePhoneActivity" => CreatePhoneActivity(abr, phoneCallActivity),
                "CreatePhoneActivityAndShow" => CreatePhoneActivity(abr, phoneCallActivity, true),
                _ => throw new NotSupportedException(),
            };
        }

        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call,
            bool showAfterCreate = false)
        {
            var recordType = record.Type as FreshsalesRecordType;
            // CallDirection is true for outgoing calls and false otherwise. The duration is
            // truncated to whole seconds, so 90.7 seconds is sent as 90.
            var phoneCall = new PhoneCall
            {
                CallDirection = call.Direction == CallDirection.Outgoing,
                CallDuration = (int)call.Duration.TotalSeconds,
                ConversationTime = call.Start,
                Note = new Note { Description = call.Description },
                Targetable = new Target { Id = record.Id.Substring(record.Id.IndexOf('/') + 1) },
                TargetableType = recordType.ResourceType
            };
            // The call is posted before the record is opened, so the conversations tab can already
            // show it.
            await Client.PostPhoneCallAsync(phoneCall).ConfigureAwait(false);
            if (showAfterCreate)
            {
                await ShowRecord(record, showConversationsTab: true).ConfigureAwait(false);
            }

            // Builds the id that GetActions and GetPopUrl later split on '|'. For type name
            // "Contact" and id "contact/42", the id is "Contact|<PopPath>/42?tab=conversations".
            var popUrl = recordType.Name + "|" + recordType.PopPath + "/" +
                         record.Id.Substring(record.Id.IndexOf('/') + 1) + "?tab=conversations";
            return new FreshsalesCallRecord(this, popUrl);
        }

        /// <inheritdoc />
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // A blank record is obtained by converting an empty JSON object through the record
            // type's usual JSON mapping.
            return (FindAddressBookRecordTypeById(typeId) as CrmRecordType).GetAddressBookRecordFromJson(new JObject());
        }

        /// <inheritdoc />
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
            {
                throw new ArgumentNullException(nameof(addressBookRecord));
            }
            // Only new records can be saved. An existing id means an update, which is rejected.
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
            {
                // The CRM will complain if the "id" attribute is set

                throw new NotSupportedException();
            }
            var recType = addressBookRecord.Type as FreshsalesRecordType;

            /*
             * NOTE: UForce will make sure the required fields are filled in by the user,
             * but in general you want to make sure all fields are set here as well, because the "Save" function
             * may also be called from elsewhere, e.g. in a custom automation.
             */

            recType.EnsureRequiredFieldsAreSet(addressBookRecord);
            // The JSON is built after required fields are checked, so any defaults that are filled
            // in are included.
            var json = recType.GetJsonFromAddressBookRecord(addressBookRecord);

            // Only contacts with a company name are linked to an account; accounts and contacts
            // without a company name are sent as they are.
            if (!string.IsNullOrEmpty(addressBookRecord.CompanyName) &&
                recType is FreshsalesContactRecordType)
            {
                /*
                 * It is best to use GetAccountIdAsync instead of the "name" field.
                 * The "name" field may as well be a custom field CF_COMPANY on the contact.
                 * Using GetAccountIdAsync works if an account named CompanyName already exists.
                 * If no account is found, a new account with the specified name is created.
                 * The contact is recorded as being a member of the account.
                 */

                var id = await Client.GetAccountIdAsync(addressBookRecord.CompanyName).ConfigureAwait(false);
                Logger.Info("Account id for new contact: " + id);
                // "name" is dropped and replaced by a sales_accounts array holding one primary
                // entry with the resolved account id.
                json.Remove("name");
                json.Add(new JProperty("sales_accounts",
                    new JArray(new JObject(
                        new JProperty("id", id),
                        new JProperty("is_primary", true))
                    )));
            }

            // Notice that this will result in an error if any non-editable fields are set.
            // Freshsales created fields will show an error and CF fields will be silently ignored. 
            // If this is a problem in the target CRM then we need to remove these non-editable fields
            // from the json before calling CreateRecordAsync.
            //
            // Other CRMs like SnelStart may give descriptive error messages if any
            // non-editable fields are set. In that case we don't need to worry.

            addressBookRecord = recType.GetAddressBookRecordFromJson(await Client.CreateRecordAsync(
                    recType.Id, json, recType.ResourceType, recType.IncludeResources)
                .ConfigureAwait(false));
            return addressBookRecord;
        }

        /// <inheritdoc />
        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public bool SupportsDelta => false;

        /// <inheritdoc />
        public ICursor GetCursor(CursorParameters p) => new FreshsalesCursor(this, p ?? throw new ArgumentNullException(nameof(p)));

        /// <summary>
        /// Errors are logged and turned into a null image, so one failed download does not fail the
        /// whole search.
        /// </summary>
        internal async Task<RawImage> GetAvatarAsync(Uri avatarUri)
        {
            try
            {
                var bytes = await _avatarsHttpClient.GetByteArrayAsync(avatarUri).ConfigureAwait(false);
                return new RawImage(bytes);
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to download avatar from '{avatarUri}'. Exception: {ex}");
                return null;
            }
        }

        /// <summary>
        /// These are the record types offered in configuration and used as the default selection
        /// when none is stored.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } = new[]
        {
            FreshsalesContactRecordType.PluralName,
            FreshsalesAccountRecordType.PluralName
        };
    }
}
