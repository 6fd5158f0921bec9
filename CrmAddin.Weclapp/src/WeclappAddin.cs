/*
 * Implements the add-in's search, action, record creation and cursor features against the CRM's
 * REST API. Load must run first: it reads settings from storage, stamps them with the current
 * version, builds the authenticated HTTP client from tenant and token, and turns the enabled type
 * names into record types that later calls depend on. Search fans out to every record type and
 * merges the results into one page. GetActions offers show and create-call-event actions, which
 * DoAction and DoActivityAction carry out by opening a browser URL or posting an event. Save only
 * creates new records, and GetCursor hands caching to a cursor over the same settings.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using CrmAddin.Weclapp.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Weclapp
{
    [CrmAddinDescription(Author = "Example Developer", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class WeclappAddin : CrmAddinBase, IModifyFeature, ICursorFeature, ISearchFeature, IActionFeature, IActivityActionFeature
    {
        private const string AddinDescription = "weclapp Cloud CRM";
        /// <summary>
        /// Static and keyed by type name, so a name's resources are normally looked up once for all
        /// instances; concurrent first calls may run the factory more than once, keeping one
        /// result.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        /// <summary>
        /// Default for the enabled types in settings and the full option list on the configuration
        /// page; Load matches against these same names.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } =
        {
            WeclappPartyRecordType.PluralName,
            WeclappUserRecordType.PluralName,
        };

        /// <summary>
        /// Looks for an image resource named after the type with a Weclapp prefix, so "Event" looks
        /// up "WeclappEvent"; if that is missing or holds no images, the addin's own image set is
        /// used, and that fallback is what gets cached for the name.
        /// </summary>
        internal static ImageSet GetImage(string type) =>
            _cachedImages.GetOrAdd(type, key =>
            {
                var set = ImageSet.FromResourcesOfCallingAssembly($"Weclapp{key}");
                if (set == null || !(set.Images?.Any() ?? false))
                {
                    set = ImageSet.FromResourcesOfCallingAssembly(nameof(WeclappAddin));
                }

                return set;
            });

        public override string Description => AddinDescription;

        public bool SupportsDelta => true;

        internal WeclappApiClient Client { get; private set; }

        internal WeclappSettings Settings { get; private set; }

        public WeclappAddin(string id) : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration() => new WeclappConfig(this);

        /// <summary>
        /// Settings must be loaded before the upgrade and client steps, which read them.
        /// RecordTypes is a deferred query: each enumeration builds new record type objects from
        /// the enabled names read here, keeping their order and dropping unknown names.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            // Load settings.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);

            // Upgrade old settings.
            await UpgradeSettingsAsync().ConfigureAwait(false);

            // Initialize client.
            InitializeClient();

            // Load record types being used.
            RecordTypes = Settings.EnabledRecordTypeNames.Select<string, WeclappPartyRecordType>(etn =>
                {
                    if (etn.Equals(WeclappPartyRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return new WeclappPartyRecordType(this, "party", "Party", true);
                    }

                    if (etn.Equals(WeclappUserRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return new WeclappUserRecordType(this);
                    }

                    // Not supported.
                    return null;
                })
                .Where(rt => rt != null);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // Without storage the defaults live only in memory: their version is already current,
            // so no upgrade save happens, but any later Save throws ArgumentNullException because
            // no storage is attached.
            if (storage == null)
            {
                Settings = new WeclappSettings();
                return;
            }

            Settings = await WeclappSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        private async Task UpgradeSettingsAsync()
        {
            // The upgrade only stamps the current version and saves; no field is converted.
            // Example: stored version 0 with current version 1 is rewritten as 1, while a newer
            // stored version is left unchanged.
            if (WeclappSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");

                // Save settings after upgrade.
                Settings.Version = WeclappSettings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        private void InitializeClient()
        {
            var client = HttpClientFactory.Default.CreateHttpClient(callback: h => CreateLoggingHttpHandler(h));
            // The base address ends in a slash so relative request paths resolve beneath it
            // instead of replacing its last segment.
            client.BaseAddress = new Uri($"https://{Settings.Tenant}.weclapp.com/webapp/api/v1/");
            // Basic authentication with "*" as user name and the API token as password: token
            // "abc" gives the UTF-8 text "*:abc", sent as KjphYmM=. The client keeps the tenant
            // and token read at load.
            client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"*:{Settings.ApiToken}")));
            Client = new WeclappApiClient(client);
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Replaces each image field still holding a pending download task with its finished image.
        /// Downloads are awaited one at a time; the first failure propagates and leaves later
        /// fields as tasks.
        /// </summary>
        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
            {
                if (field.Value is Task<RawImage> rawImageDownload)
                {
                    field.Value = await rawImageDownload.ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// All record types are searched in parallel with the same parameters, and an exception
        /// from any one fails the whole search. Results are ordered only by record type ID; OrderBy
        /// is stable, so each type keeps its own order. Offset and count then page the merged list:
        /// offset 10 and count 5 yield merged items 11 to 15. The deferred query runs again at
        /// ToArray over the same record objects, so photos resolved in between are kept.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            // No search parameters? Nothing to search for.
            if (searchParameters == null)
            {
                return Array.Empty<AddressBookRecord>();
            }

            // Search everywhere.
            var tasks = RecordTypes.Select(rt => (rt as WeclappPartyRecordType).SearchAsync(searchParameters));
            var results = await Task.WhenAll(tasks).ConfigureAwait(false);

            // Collate results, sort by record type then by first name.
            var records = results.SelectMany(rec => rec)
                .OrderBy(rec => rec.Type.Id)
                .Skip(searchParameters.Offset)
                .Take(searchParameters.Count);

            // Add pictures to addresses if requested.
            if (searchParameters.WithPictures)
            {
                // The try/catch also covers a failing download, so the search does not fail
                // with it.
                await Task.WhenAll(records.Select(async abr =>
                {
                    // Each record is guarded separately, so a failed photo only drops that
                    // record's pending images while the others still resolve.
                    try
                    {
                        await AwaitPhotosAsync(abr).ConfigureAwait(false);
                    }
                    catch (Exception err)
                    {
                        Logger.Exception(err);
                        // The failed photo is left out, not kept as its faulted task.
                        foreach (var field in abr.Fields.Where(f => f.Value is Task<RawImage>))
                            field.Value = null;
                    }
                })).ConfigureAwait(false);
            }

            // Return materialized results.
            return records.ToArray();
        }

        /// <summary>
        /// Returns an empty array for null, non-CRM or unrecognised records. Address book records
        /// get a show action and the two call-event actions as their type flags allow; event
        /// records get one action opening the events list. The show URL is null when GetPopUrl
        /// cannot build one.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            List<AddinAction> actions = new List<AddinAction>();

            // No record? No actions.
            if (record != null)
            {
                // Address book record is the default.
                if (record is AddressBookRecord abr)
                {
                    // Cannot show or create records when it is not a CRM record type.
                    if (!(abr.Type is CrmRecordType crmRecordType))
                    {
                        return actions.ToArray();
                    }

                    if (crmRecordType.SupportsShowRecord)
                    {
                        actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record))
                        {
                            DisplayText = $"Show {crmRecordType.Name}",
                            ImageSet = GetImage(crmRecordType.Name),
                        });
                    }

                    if (crmRecordType.SupportsCreatePhoneActivity)
                    {
                        actions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null)
                        {
                            DisplayText = "Create call event",
                            ImageSet = GetImage("Event"),
                        });
                    }

                    if (crmRecordType.SupportsCreatePhoneActivityAndShow)
                    {
                        actions.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, null)
                        {
                            DisplayText = "Create and show call event",
                            ImageSet = GetImage("Event"),
                        });
                    }
                }

                // CRM event records.
                else if (record is CrmEventRecord)
                {
                    actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record))
                    {
                        DisplayText = "Show events list",
                        ImageSet = GetImage("Event")
                    });
                }
            }

            return actions.ToArray();
        }

        /// <summary>
        /// Only the exact, case-sensitive name ShowRecord is handled; any other name, or a null
        /// action, throws NotSupportedException. Call actions go through DoActivityAction instead.
        /// </summary>
        public Task DoAction(AddinAction addinAction)
        {
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Opens the record's URL in the browser through the platform and completes at once; a
        /// record with no URL throws NotSupportedException.
        /// </summary>
        private Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }

            // Generate URL to show record in weclapp and let platform handle it.
            var url = GetPopUrl(addinRecord);
            if (url == null)
            {
                throw new NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");
            }

            // Open URL in browser.
            Platform.Current.OpenUrlInBrowser(url);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns null for a missing or empty ID. Address book IDs split into three parts, the
        /// second naming the entity and the third its ID: "party" with ID "42" gives the party
        /// detail page for entity 42, "user" the user detail page, anything else null,
        /// case-sensitively. Event records link to the events overview, not the single event.
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord)
        {
            // Empty if not specified.
            if (string.IsNullOrEmpty(addinRecord?.Id))
            {
                return null;
            }

            switch (addinRecord)
            {
                // Person or Organization
                case AddressBookRecord _:
                    // Extract type and real ID.
                    var (_, type, id) = WeclappPartyRecordType.DeconstructId(addinRecord.Id);
                    if (string.IsNullOrEmpty(id))
                    {
                        return null;
                    }

                    // Return link to party.
                    if ("party".Equals(type))
                    {
                        return $"https://{Settings.Tenant}.weclapp.com/webapp/view/party/PartyDetail.page?entityId={id}";
                    }

                    // Return link to user.
                    if ("user".Equals(type))
                    {
                        return $"https://{Settings.Tenant}.weclapp.com/webapp/view/account/user_detail.page?entityId={id}";
                    }

                    break;

                // Event
                case CrmEventRecord _:
                    return $"https://{Settings.Tenant}.weclapp.com/webapp/view/crm/eventOverview.page";
            }

            return null;
        }

        /// <summary>
        /// Needs a call activity and an address book record; the action name then picks plain
        /// creation or creation followed by opening the events list.
        /// </summary>
        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // We only support call activities.
            if (!(call is CallActivityObject callActivityObject) || !(addinAction?.Record is AddressBookRecord abr))
            {
                throw new NotSupportedException();
            }

            if ("CreatePhoneActivity".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivity(abr, callActivityObject);
            }

            if ("CreatePhoneActivityAndShow".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivity(abr, callActivityObject, showAfterCreate: true);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Requires a non-empty subject and a non-null description, whose newlines become br tags.
        /// PartyId is the third part of the record ID; ContactId is filled only when the first part
        /// is "PERSON". DateTimeOffset treats an unspecified-kind DateTime as local. A completed
        /// 90-second call ends 90000 ms after its start; an uncompleted call gets 0, which is left
        /// out of the JSON.
        /// </summary>
        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false)
        {
            // Create call record in CRM.
            if (string.IsNullOrEmpty(call.Subject))
            {
                throw new ArgumentException("Call subject cannot be blank.");
            }

            // Incoming and outgoing directions map to the matching call types; any other direction
            // is logged and sent as a general event.
            string type = "GENERAL"; // Default
            if (call.Direction == CallDirection.Incoming)
            {
                type = "INCOMING_CALL";
            }
            else if (call.Direction == CallDirection.Outgoing)
            {
                type = "OUTGOING_CALL";
            }
            else
            {
                Logger.Warning(
                    $"The only valid call event types are incoming and outgoing, but the given call direction is {call.Direction}. Defaulting to General event type.");
            }

            (string recordType, _, string recordId) = WeclappPartyRecordType.DeconstructId(record.Id);

            // Create a new event record.
            CrmEvent crmEvent = new CrmEvent
            {
                // Set this based on the provided AddressBookRecord type.
                ContactId = recordType == "PERSON" ? recordId : null,

                // Convert newline to br tags.
                Description = call.Description.Replace(Environment.NewLine, "<br/>"),

                // Only send an end time if the call was completed.
                EndDate = call.Completed
                    ? new DateTimeOffset(call.Start + call.Duration).ToUnixTimeMilliseconds()
                    : 0,

                PartyId = recordId,
                StartDate = new DateTimeOffset(call.Start).ToUnixTimeMilliseconds(),
                Subject = call.Subject,
                Type = type
            };

            // Create record in weclapp.
            JObject response = await Client.CreateRecordAsync("crmEvent", JObject.FromObject(crmEvent)).ConfigureAwait(false);

            // Construct ID of crmEvent to return with AddinRecord.
            string id = WeclappPartyRecordType.ConstructId("", "crmEvent", (string) response["id"]);
            CrmEventRecord result = new CrmEventRecord(this, id);

            // Show record if requested.
            if (showAfterCreate)
            {
                await ShowRecord(result).ConfigureAwait(false);
            }

            return result;
        }

        /// <summary>
        /// Looks up the record type by ID and builds a record from an empty JSON object, so no
        /// field starts with a value.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // We need the record type because the types are defined in JSON in the UC.
            WeclappPartyRecordType recordType = FindAddressBookRecordTypeById(typeId) as WeclappPartyRecordType;

            // Ensure record is empty.
            return recordType.GetAddressBookRecordFromJson(new JObject());
        }

        /// <summary>
        /// Only creates new records: one that already has an ID throws NotSupportedException.
        /// Required fields are checked first, then the record is posted to the endpoint named by
        /// its type ID and rebuilt from the server's response, so the caller gets the created
        /// record, not the input.
        /// </summary>
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
            {
                throw new ArgumentNullException(nameof(addressBookRecord));
            }

            if (!string.IsNullOrEmpty(addressBookRecord.Id))
            {
                throw new NotSupportedException();
            }

            WeclappPartyRecordType recType = addressBookRecord.Type as WeclappPartyRecordType;
            recType.EnsureRequiredFieldsAreSet(addressBookRecord);

            JObject json = recType.GetJsonFromAddressBookRecord(addressBookRecord);
            json = await Client.CreateRecordAsync(recType.Id, json).ConfigureAwait(false);
            addressBookRecord = recType.GetAddressBookRecordFromJson(json);
            return addressBookRecord;
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A null parameter set throws. The cursor starts background caching in its constructor and
        /// may reset the shared settings' timestamps, so each call begins a new caching run.
        /// </summary>
        public ICursor GetCursor(CursorParameters p)
        {
            return new WeclappCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }
    }
}
