/*
 * Connects the host's CRM addin framework to the AlveNia REST API. Load reads the stored settings
 * and upgrades their version, registers the contact record type, and builds an HTTP client with a
 * bearer token and a base address taken from those settings. Search queries every registered
 * record type and pages the merged results, while GetActions, DoAction and DoActivityAction offer
 * and carry out showing records and logging calls as phone activities. Save posts new contacts,
 * and GetCursor returns a cursor that pulls all contacts for synchronisation. Load must run before
 * any other member, since each one uses Settings, RecordTypes or Client, which Load sets.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.AlveNia
{
    using Api;

    [CrmAddinDescription(Author = "RB", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowRecord = true, CanShowActivity = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class AlveNiaAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ISearchFeature, IModifyFeature, ICursorFeature
    {
        private const string AddinDescription = "AlveNia";

        /// <summary>
        /// Built by CreateClient during Load and shared with the cursor, which reads contacts
        /// through it.
        /// </summary>
        internal AlveNiaClient Client;

        public override string Description => AddinDescription;

        /// <summary>
        /// Set by InitializeSettingsAsync; the cursor also saves it after a full contact load
        /// succeeds.
        /// </summary>
        internal AlveNiaSettings Settings { get; private set; }

        public AlveNiaAddin(string id) : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new AlveNiaConfig(this);
        }

        /// <summary>
        /// The order matters here, because CreateClient reads the token and URL from settings that
        /// must already be loaded and upgraded.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);
            
            RecordTypes = new AddressBookRecordType[]
            {
                new ContactRecordType(this)
            };

            CreateClient();
            Client.ListAsync("get_contacts", "search=123");
        }

        private void CreateClient()
        {
            var httpClient = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.ApiToken);
            // A trailing slash is forced because relative paths such as storeContact are resolved
            // against BaseAddress: a base ending in /api would lose that segment, while one ending
            // in /api/ keeps it and the path is appended after it.
            httpClient.BaseAddress = new Uri(Settings.BaseUrl.EndsWith("/") ? Settings.BaseUrl : Settings.BaseUrl + "/");
            Client = new AlveNiaClient(httpClient);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // With no storage the defaults are used, and they already carry CurrentVersion, so the
            // upgrade step that follows does not try to save to storage that isn't there.
            Settings = storage == null ? new AlveNiaSettings() : await AlveNiaSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        private async Task UpgradeSettingsAsync()
        {
            // Only a stored file with an older version is rewritten; the version number is the
            // only change made, and Save writes back to the storage the settings were loaded from.
            if (AlveNiaSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = AlveNiaSettings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Queries each record type in parallel and concatenates the results in RecordTypes order
        /// before paging, so Offset and Count apply to the merged list: with Offset 10 and Count 5,
        /// items 10 to 14 of the combined results are returned. A null parameter set yields no
        /// records.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null)
                return Array.Empty<AddressBookRecord>();

            return (await Task.WhenAll(RecordTypes.Select(rt => (rt as CrmRecordType).SearchAsync(searchParameters))).ConfigureAwait(false))
                .SelectMany(rec => rec)
                .Skip(searchParameters.Offset)
                .Take(searchParameters.Count)
                .ToArray();
        }

        /// <summary>
        /// Actions follow the record's kind: an address book record gets one action for each
        /// capability its CrmRecordType reports, an activity record gets only a show action, and
        /// any other record, or null, gets an empty list.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();

            if (record != null)
            {
                switch (record)
                {
                    case AddressBookRecord abr:
                        // A record whose type is not a CrmRecordType exposes no capability flags,
                        // so it gets no actions.
                        if (!(abr.Type is CrmRecordType recordType))
                            return actions.ToArray();

                        if (recordType.SupportsShowRecord)
                        {
                            // The URL comes from the record id (see GetPopUrl), and the image is
                            // looked up by the record type's name.
                            actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record))
                            {
                                DisplayText = "Show " + recordType.Name,
                                ImageSet = GetImage(recordType.Name)
                            });
                        }

                        if (recordType.SupportsCreatePhoneActivity)
                        {
                            actions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction)
                            {
                                DisplayText = "Create phone activity",
                                ImageSet = GetImage("Call")
                            });
                        }

                        if (recordType.SupportsCreatePhoneActivityAndShow)
                        {
                            actions.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction)
                            {
                                DisplayText = "Create and show phone activity",
                                ImageSet = GetImage("Call")
                            });
                        }

                        break;

                    // Activities created by CreatePhoneActivity land here; their id carries the
                    // URL that ShowRecord opens.
                    case ActivityRecordType _:
                        actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record))
                        {
                            DisplayText = "Show phone activity",
                            ImageSet = GetImage("Call")
                        });
                        break;
                }
            }

            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Only ShowRecord is dispatched here; the call actions go through DoActivityAction,
            // which also receives the call data.
            if ("ShowRecord".Equals(addinAction?.Action))
                return ShowRecord(addinAction.Record);

            throw new NotImplementedException();
        }

        private Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
                throw new ArgumentNullException(nameof(addinRecord));

            // A null URL means the record has no id, and this is reported as unsupported rather
            // than opening an empty page.
            var url = GetPopUrl(addinRecord);
            if (url == null)
                throw new NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");

            Platform.Current.OpenUrlInBrowser(url);

            return Task.CompletedTask;
        }

        private string GetPopUrl(AddinRecord addinRecord)
        {
            if (string.IsNullOrEmpty(addinRecord?.Id))
                return null;

            // The id is split on '|' and its third piece is taken as the URL: an activity created
            // with id 42 and URL u is stored as Activity|42|u, so element 2 is u.
            var idBits = addinRecord.Id.Split('|');
            return idBits[2];
        }

        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // Both the call and the target record must have the expected concrete types before the
            // action name is checked.
            if (!(call is CallActivityObject cs) || !(addinAction?.Record is AddressBookRecord ad))
                throw new NotSupportedException();

            if ("CreatePhoneActivity".Equals(addinAction?.Action))
                return CreatePhoneActivity(ad, cs);

            if ("CreatePhoneActivityAndShow".Equals(addinAction?.Action))
                return CreatePhoneActivity(ad, cs, true);

            throw new NotSupportedException();
        }

        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false)
        {
            // The property names of this anonymous object become the JSON field names sent to
            // storeActivity.
            var activityMetas = new
            {
                crm_id = call.CallId,
                start = call.Start.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture),
                completed = call.Completed,
                duration = (int)call.Duration.TotalSeconds,
                subject = call.Subject,
                notes = call.Description,
                direction = call.Direction == CallDirection.Outgoing ? "outbound" : "inbound",
                caller = new
                {
                    display_name = call.Caller.DisplayName,
                    ddi = call.Caller.Ddi,
                    tel = call.Caller.DisplayTel,
                    email = call.Caller.Email,
                    department = call.Caller.Department
                },
                called = new
                {
                    display_name = call.Called.DisplayName,
                    ddi = call.Called.Ddi,
                    tel = call.Called.DisplayTel,
                    email = call.Called.Email,
                    department = call.Called.Department
                }
            };

            var resp = await Client.CreateEntity("storeActivity", JObject.FromObject(activityMetas)).ConfigureAwait(false);
            // The new id and URL from the response are joined with '|', and ActivityRecordType
            // adds the Activity prefix, giving the three-part id that GetPopUrl expects.
            var newRecord = new ActivityRecordType(this, (string)resp["data"]["id"] + "|" + (string)resp["data"]["url"]);

            // Showing happens only after creation, since the URL to open comes from the response.
            if (showAfterCreate)
                await ShowRecord(newRecord).ConfigureAwait(false);

            return newRecord;
        }

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // Builds a blank record by passing an empty JSON object through the record type's
            // normal parser.
            return (FindAddressBookRecordTypeById(typeId) as CrmRecordType).GetAddressBookRecordFromJson(new JObject());
        }

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
                throw new ArgumentNullException(nameof(addressBookRecord));
            // Only records without an id, that is new ones, can be saved.
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException(); // No updating of contacts

            CrmRecordType recType = addressBookRecord.Type as CrmRecordType;
            recType.EnsureRequiredFieldsAreSet(addressBookRecord);

            // Contacts are sent form-encoded, unlike activities. Only the first telephone number
            // is included, and the type field is always contact.
            var payload = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("name", addressBookRecord.ContactName),
                new KeyValuePair<string, string>("telephone", addressBookRecord.TelephoneNumbers.FirstOrDefault()),
                new KeyValuePair<string, string>("email", addressBookRecord.Email),
                new KeyValuePair<string, string>("notes", addressBookRecord.Notes),
                new KeyValuePair<string, string>("type", "contact")
            });

            var resp = await Client.CreateEntity("storeContact", payload).ConfigureAwait(false);
            // A successful create returns its record in a non-empty data array, which is parsed
            // into the returned record so it carries the server's id; otherwise the server's
            // message is raised to the user.
            if (resp["data"] is JArray data && data.Count > 0)
            {
                addressBookRecord = recType.GetAddressBookRecordFromJson((JObject)data[0]);
            }
            else
            {
                throw new UserFriendlyException((string)resp["message"]);
            }

            return addressBookRecord;

        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        public bool SupportsDelta => false;

        public ICursor GetCursor(CursorParameters p)
        {
            // A null parameter set is rejected before the cursor starts its background loading.
            return new AlveNiaCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }


        internal static string[] SupportedRecordTypeNames { get; } = new[]
        {
            ContactRecordType.PluralName
        };

        /// <summary>
        /// Shared by all addin instances: each image name is loaded once and kept for the life of
        /// the process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(type, key =>
            {
                // nameof(AlveNia) yields the namespace name, so a key of Call looks for a resource
                // named AlveNiaCall.
                var img = ImageSet.FromResourcesOfCallingAssembly($"{nameof(AlveNia)}{key}");
                // When the named set has no images, the generic AlveNiaAddin image is used and
                // cached under the requested key.
                if (img?.Images?.Any() == false)
                    img = ImageSet.FromResourcesOfCallingAssembly($"{nameof(AlveNia)}Addin");
                return img;
            });
        }
    }
}
