/*
 * Connects the host to Method:CRM over HTTP, exposing a single contact record type and handling
 * search, new-contact creation, phone-activity creation and record cursors. Load must run first:
 * it loads and upgrades the settings, then builds the API client from them, and every later call
 * that reaches Client or Settings depends on that. Search fans out to each record type and can
 * resolve photo fields. GetActions offers the actions that DoActivityAction carries out. GetImage
 * keeps a process-wide cache of icon sets keyed by type name.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;

namespace CrmAddin.MethodCrm
{
    /// <summary>
    /// The flags allow creating activities and adding contacts but not showing records or editing
    /// contacts, which matches DoAction throwing and Save rejecting records that already have an
    /// Id.
    /// </summary>
    [CrmAddinDescription(Author = "AB", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanShowActivity = false, CanCreateActivity = true, CanShowRecord = false)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class MethodCrmAddin : CrmAddinBase, IActionFeature, IActivityActionFeature,
        ICursorFeature, IModifyFeature, ISearchFeature
    {
        private const string AddinDescription = "Method:CRM";

        public override string Description => AddinDescription;

        internal MethodCrmSettings Settings { get; private set; }
        internal Api.MethodCrmClient Client { get; private set; }

        public MethodCrmAddin(string id) : base(id)
        {
        }
        public override ICrmConfiguration CreateConfiguration()
        {
            return new MethodCrmConfig(this);
        }
        /// <summary>
        /// The order matters because CreateApiClient reads the API key from Settings, so the
        /// settings must be loaded and upgraded before the client exists.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            // Create the Method:CRM API client.
            Client = CreateApiClient(Settings);

            // Fill in the properties that exist.
            RecordTypes = new AddressBookRecordType[]
            {
                new Api.ContactRecordType(this),
            };
            Client.GetAsync("Contacts", 1, 1, default).ConfigureAwait(false);
        }

        internal Api.MethodCrmClient CreateApiClient(MethodCrmSettings settings)
        {
            var apiClient = HttpClientFactory.Default.CreateHttpClient((inner) =>
            {
                // Add logging.
                var logging = CreateLoggingHttpHandler(inner);

                // Create an authorized API client
                return new AuthorizingHandler(logging, (response, cancellationToken) => Task.FromResult(false /* no need to update the token */),
                         (cancel) =>
                         {
                             // The key is read from the captured settings object whenever the
                             // handler asks for it, so it reflects that object's current APIKey.
                             return Task.FromResult(settings.APIKey);
                         }, "APIKey");

            });
            apiClient.BaseAddress = new Uri("https://rest.method.me/api/v1/tables/");

            return new Api.MethodCrmClient(apiClient);

        }
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null) { Settings = new MethodCrmSettings(); }
            else
                Settings = await MethodCrmSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        /// <summary>
        /// Settings at version 1 or later are left as they are; older or new settings are stamped
        /// as version 1 and saved back to their storage.
        /// </summary>
        private async Task UpgradeSettingsAsync()
        {
            // Is it still current?
            if (1 <= Settings.Version)
            { /* no upgrade needed*/ }
            else
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");

                // Finally, mark as up to date.
                Settings.Version = 1;
                await Settings.Save().ConfigureAwait(false);
            }
        }
        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Image fields whose value is still a pending Task&lt;RawImage&gt; are awaited and
        /// replaced by the finished image; other fields, and image fields that already hold a
        /// value, are left alone.
        /// </summary>
        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == IXRIRIX.Common.CrmAddin.FieldType.Image))
            {
                if (field.Value is Task<RawImage> image)
                {
                    var result = await image.ConfigureAwait(false);
                    field.Value = result;
                }
            }
        }

        /// <summary>
        /// Every record type is searched in parallel, and the results are joined in RecordTypes
        /// order before Offset and Count are applied to the combined list. For example, if two
        /// types return 5 and 3 records, Offset 4 with Count 2 yields the fifth record of the first
        /// type and the first record of the second.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null) { return Array.Empty<AddressBookRecord>(); }

            var tasks = RecordTypes.Select(rt => (rt as CrmRecordType).SearchAsync(searchParameters)).ToArray();

            var results = await Task.WhenAll(tasks).ConfigureAwait(false);

            var records = results.SelectMany(rec => rec).Skip(searchParameters.Offset).Take(searchParameters.Count);

            if (searchParameters.WithPictures)
            {
                await Task.WhenAll(records.Select(async abr =>
                {
                    // A failed photo load is logged and only leaves that record's photo
                    // unresolved; it does not fail the search.
                    try
                    {
                        await AwaitPhotosAsync(abr).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex);
                    }
                })).ConfigureAwait(false);
            }

            return records.ToArray();
        }
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages
        = new ConcurrentDictionary<string, ImageSet>();
        /// <summary>
        /// The first lookup for a key loads the resource set "MethodCrm" plus the key, so "Call"
        /// becomes "MethodCrmCall". If that set has no images, it falls back to the set named after
        /// this class. Later lookups return the cached set.
        /// </summary>
        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(type, (key) =>
            {
                // Search image sets of own assembly first.
                var image = ImageSet.FromResourcesOfCallingAssembly($"MethodCrm{key}");

                // As fallback, search default image set.
                if (image?.Images?.Any() != true)
                { image = ImageSet.FromResourcesOfCallingAssembly(nameof(MethodCrmAddin)); }

                return image;
            });
        }

        /// <summary>
        /// Actions are offered only for an AddressBookRecord whose type is a CrmRecordType: always
        /// "Show &lt;type name&gt;", plus a phone-activity action when the type supports it. Any
        /// other record, or null, gets an empty array.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();

            if (record != null)
            {
                switch (record)
                {
                    case AddressBookRecord ptabr:
                        if ((ptabr.Type as CrmRecordType) is CrmRecordType type)
                        {
                            actions.Add(new AddinAction(record, nameof(AddinAction.CommonActions.ShowRecord), AddinActionKind.Default)
                            {
                                DisplayText = $"Show {ptabr.Type.Name}",
                                ImageSet = GetImage(ptabr.Type.Name)
                            });

                            if (type.SupportsCreatePhoneActivity)
                            {
                                actions.Add(new AddinAction(record, nameof(AddinAction.CommonActions.CreatePhoneActivity), AddinActionKind.CallAction)
                                {
                                    DisplayText = $"Create phone activity",
                                    ImageSet = GetImage("Call")
                                });
                            }
                        }
                        else { return actions.ToArray(); }

                        break;
                    default:
                        break;
                }
            }

            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Both the call and the action's record must have the expected types. The action name is
        /// then matched ordinally against the three create-phone-activity variants, and any other
        /// name throws.
        /// </summary>
        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            if (!(call is CallActivityObject tac) || !(addinAction?.Record is AddressBookRecord tabr))
            {
                // Unknown Activty type!
                throw new NotSupportedException();
            }

            if (nameof(AddinAction.CommonActions.CreatePhoneActivity).Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivity(tabr, tac);
            }
            if (nameof(AddinAction.CommonActions.CreatePhoneActivityAndShow).Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivity(tabr, tac, showAfterCreate: true);
            }
            if (nameof(AddinAction.CommonActions.CreatePhoneActivityAndEdit).Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivity(tabr, tac, showAfterCreate: true, showInEditMode: true);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Outgoing calls map to Complete "2" and all others to "1". Completed calls get Status 3,
        /// open ones 2. The start time is written with the invariant culture and no time-zone
        /// offset, for example "2020-01-31T14:05:00". The id the API returns for the new Activity
        /// row becomes the returned record.
        /// </summary>
        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false, bool showInEditMode = false)
        {
            var act = new
            {
                AssignedUserId = Settings.NewActivityAssignedUserId,
                Regarding = record.Id,
                Complete = call.Direction == CallDirection.Outgoing ? "2" : "1",
                Status = call.Completed ? 3 : 2,
                Subject = call.Subject,
                DateScheduled = call.Start.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
            };
            var id = await Client.CreateEntity("Activity", JObject.FromObject(act)).ConfigureAwait(false);
            return new Api.ActivityRecordType(this, id);
        }
        /// <summary>
        /// An empty JSON object is turned into a record by the type's own mapping, so the type
        /// decides which fields it starts with.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            return (this.FindAddressBookRecordTypeById(typeId) as CrmRecordType).GetAddressBookRecordFromJson(new JObject());
        }

        /// <summary>
        /// Only records without an Id can be saved, so this creates contacts but never updates
        /// them.
        /// </summary>
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null) { throw new ArgumentNullException(nameof(addressBookRecord)); }

            if (!string.IsNullOrEmpty(addressBookRecord.Id))
            {
                throw new NotSupportedException();
            }

            var recType = (addressBookRecord.Type as CrmRecordType);
            recType.EnsureRequiredFieldsAreSet(addressBookRecord);

            var obj = recType.GetJsonFromAddressBookRecord(addressBookRecord);
            // Name is built from the two parts: "Ann" and "Lee" give "Ann Lee", and a missing
            // first name gives " Lee".
            obj["Name"] = obj["FirstName"]?.ToString() + " " + obj["LastName"]?.ToString();

            // The contact is created in the Customer table, and the returned record pairs the new
            // id with the fields that were passed in.
            var id = await Client.CreateEntity("Customer", JObject.FromObject(obj)).ConfigureAwait(false);

            addressBookRecord = new AddressBookRecord(recType, id, addressBookRecord.Fields);

            return addressBookRecord;
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        public bool SupportsDelta => true;

        /// <summary>
        /// A null parameter object throws at once instead of reaching the cursor.
        /// </summary>
        public ICursor GetCursor(CursorParameters p)
        {
            return new MethodCrmCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }
    }
}
