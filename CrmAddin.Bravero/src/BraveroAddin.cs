/*
 * Hosts the Bravero CRM add-in: it loads settings, builds the authenticated REST client, serves
 * contact search and a show-record action, and writes call events to the CRM as phone-log entries.
 * Load must run first, because it sets Settings, RecordTypes and Client, which the other members
 * use. Telephony events arrive on the host's thread and are queued in a blocking collection. A
 * dedicated background thread drains that queue one event at a time, so only one thread ever
 * touches lCallsInProgress. Each call change is mapped to a CRM state, and only changes of that
 * state are posted.
 */
using CrmAddin.Common.Events;
using CrmAddin.Bravero.Api;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.AddinHost;
using static IXRIRIX.AddinHost.Models.CallsChangedEventModel;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Events;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Models;

namespace CrmAddin.Bravero
{
    [CrmAddinDescription(Author = "JD", Description = AddinDescription, WithEvents = true)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = true)]
    public sealed class BraveroAddin : CrmAddinBase, IActionFeature, ISearchFeature
    {
        private const string AddinDescription = "Bravero";
        internal BraveroRestClient Client;
        private BlockingCollection<AddinHostEventEventArgs> _events;
        private readonly IAddinHost _telephony;

        /// <summary>
        /// Caches one image set per record type name. For type Contact it looks for resources named
        /// BraveroContact and falls back to the BraveroAddin set when none are found.
        /// </summary>
        internal static ImageSet GetImage(string type) => _cachedImages.GetOrAdd(type, key =>
        {
            var imageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
            if (imageSet?.Images?.Any() != true)
                imageSet = ImageSet.FromResourcesOfCallingAssembly("BraveroAddin");
            return imageSet;
        });

        public override string Description => AddinDescription;

        internal BraveroSettings Settings { get; private set; }

        /// <summary>
        /// Calls the add-in is tracking, matched by call id. Only ProcessChangedCallsAsync reads or
        /// changes this list, and it runs on the event thread.
        /// </summary>
        List<BraveroCall> lCallsInProgress = new List<BraveroCall>();

        public BraveroAddin(string id, IAddinHost telephony)
            : base(id)
        {
            _telephony = telephony;
        }

        public override ICrmConfiguration CreateConfiguration() => new BraveroConfig(this);

        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        public override async Task Load(IKeyValueStorage storage)
        {
            // Settings are loaded and upgraded before anything else because the auth callback and
            // the client's base address both read them.
            await this.InitializeSettingsAsync(storage).ConfigureAwait(false);
            await this.UpgradeSettingsAsync().ConfigureAwait(false);

            if (_telephony != null)
            {
                // The queue and its consumer thread are created before subscribing, so events that
                // arrive right after subscribing already have a queue.
                _events = new BlockingCollection<AddinHostEventEventArgs>();
                new Thread(SynchronousEventHandler) { IsBackground = true }.Start();
                _telephony.Event += Telephony_Event;
            }

            RecordTypes = new[]
            {
                new ContactRecordType(this)
            };

            // Each request goes through AuthorizingHandler wrapping the logging handler, with the
            // Basic scheme, GetBasicAuthString for credentials and RetryRequired for the retry
            // decision.
            var c = HttpClientFactory.Default.CreateHttpClient(hch => new AuthorizingHandler(CreateLoggingHttpHandler(hch), RetryRequired, GetBasicAuthString, "Basic"));

            Client = new BraveroRestClient(c, Settings.ApiBase);
        }
        public Task<string> GetBasicAuthString(CancellationToken cancel)
        {
            // Username and Password are joined with a colon, ASCII-encoded and then
            // Base64-encoded. They are read on every call, so the header follows the current
            // Settings values.
            var value = Convert.ToBase64String(Encoding.ASCII.GetBytes(Settings.Username + ":" + Settings.Password));
            return Task.FromResult(value);
        }
        public Task<bool> RetryRequired(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            // Reports no response as needing a retry.
            return Task.FromResult(false);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // Without storage the add-in runs on default settings, whose Version already equals
            // CurrentVersion, so no upgrade save follows.
            if (storage == null)
            {
                Settings = new BraveroSettings();
                return;
            }
            Settings = await BraveroSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        private async Task UpgradeSettingsAsync()
        {
            // Only stored settings with an older Version are stamped with CurrentVersion and saved
            // back, for example 0 from a file written without a Version. New defaults never reach
            // Save, which needs the Storage set by LoadAsync.
            if (BraveroSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info(@"Settings need to be upgraded, this may take a few seconds...");

                this.Settings.Version = BraveroSettings.CurrentVersion;

                await Settings.Save().ConfigureAwait(false);
            }

        }

        public override Task Unload()
        {
            if (_telephony != null) _telephony.Event -= Telephony_Event;
            // Completing the queue lets the consumer thread drain what is left, then exit when
            // Take throws.
            _events?.CompleteAdding();
            return Task.CompletedTask;
        }

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null)
                return Array.Empty<AddressBookRecord>();

            var resultsArrays = await Task.WhenAll(RecordTypes.Select(rt => (rt as CrmRecordType).SearchAsync(searchParameters))).ConfigureAwait(false);
            // Offset and Count page over the combined results of all record types. With 10 hits,
            // Offset 2 and Count 5 return hits 3 to 7.
            return resultsArrays.SelectMany(rec=> rec).ToArray().Skip(searchParameters.Offset).Take(searchParameters.Count).ToArray();
        }

        public AddinAction[] GetActions(AddinRecord record)
        {
            var actionList = new List<AddinAction>();
            if (record != null)
            {
                if (record is AddressBookRecord addressBookRecord)
                {
                    // Records whose type is not a CrmRecordType get no actions.
                    if (!(addressBookRecord.Type is CrmRecordType recordType))
                    {
                        return actionList.ToArray();
                    }

                    if (recordType.SupportsShowRecord)
                    {
                        string pop = null;
                        // A failing URL lookup is only logged. The action is still added, with a
                        // null URL.
                        try
                        {
                            pop = GetPopUrl(record);
                        }
                        catch (Exception exc)
                        {
                            Logger.Warning($"Could not get pop url for record with id '{record?.Id}': {exc.Message}");
                        }
                        actionList.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, pop) { DisplayText = $"Show {recordType.Name}", ImageSet = BraveroAddin.GetImage(recordType.Name)} );
                    }
                }
            }
            return actionList.ToArray();
        }



        public Task DoAction(AddinAction addinAction)
        {
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }
            // Any action other than ShowRecord, including a null action, throws.
            throw new NotSupportedException();
        }
        private Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
                throw new ArgumentNullException(nameof(addinRecord));
            string url = GetPopUrl(addinRecord);
            Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }

        private string GetPopUrl(AddinRecord addinRecord)
        {
            // The record id is used directly as the browser address.
            return addinRecord.Id;
        }

        private void Telephony_Event(object sender, AddinHostEventEventArgs e)
        {
            try
            {
                // The check avoids adding after Unload. If Unload completes the queue between the
                // check and Add, Add throws InvalidOperationException, which the catch below
                // absorbs.
                if (!(_events?.IsAddingCompleted ?? true))
                {
                    _events?.Add(e);
                }
                else
                {
                    Logger.Debug("Not adding telephony event, addin is unloading");
                }
            }
            catch (InvalidOperationException)
            {
                Logger.Debug("Failed to add telephony event, addin is unloading");
            }
        }

        void SynchronousEventHandler()
        {
            // Take blocks until an event arrives. Once the queue is completed and empty, Take
            // throws InvalidOperationException, which ends the loop. Waiting on each
            // ProcessChangedCallsAsync keeps events in arrival order and on this one thread.
            while (!_events.IsCompleted)
            {
                try
                {
                    var calls = _events.Take().Event.Payload as CallsChangedModel;
                    if (calls != null)
                    {
                        ProcessChangedCallsAsync(calls).Wait();
                    }
                }
                catch (Exception exc) when (
                        exc is InvalidOperationException
                            || exc is OperationCanceledException)
                {
                    break;
                }
            }
        }

        private async Task ProcessChangedCallsAsync(CallsChangedModel callsChanged)
        {
            // Every tracked call is first marked invalid. Calls present in this payload are marked
            // valid again below, so those still invalid have vanished from the host and are ended
            // after the loop.
            foreach (BraveroCall c in lCallsInProgress)
            {
                c.IsValid = false;
            }

            foreach (var mergedCall in callsChanged.Calls)
            {
                BraveroCall aCall = lCallsInProgress.FirstOrDefault((x) => { return x.CallId == mergedCall.Id; });
                if (aCall != null)
                {
                    // A call is marked valid even when it fails the event filter, so a tracked
                    // call that now fails the filter is not treated as vanished.
                    aCall.IsValid = true;
                }
                if (EventHelper.PassesEventConfig(Settings, mergedCall))
                {
                    if (aCall == null)
                    {
                        // LastStatus starts empty, so a new call in Dialing, Ringback or Busy
                        // posts nothing until it reaches a mapped state.
                        aCall = new BraveroCall() { CallId = mergedCall.Id, LastStatus = "" };
                        lCallsInProgress.Add(aCall);
                    }
                    aCall.LastCall = mergedCall;

                    string lApiCallState = "";
                    switch (mergedCall.CallState)
                    {
                        case CallState.Dialing:
                            break;
                        case CallState.Ringback:
                            break;
                        case CallState.Ringing:
                        case CallState.Held:
                        case CallState.Transfering:
                        case CallState.Network:
                            lApiCallState = "ringing";
                            break;
                        case CallState.Connected:
                            lApiCallState = "connected";
                            break;
                        case CallState.Busy:
                            break;
                        case CallState.Transferred:
                        case CallState.Disconnected:
                            lApiCallState = "disconnected";
                            break;
                    }
                    // Only a change of mapped state is posted: a call seen as Ringing, Ringing,
                    // Connected, Disconnected yields three posts. A move from a mapped state to an
                    // unmapped one, such as ringing to Busy, posts an empty state.
                    if (lApiCallState != aCall.LastStatus)
                    {
                        aCall.LastStatus = lApiCallState;
                        await CallNotifyAsync(lApiCallState, mergedCall).ConfigureAwait(false);
                    }

                    // A finished call is dropped right after its post, so it is not also reported
                    // as ended when it is missing from a later payload.
                    if (mergedCall.CallState == CallState.Transferred || mergedCall.CallState == CallState.Disconnected)
                    {
                        //We're done with the call, remove it from the array
                        lCallsInProgress.RemoveWhere(x => { return x.CallId == mergedCall.Id; });
                    }
                }
            }

            // Vanished calls are collected into a separate list first because lCallsInProgress is
            // changed inside the loop.
            var backgroundCallsToRemove = lCallsInProgress.Where(bgCall => !bgCall.IsValid).ToList();
            foreach (BraveroCall bCall in backgroundCallsToRemove)
            {
                if (bCall.LastCall != null)
                {
                    // Each vanished call is posted as ended, using the last data seen for it.
                    await CallNotifyAsync("ended", bCall.LastCall).ConfigureAwait(false);
                }
                lCallsInProgress.Remove(bCall);
            }
        }

        private async Task CallNotifyAsync(string apiCallState, MergedCallModel callData)
        {
            try
            {
                var vPostMessage = new
                {
                    id = callData.Id,
                    startTime = callData.StartTimeUtc.ToString(),
                    state = apiCallState,
                    duration = (int)callData.Duration.TotalSeconds,
                    name = CallSubject(callData),
                    subject = CallSubject(callData),
                    direction = (callData.Direction == CallDirection.Outgoing) ? "O" : "I",
                    callee = callData.CalledContact?.DisplayTel,
                    caller = callData.CallerContact?.DisplayTel,
                    incoming = (callData.Direction == CallDirection.Incoming) ? 1 : 0,
                    missed = (callData.Duration.TotalSeconds == 0) ? 1 : 0
                };

                Logger.Debug($"Writing call event {JObject.FromObject(vPostMessage)}");
                var result = await Client.CreateEntity("phonelog", JObject.FromObject(vPostMessage)).ConfigureAwait(false);
                Logger.Debug($"Writing call event result {result}");
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so one failed post does not stop the event
                // thread or the remaining notifications.
                Logger.Exception(ex);
            }
        }

        public string CallSubject(MergedCallModel call)
        {
            string infoMsg;
            switch (call.Direction)
            {
                
                case CallDirection.Incoming:
                    infoMsg = "Incoming call";
                    break;
                case CallDirection.Outgoing:
                    infoMsg = "Outgoing call";
                    break;
                case CallDirection.Internal:
                    infoMsg = "Internal call";
                    break;
                case CallDirection.Meeting:
                    infoMsg = "Meeting";
                    break;
                default:
                    infoMsg = "Call";
                    break;
            }
            // Builds the direction label, then the caller and called numbers with any display
            // names in brackets. An incoming call with no names reads Incoming call: 100 -> 200,
            // and a missing contact leaves its side empty. The label is passed through
            // TranslatedString before use.
            var sb = new StringBuilder((string)(TranslatedString)infoMsg);
            sb.Append(": ");
            if (call.CallerContact != null)
            {
                sb.Append(call.CallerContact.DisplayTel);
                if (!call.CallerContact.DisplayName.IsNullOrEmpty())
                {
                    sb.Append($" [{call.CallerContact.DisplayName}]");
                }
            }

            sb.Append(" -> ");
            if (call.CalledContact != null)
            {
                sb.Append(call.CalledContact.DisplayTel);
                if (!call.CalledContact.DisplayName.IsNullOrEmpty())
                {
                    sb.Append($" [{call.CalledContact.DisplayName}]");
                }
            }

            return sb.ToString();
        }
    }
}
