/*
 * A CRM add-in that searches, shows, creates and lists related data for records held behind a REST
 * API, and reports telephony calls to that API. Load reads and upgrades settings, starts a
 * background thread that drains a blocking queue of host events, registers the record types,
 * builds the HTTP client and pings the API; Unload unsubscribes and completes the queue so that
 * thread ends. The host's event handler only enqueues; the thread folds each calls-changed
 * snapshot into per-call timing state and posts a call record the first time a call passes the
 * event filter. Record ids are slash-separated, with the first segment naming the type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Common.Events;
using CrmAddin.QuabeRex.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.AddinHost;
using static IXRIRIX.AddinHost.Models.CallsChangedEventModel;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Models;

namespace CrmAddin.QuabeRex
{
    [CrmAddinDescription(Author = "TM", Description = AddinDescription, WithEvents = true)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class QuabeRexAddin : CrmAddinBase, IActionFeature, ISearchFeature, IModifyFeature, IRelatedDataFeature

    {
        private const string AddinDescription = "QuabeRex";
        /// <summary>
        /// Static, so every add-in instance in the process shares the same images per type name.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
        private readonly IAddinHost _telephony;
        /// <summary>
        /// Created only when a host is supplied; it hands events from the host's thread to the
        /// single consumer thread started in Load.
        /// </summary>
        private BlockingCollection<AddinHostEventEventArgs> _events;
        /// <summary>
        /// Keyed by call id and touched only from the consumer thread, so it needs no lock.
        /// </summary>
        private readonly Dictionary<string, LegacyCallInfo> _knownCalls;

        internal QuabeRexClient Client { get; private set; }

        internal static ImageSet GetImage(string type)
        {
            // Cached per type name for the process lifetime. If the assembly has no images for
            // "QuabeRex" + type, the add-in's own image set is used, so an unknown type still
            // gets an icon.
            return _cachedImages.GetOrAdd(type, key =>
                                                       {
                                                           // The resource name is the description constant
                                                           // followed by the type, so type "Relationship" looks
                                                           // up "QuabeRexRelationship".
                                                           var set = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
                                                           // A null set, a null image list and an empty list
                                                           // all count as "no images" here.
                                                           if (set?.Images?.Any() != true)
                                                           {
                                                               set = ImageSet.FromResourcesOfCallingAssembly(nameof(QuabeRexAddin));
                                                           }
                                                           return set;
                                                       });
        }

        internal ContactRecordType ContactRecordType { get; private set; }
        public override string Description => AddinDescription;

        /// <summary>
        /// Gives null when there is no host or no owner contact, and an empty string if reading the
        /// contact throws.
        /// </summary>
        internal string HostTel
        {
            get
            {
                try
                {
                    return _telephony?.OwnerContactInt?.DisplayTel;
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Sent as the extension on each posted call; the host telephone is passed to
        /// OrDefaultIfNullOrEmpty as the fallback for an empty Extension setting.
        /// </summary>
        internal string ConfiguredExtensionNumber => Settings.Extension.OrDefaultIfNullOrEmpty(HostTel);
        internal QuabeRexSettings Settings { get; private set; }
        /// <summary>
        /// Ids of calls already posted to the API; an id is dropped once its call is seen
        /// disconnected, which lets the same id be posted again later.
        /// </summary>
        private List<string> lCalls = new List<string>();

        public QuabeRexAddin(string id, IAddinHost telephony)
            : base(id)
        {
            _telephony = telephony;
            _knownCalls = new Dictionary<string, LegacyCallInfo>();
        }

        public override ICrmConfiguration CreateConfiguration() => new QuabeRexConfig(this);

        /// <summary>
        /// Order matters: settings must be loaded before InitializeClient reads ApiKey and
        /// BaseApiUrl, and the consumer thread starts before subscribing so queued events always
        /// have a reader. Any exception from the final ping propagates out of Load.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            if (_telephony != null)
            {
                _events = new BlockingCollection<AddinHostEventEventArgs>();
                // A background thread, so it does not keep the process alive on exit.
                new Thread(SynchronousEventHandler)
                {
                    IsBackground = true
                }
                .Start();
                _telephony.Event += Telephony_Event;
            }

            ContactRecordType = new ContactRecordType(this);
            RecordTypes = new List<AddressBookRecordType>
            {
                new RelationshipRecordType(this),
                new ProposalRecordType(this),
                new PrivateIndividualRecordType(this),
                new SoleTraderRecordType(this),
                new LimitedCompanyRecordType(this),
                new LLPRecordType(this),
                new RegisteredCharityRecordType(this)
            };

            InitializeClient();
            await Client.Get("ping").ConfigureAwait(false);
        }

        private void InitializeClient()
        {
            // The api-key header and base address set here apply to every request made through
            // Client.
            var client = HttpClientFactory.Default.CreateHttpClient(hch => CreateLoggingHttpHandler(hch));
            client.DefaultRequestHeaders.Add("api-key", Settings.ApiKey);
            client.BaseAddress = new Uri(Settings.BaseApiUrl);
            Client = new QuabeRexClient(client);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // Without storage the add-in runs on default settings.
            if (storage == null)
            {
                Settings = new QuabeRexSettings();
            }
            else
            {
                Settings = await QuabeRexSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        private async Task UpgradeSettingsAsync()
        {
            // Settings below version 1 are stamped 1 and saved, so later loads skip this step.
            if (Settings.Version < 1)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = 1;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload()
        {
            if (_telephony != null) _telephony.Event -= Telephony_Event;
            // After CompleteAdding, Take throws once the queue is empty, which is how
            // SynchronousEventHandler leaves its loop.
            _events?.CompleteAdding();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only QuabeRexRecordType instances with SupportsSearch take part. Their searches run
        /// concurrently, results are joined in record-type order, and Offset/Count apply to the
        /// combined list: with 3 and 20 hits, Offset 5 and Count 10 skip all 3 plus 2 of the second
        /// and return its next 10.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null) return Array.Empty<AddressBookRecord>();

            var searchableRecordTypes =
                RecordTypes
                    .Where(rt => rt is QuabeRexRecordType { SupportsSearch: true })
                    .Cast<QuabeRexRecordType>();

            var records = (await Task.WhenAll(
                               from rt in searchableRecordTypes
                               select rt.SearchAsync(searchParameters)
                           ).ConfigureAwait(false))
                          .SelectMany(rec => rec)
                          .Skip(searchParameters.Offset)
                          .Take(searchParameters.Count)
                          .ToList();
            return records.ToArray();
        }

        /// <summary>
        /// Only an address-book record whose type is a CrmRecordType with SupportsShowRecord gets
        /// one ShowRecord action; anything else, including null, gets an empty array. The URL is
        /// computed here as well and may be null.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            if (record != null)
            {
                if (record is AddressBookRecord addressBookRecord)
                {
                    if (!(addressBookRecord.Type is CrmRecordType rt))
                    {
                        return actions.ToArray();
                    }

                    if (rt.SupportsShowRecord)
                    {
                        actions.Add(
                            new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record))
                            {
                                DisplayText = "Show " + rt.Name, ImageSet = GetImage(rt.Name)
                            }
                        );
                    }
                }
            }

            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Any other action name, or a null action, ends in NotImplementedException.
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal)) return ShowRecord(addinAction.Record);
            throw new NotImplementedException();
        }

        private Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }

            // A null URL means no page is known for this record, reported as NotSupportedException
            // instead of opening nothing.
            var url = GetPopUrl(addinRecord);
            if (url == null)
            {
                throw new NotSupportedException($@"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");
            }

            Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The id is read as "type/id". An empty id gives null; only an address-book record whose
        /// type segment is "relationship" gets a URL, built from the subdomain and API key settings
        /// and the second segment, e.g. "relationship/abc" embeds "abc".
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord)
        {
            if (addinRecord == null)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }
            if (string.IsNullOrEmpty(addinRecord.Id)) return null;

            var recordType = addinRecord.Id.Split('/')[0];
            var id = addinRecord.Id.Split('/')[1];
            if (addinRecord is AddressBookRecord)
            {
                switch (recordType)
                {
                    case "relationship":
                        return $"https://{Settings.Subdomain}.quotevineapp.com/qvine/f?p=246:90000::::90000:P90000_API_KEY,P90000_RID_HASH:{Settings.ApiKey},{id}";
                }
            }

            return null;
        }

        /// <summary>
        /// Runs on the host's thread and only enqueues. CompleteAdding can happen between the check
        /// and Add, and the InvalidOperationException Add then throws is caught.
        /// </summary>
        private void Telephony_Event(object sender, AddinHostEventEventArgs e)
        {
            try
            {
                if (_events?.IsAddingCompleted == false)
                {
                    _events?.Add(e);
                }
                else
                {
                    Logger.Error("Not adding telephony event, addin is unloading");
                }
            }
            catch (InvalidOperationException)
            {
                Logger.Error("Failed to add telephony event, addin is unloading");
            }
        }

        /// <summary>
        /// Handles one event at a time in arrival order and blocks on each batch, so _knownCalls
        /// and lCalls are only ever used from this thread. Take throws InvalidOperationException
        /// once the queue is completed and empty, which ends the thread.
        /// </summary>
        private void SynchronousEventHandler()
        {
            while (!_events.IsCompleted)
            {
                try
                {
                    var addinHostEvent = _events.Take();
                    // Payloads other than call changes are taken off the queue and dropped.
                    if (addinHostEvent.Event.Payload is CallsChangedModel callsChanged)
                    {
                        ProcessChangedCallsAsync(callsChanged).Wait();
                    }
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is OperationCanceledException)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Each snapshot is treated as the full list of current calls: entries missing from it are
        /// forgotten at the end. One timestamp serves the whole batch so ringing intervals line up.
        /// </summary>
        private async Task ProcessChangedCallsAsync(CallsChangedModel callsChanged)
        {
            var eventTime = DateTimeOffset.UtcNow;

            foreach (var mergedCall in callsChanged.Calls)
            {
                // A first-seen call starts as Missed unless it is already Connected, with
                // LastState Disconnected.
                _knownCalls.GetOrAdd(mergedCall.Id,
                                     delegate (string _)
                                     {
                                         return new LegacyCallInfo
                                         {
                                             Call = mergedCall, Missed = mergedCall.CallState != CallState.Connected,
                                             LastState = CallState.Disconnected
                                         };
                                     });

                // Reads the state from the previous snapshot's Call, which is only replaced
                // further down; a fresh entry holds the current call, so its state is the current
                // one.
                var lastState = _knownCalls[mergedCall.Id].Call?.CallState ?? CallState.Disconnected;
                if (lastState != _knownCalls[mergedCall.Id].LastState)
                {
                    _knownCalls[mergedCall.Id].LastState = lastState;
                }

                // If the previous snapshot saw the call ringing, the time since then is added:
                // ringing at t=0 and a new snapshot at t=7 add 7 seconds.
                if (_knownCalls[mergedCall.Id].LastRinging != null)
                {
                    _knownCalls[mergedCall.Id].DurationRinging += eventTime - _knownCalls[mergedCall.Id].LastRinging.Value;
                }

                // The mark is set only while ringing and cleared otherwise, so only time between
                // ringing snapshots is counted.
                var ringingStates = new[] { CallState.Ringing };
                if (!ringingStates.Contains(mergedCall.CallState))
                {
                    _knownCalls[mergedCall.Id].LastRinging = null;
                }
                else
                {
                    _knownCalls[mergedCall.Id].LastRinging = eventTime;
                }

                // Uses the previous Call's Duration before it is replaced: a duration of 60
                // seconds with 7 seconds of ringing stores 53 seconds, later posted as hold time.
                _knownCalls[mergedCall.Id].DurationOther =
                    _knownCalls[mergedCall.Id].Call.Duration - _knownCalls[mergedCall.Id].DurationRinging;
                _knownCalls[mergedCall.Id].Call = mergedCall;

                // Missed is cleared as soon as the call is seen Connected or Disconnected.
                if (_knownCalls[mergedCall.Id].Missed
                    && (mergedCall.CallState == CallState.Connected || mergedCall.CallState == CallState.Disconnected))
                {
                    _knownCalls[mergedCall.Id].Missed = false;
                }

                // Every call is passed on at every snapshot; CallNotifyAsync decides whether
                // anything is posted.
                await CallNotifyAsync(_knownCalls[mergedCall.Id]).ConfigureAwait(false);
            }

            // ToList takes the keys first, since removing from a dictionary while enumerating its
            // keys would throw.
            foreach (var deadCallId in _knownCalls.Keys
                                                  .Where(id => !callsChanged.Calls.Any(mc => mc.Id == id)).ToList())
            {
                _knownCalls.Remove(deadCallId);
            }
        }

        /// <summary>
        /// The id goes into lCalls before the request, so a failed post is logged and not retried.
        /// All errors are swallowed, so one bad call does not stop the rest of the batch.
        /// </summary>
        private async Task CallNotifyAsync(LegacyCallInfo legacyCallData)
        {
            try
            {
                if (EventHelper.PassesEventConfig(Settings, legacyCallData.Call))
                {
                    if (!lCalls.Contains(legacyCallData.Call.Id))
                    {
                        lCalls.Add(legacyCallData.Call.Id);
                        try
                        {
                            dynamic payload = new JObject();
                            // Start time in local time with an invariant, fixed format.
                            payload.call_date = legacyCallData.Call.StartTimeUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                            // Ring and hold fields are left out entirely when their duration is
                            // zero.
                            if (legacyCallData.DurationRinging != TimeSpan.Zero)
                                payload.ring_duration_seconds = legacyCallData.DurationRinging.TotalSeconds;
                            payload.call_duration_seconds = legacyCallData.Call.Duration.TotalSeconds;
                            if (legacyCallData.DurationOther != TimeSpan.Zero)
                                payload.hold_duration_seconds = legacyCallData.DurationOther.TotalSeconds;

                            // Anything not outgoing, internal calls included, is sent as "I";
                            // internal calls are marked separately by internal_flag.
                            payload.direction = legacyCallData.Call.Direction == CallDirection.Outgoing ? "O" : "I";
                            payload.source_number = legacyCallData.Call.CallerContact.E164;
                            payload.destination_number = legacyCallData.Call.CalledContact.E164;
                            payload.extension = ConfiguredExtensionNumber;
                            payload.internal_flag =
                                legacyCallData.Call.Direction == CallDirection.Internal ? "Y" : "N";
                            await Client.CreateCall(payload).ConfigureAwait(false);
                        }
                        catch (Exception ex)
                        {
                            Logger.Exception(ex);
                        }
                    }
                }

                // Checked even when the filter rejects the call, so every id leaves lCalls once
                // its call disconnects.
                if (legacyCallData.Call.CallState == CallState.Disconnected)
                {
                    lCalls.Remove(legacyCallData.Call.Id);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // The type is resolved by its id, and the record is built from an empty JSON object.
            var recType = FindAddressBookRecordTypeById(typeId) as CrmRecordType;
            return recType.GetAddressBookRecordFromJson(new JObject());
        }
        /// <summary>
        /// Only new records (empty id) can be saved. The record's fields go to the API with
        /// legal_form set to the type id and the configured account manager; when the type asks for
        /// a sub-contact, the same JSON is posted again under the new relationship_id.
        /// </summary>
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
            {
                throw new ArgumentNullException(nameof(addressBookRecord));
            }
            if (!string.IsNullOrEmpty(addressBookRecord.Id)) throw new NotSupportedException();

            var recType = addressBookRecord.Type as QuabeRexRecordType;
            // The response is always parsed as a relationship, whatever type was saved.
            var rRt = (RelationshipRecordType)FindAddressBookRecordTypeById("relationship");
            recType.EnsureRequiredFieldsAreSet(addressBookRecord);
            var json = recType.GetJsonFromAddressBookRecord(addressBookRecord);
            json["legal_form"] = recType.Id;
            json["account_manager"] = Settings.AccountManager;

            var newJson = await Client.CreateEntity("relationships/", json).ConfigureAwait(false);  // create relationship
            if (recType.CreateSubContact)
            {
                var newContact = await Client.CreateEntity($"relationships/{newJson["relationship_id"]}/contacts/", json).ConfigureAwait(false); // create contact
            }

            // The created relationship is returned, so the caller gets its id to show or link it.
            return rRt.GetAddressBookRecordFromJson(newJson);
        }
        /// <summary>
        /// Deleting records is not supported.
        /// </summary>
        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The id is read as three segments, object type/record type/record id, and only the record
        /// id goes into each request. Types are fetched in order, keeping at most offset+limit
        /// items in all: offset 2 and limit 3 need 5, so 4 from the first type and 1 from the
        /// second, then the loop stops and items 3 to 5 are returned.
        /// </summary>
        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            string recType = record.Id.Split('/')[1];
            string recId = record.Id.Split('/')[2];
            string objType = record.Id.Split('/')[0];
            var records = new List<RelatedDataRecord>();
            foreach (var rdrType in relatedDataTypes.Cast<QuabeRexRelatedDataType>())
            {
                var json = await Client.GetRelationshipRelated(recId, rdrType.Id).ConfigureAwait(false);
                records.AddRange(json.Take(offset + limit - records.Count).Select(item => rdrType.GetRelatedDataRecordFromJson((JObject)item)));
                if (records.Count >= offset + limit) break;
            }

            return records.Skip(offset).Take(limit).ToArray();
        }

        /// <summary>
        /// Related data is never found by search parameters; the result is always empty.
        /// </summary>
        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            return Task.FromResult(Array.Empty<AddinRecord>());
        }

        /// <summary>
        /// Per-call state kept between snapshots by ProcessChangedCallsAsync and read by
        /// CallNotifyAsync.
        /// </summary>
        internal class LegacyCallInfo
        {
            internal MergedCallModel Call { get; set; }
            internal bool Missed { get; set; }
            internal CallState LastState { get; set; }
            /// <summary>
            /// Time of the latest snapshot in which the call was ringing, or null when it was not.
            /// </summary>
            internal DateTimeOffset? LastRinging { get; set; }
            internal TimeSpan DurationRinging { get; set; }
            /// <summary>
            /// The previous snapshot's duration minus accumulated ringing time.
            /// </summary>
            internal TimeSpan DurationOther { get; set; }
        }
    }
}
