/*
 * Connects the telephony host to the service. Load reads and upgrades settings, builds the enabled
 * record types, and configures an HTTP client with the base URL and api-token header. It then runs
 * a test search, so a bad connection throws during load. Search either fetches one record by a
 * composite id "type|id|…" or searches by E.164 number across enabled types, turning each JSON
 * array into address book records and optionally resolving picture tasks. The actions read the
 * same '|'-separated id: its third part is the URL Show opens, and its first two parts identify
 * the record when an incoming call is posted as an activity. Client, Settings and RecordTypes are
 * set in Load, so Load must run before search or actions.
 */
using CrmAddin.MelleNix.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.MelleNix
{
    [CrmAddinDescription(Author = "Integrations", Description = "MelleNix")]
    [CrmAddinActionFeatureParameters(
        CanShowRecord = true,
        CanCreateActivity = true,
        CanShowActivity = false)]
    public sealed class MelleNixAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ISearchFeature
    {
        private const string AddinDescription = "MelleNix";

        internal MelleNixApiClient Client;
        private readonly IAddinHost _telephony;

        /// <summary>
        /// Offered in the config grid and used as the default set of enabled types.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } = new[] { CandidateRecordType.PluralName, ContactRecordType.PluralName };

        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
        /// <summary>
        /// Caches one image set per key; a type name such as "Candidate" looks up the resource
        /// "MelleNixCandidate".
        /// </summary>
        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(type, key =>
            {
                var imageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
                // The fallback applies only when a set is found with an empty image list; a null
                // set or null list makes the expression true and is cached as returned.
                if ((imageSet?.Images?.Any() ?? true) == false)
                {
                    imageSet = ImageSet.FromResourcesOfCallingAssembly("MelleNixAddin");
                }

                return imageSet;
            });
        }

        public override string Description => AddinDescription;

        /// <summary>
        /// Replaced on every Load, so it reflects the storage last loaded.
        /// </summary>
        internal MelleNixSettings Settings { get; private set; }

        /// <summary>
        /// Constructs a <see cref="MelleNixAddin"/>
        /// </summary>
        public MelleNixAddin(string id, IAddinHost telephony) : base(id)
        {
            _telephony = telephony;
        }

        /// <inheritdoc />
        public override ICrmConfiguration CreateConfiguration()
        {
            return new MelleNixConfig(this);
        }

        /// <inheritdoc />
        public override async Task Load(IKeyValueStorage storage)
        {
            // Settings come first because the upgrade, the record types and the client all read
            // them.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            // Names are matched case-insensitively, and names matching neither type are dropped,
            // so a stale or unknown entry in settings is ignored.
            RecordTypes = Settings.EnabledRecordTypeNames
                .Select(etn =>
                {
                    if (etn.Equals(CandidateRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return new CandidateRecordType(this);
                    }
                    if (etn.Equals(ContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return new ContactRecordType(this);
                    }

                    return null as CrmRecordType;
                })
                .Where(rt => rt != null);
            // Built after settings, since it reads ApiBase and APIKey.
            InitializeClient();

            // Testing connection on load, as we need to throw an exception if
            // we can not connect with the addin.
            await Client.Search("123", 10, 1, RecordTypes.Select(x => x.Id).ToArray()).ConfigureAwait(false);
        }

        private void InitializeClient()
        {
            // http client for the api.
            var httpClient = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
            // The base URL ends with '/', so relative paths such as "contact/42" are appended to
            // it.
            httpClient.BaseAddress = new Uri(Settings.ApiBase);
            // Sent with every request this client makes.
            httpClient.DefaultRequestHeaders.Add("api-token", Settings.APIKey);

            Client = new MelleNixApiClient(httpClient);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // With no storage, defaults enable all types and already hold CurrentVersion, so the
            // upgrade below does not try to save them.
            Settings = (storage == null) ? new MelleNixSettings() : await MelleNixSettings.LoadAsync(storage).ConfigureAwait(false);
        }
        private async Task UpgradeSettingsAsync()
        {
            var old = Settings.Version;
            // Upgrading only stamps the new version and saves; no other setting is converted.
            if (old < MelleNixSettings.CurrentVersion)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");

                // The version is set before saving, so a successful save is not repeated on the
                // next load.
                Settings.Version = MelleNixSettings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Image fields may hold a pending Task&lt;RawImage&gt;; each one is awaited in turn and
        /// replaced by the finished image.
        /// </summary>
        internal async static Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
            {
                if (field.Value is Task<RawImage> awaitableImage)
                {
                    var image = await awaitableImage.ConfigureAwait(false);
                    field.Value = image;
                }
            }
        }

        #region ISearchFeature

        /// <inheritdoc />
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            // A null request yields no records rather than an error.
            if (searchParameters == null)
                return Array.Empty<AddressBookRecord>();

            var content = default(JObject);
            // A direct lookup by id, e.g. "contact|42|…" gives entity "contact" and id "42", and
            // requests "contact/42".
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                var entity = searchParameters.Id.Split('|')[0];
                var id = searchParameters.Id.Split('|')[1];

                var recordType = RecordTypes.FirstOrDefault(x => x.Id == entity) as MelleNixRecordType;
                content = await Client.GetAsync(recordType.Id + "/" + id).ConfigureAwait(false);
                return new[] { recordType.GetAddressBookRecordFromJson(content) };
            }
            // Without an id, only a telephone number search is supported.
            if (string.IsNullOrEmpty(searchParameters.TelephoneNumber?.E164))
                throw new UserFriendlyException("This addin only supports search by telephone number.");

            // One request covers all enabled types; the response is an object keyed by type id.
            content = await Client.Search(
                searchParameters.TelephoneNumber.E164,
                searchParameters.Count, searchParameters.Offset,
                RecordTypes.Select(x => x.Id).ToArray()).ConfigureAwait(false);


            var results = new List<AddressBookRecord>();

            // candidates
            var candidateRT = RecordTypes.FirstOrDefault(x => x.Id == "candidate") as CandidateRecordType;
            // Only enabled types are read, and a type is absent from RecordTypes when it is turned
            // off in settings.
            if (candidateRT != null)
            {
                // Each element of the "candidate" array is cast to a JObject and mapped through
                // the candidate field maps.
                foreach (JObject candidateContent in content["candidate"])
                {
                    var abr = candidateRT.GetAddressBookRecordFromJson(candidateContent);
                    results.Add(abr);
                }
            }

            // contacts
            var contactRT = RecordTypes.FirstOrDefault(x => x.Id == "contact") as ContactRecordType;
            if (contactRT != null)
            {
                // Each element of the "contact" array is mapped the same way, after the
                // candidates, so candidates come first in the result.
                foreach (JObject contactContent in content["contact"])
                {
                    var abr = contactRT.GetAddressBookRecordFromJson(contactContent);
                    results.Add(abr);
                }
            }

            // The service call already received Count and Offset, so the merged list is only
            // capped at Count here.
            var records = results.ToArray().AsEnumerable().Take(searchParameters.Count);
            // The try/catch also catches a photo task that faults later, so it does not fault
            // Task.WhenAll.
            if (searchParameters.WithPictures)
            {
                // Photos of all records are awaited in parallel, one task per record.
                await Task.WhenAll(records.Select(async abr =>
                {
                    try
                    {
                        await AwaitPhotosAsync(abr).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex, nameof(Search));
                        // The failed photo is left out, not kept as its faulted task.
                        foreach (var field in abr.Fields.Where(f => f.Value is Task<RawImage>))
                            field.Value = null;
                    }
                })).ConfigureAwait(false);
            }

            // records enumerates the same record objects held in the array, so the photos resolved
            // above are kept in the result.
            return records.ToArray();
        }

        #endregion ISearchFeature

        #region IActionFeature

        /// <inheritdoc />
        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            // Only address book records whose type is a CrmRecordType get actions; anything else
            // gets an empty array.
            if (record is AddressBookRecord abr)
            {
                if (!(abr.Type is CrmRecordType crt))
                    return actions.ToArray();

                if (crt.SupportsShowRecord)
                {
                    // The target URL is the third part of the record id.
                    actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(record))
                    {
                        DisplayText = $"Show {crt.Name}",
                        ImageSet = GetImage(crt.Name),
                    });
                }
                if (crt.SupportsCreatePhoneActivity)
                {
                    // No URL is attached; the host routes this action to DoActivityAction.
                    actions.Add(new AddinAction(record, nameof(CreatePhoneActivity), AddinActionKind.CallAction, null)
                    {
                        DisplayText = $"Create phone activity",
                        ImageSet = GetImage("Call"),
                    });
                }
            }

            return actions.ToArray();
        }

        /// <inheritdoc />
        public Task DoAction(AddinAction addinAction)
        {
            // Only ShowRecord is handled here; any other action name throws.
            if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
                return ShowRecord(addinAction.Record);
            
            throw new NotImplementedException();
        }

        private Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
                throw new System.ArgumentNullException(nameof(addinRecord));
            
            var popUrl = GetPopUrl(addinRecord);
            // Null when the record has no id.
            if (popUrl == null)
                throw new NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");

            // Opens the URL in the platform's browser and completes at once.
            Platform.Current.OpenUrlInBrowser(popUrl);

            return Task.CompletedTask;
        }
        private string GetPopUrl(AddinRecord addinRecord)
        {
            if (string.IsNullOrEmpty(addinRecord?.Id))
                return null;

            // Third '|' segment of the id, e.g. "contact|42|<url>" yields the URL.
            return addinRecord.Id?.Split('|')[2];
        }

        #endregion IActionFeature

        #region IActivityActionFeature

        /// <inheritdoc />
        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // Needs both a call activity and an address book record, or it throws.
            if (!(call is CallActivityObject callAct) || !(addinAction?.Record is AddressBookRecord record))
                throw new NotSupportedException();

            if (nameof(CreatePhoneActivity).Equals(addinAction?.Action, StringComparison.Ordinal))
                return CreatePhoneActivity(record, callAct);

            throw new NotSupportedException();
        }

        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call)
        {
            // Outgoing and other directions are logged and skipped, returning null.
            if (call.Direction != CallDirection.Incoming)
            {
                Logger.Info("Failed to create activity as api only support incoming calls");
                return null;
            }

            // The caller's number goes into the record part of the payload and the called number
            // into the user part.
            var pn = _telephony.ParseNumber(call.Caller.DisplayTel);
            var pn2 = _telephony.ParseNumber(call.Called.DisplayTel);

            // The start time is sent in UTC with a Z suffix using the invariant culture. The
            // duration is cut to whole seconds, e.g. 95.7 s becomes 95.
            var payload = new
            {
                call_id = call.CallId,
                subject = call.Description,
                description = call.Description,
                direction = "incoming",
                start_time = call.Start.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture),
                completed = true,
                duration = (int)call.Duration.TotalSeconds,
                record = new
                {
                    id = record.Id.Split('|')[1],
                    type = record.Id.Split('|')[0],
                    phone_number = pn.E164,
                },
                user = new
                {
                    phone_number = pn2.E164,
                    email = Settings.UserEmail,
                },
            };

            try
            {
                var result = await Client.RegisterCall(JObject.FromObject(payload)).ConfigureAwait(false);
                var id = (string)result["id"];
            }
            catch (HttpResponseException ex)
            {
                // A 404 is reported to the user as an unmatched number; every other HTTP failure
                // is rethrown unchanged.
                if (ex.StatusCode == System.Net.HttpStatusCode.NotFound)
                    throw new UserFriendlyException("Failed to create activity - phone number not matched correctly.", ex);
                throw;
            }

            // Returns null on success as well, so no record is handed back to the host.
            return null;
        }

        #endregion
    }
}
