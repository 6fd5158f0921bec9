/*
 * Forwards telephony call changes from the add-in host to a remote HTTP API as JSON notifications.
 * Load reads and upgrades the settings, then routes host events into a blocking queue that one
 * background thread drains, so call snapshots are processed one at a time. Each CallsChanged
 * snapshot is compared with the tracked calls in progress. A change of mapped state ("created",
 * "in-progress", "ended") is posted to a URL built from the configured subdomain, and calls that
 * vanish from a snapshot get a final "ended" post. Unload unsubscribes, completes the queue and
 * disposes the HTTP client.
 */
using CrmAddin.Common.Events;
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
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Models;

namespace CrmAddin.BakaGlass
{
    [CrmAddinDescription(Author = "XY", Description = AddinDescription, WithEvents = true)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowRecord = false, CanShowActivity = false)]
    public sealed class BakaGlassAddin : CrmAddinBase
    {
        private const string AddinDescription = "Baka Glass";

        private readonly IAddinHost _telephony;
        private HttpClient _httpClient;
        /// <summary>
        /// Hands events from the host callback to the worker thread; stays null when no telephony
        /// host was given.
        /// </summary>
        private BlockingCollection<AddinHostEventEventArgs> _events;
        /// <summary>
        /// Tracked calls, matched by CallId; read and changed only inside ProcessChangedCallsAsync,
        /// which runs only on the worker thread.
        /// </summary>
        private List<BakaGlassCall> lCallsInProgress = new List<BakaGlassCall>();


        public override string Description => AddinDescription;
        internal BakaGlassSettings Settings { get; private set; }

        public BakaGlassAddin(string id, IAddinHost telephony)
            : base(id)
        {
            _telephony = telephony;
        }

        public override ICrmConfiguration CreateConfiguration() => new BakaGlassConfig(this);
        /// <summary>
        /// Settings must be loaded before the upgrade step, because the upgrade compares and saves
        /// Settings.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage)
                .ConfigureAwait(false);
            await UpgradeSettingsAsync()
                .ConfigureAwait(false);

            if (_telephony != null)
            {
                _events = new BlockingCollection<AddinHostEventEventArgs>();
                // Background thread, so it does not keep the process alive while it blocks in
                // Take.
                new Thread(SynchronousEventHandler) { IsBackground = true }.Start();
                _telephony.Event += Telephony_Event;
            }


            _httpClient = HttpClientFactory.Default.CreateHttpClient(hch => CreateLoggingHttpHandler(hch));

        }

        /// <summary>
        /// With null storage the settings come back with no Storage set, so a later Save would
        /// throw; the upgrade step avoids this because a fresh instance already has Version equal
        /// to CurrentVersion.
        /// </summary>
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
            => Settings = storage != null
                    ? await BakaGlassSettings.LoadAsync(storage).ConfigureAwait(false)
                    : new BakaGlassSettings();

        private async Task UpgradeSettingsAsync()
        {
            // Example: a stored Version of 0 is below CurrentVersion 1, so Version becomes 1 and
            // is written back; no other setting is changed.
            if (BakaGlassSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");

                Settings.Version = BakaGlassSettings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }
        public override Task Unload()
        {
            if (_telephony != null)
            {
                _telephony.Event -= Telephony_Event;
                // After CompleteAdding, Take throws InvalidOperationException once the queue is
                // empty, which ends the worker loop.
                _events?.CompleteAdding();
                _events?.Clear();
            }

            if (_httpClient != null)
            {
                _httpClient?.Dispose();
                _httpClient = null;
            }

            return Task.CompletedTask;
        }

        #region Phone events       

        private void Telephony_Event(object sender, AddinHostEventEventArgs e)
        {
            try
            {
                // A null queue counts as completed. Adding can still race with Unload between this
                // check and Add, which is why InvalidOperationException is caught below.
                if (!(_events?.IsAddingCompleted ?? true))
                {
                    _events?.Add(e);
                    return;
                }
                Logger.Debug($"Not adding telephony event, addin is unloading");
            }
            catch (InvalidOperationException)
            {
                Logger.Debug($"Failed to add telephony event, addin is unloading");
                // ignore this, it can occur during unloading
            }
        }

        private void SynchronousEventHandler()
        {
            while (!_events.IsCompleted)
            {
                try
                {
                    var next = _events.Take();

                    // Only CallsChangedModel payloads are acted on; any other payload is taken and
                    // dropped.
                    switch (next.Event.Payload)
                    {
                        case CallsChangedModel callsChanged:
                            // Blocking on the task keeps snapshots strictly ordered, and no two of
                            // them touch the call list at once.
                            ProcessChangedCallsAsync(callsChanged).Wait();
                            break;
                    }
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Works as mark and sweep: all tracked calls are marked invalid, calls present in the
        /// snapshot are marked valid again, and calls still invalid at the end are treated as
        /// dropped.
        /// </summary>
        private async Task ProcessChangedCallsAsync(CallsChangedModel callsChanged)
        {
            //Mark all calls invalid
            foreach (var bcall in lCallsInProgress)
            {
                bcall.IsValid = false;
            }
            //Check each call if it was already inprogress
            foreach (var mergedCall in callsChanged.Calls)
            {
                var call = lCallsInProgress.FirstOrDefault(x => x.CallId == mergedCall.Id);
                if (call != null)
                {
                    call.IsValid = true;
                }

                //Check incoming ringing or outgoing connecting events and double check the state of the call
                if (EventHelper.PassesEventConfig(Settings, mergedCall))
                {
                    if (call == null)
                    {
                        call = new BakaGlassCall { CallId = mergedCall.Id, LastStatus = "" };
                        lCallsInProgress.Add(call);
                    }
                    call.LastCall = mergedCall;

                    var lastStatus = "";

                    // Update, Transfering and any state not listed leave the status empty.
                    // Example: Ringing posts "created", Connected then posts "in-progress", and
                    // Disconnected posts "ended".
                    switch (mergedCall.CallState)
                    {
                        case CallState.Ringing:
                        case CallState.Dialing:
                        case CallState.Dialtone:
                        case CallState.Held:
                            lastStatus = "created";
                            break;
                        case CallState.Connected:
                            lastStatus = "in-progress";
                            break;
                        case CallState.Disconnected:
                            lastStatus = "ended";
                            break;
                        case CallState.Update: break;
                        case CallState.Transfering: break;
                    }

                    //Only do something if it changed
                    if (lastStatus != call.LastStatus)
                    {
                        call.LastStatus = lastStatus;
                        if (lastStatus != "")
                            await CallNotifyAsync(lastStatus, mergedCall).ConfigureAwait(false);
                    }

                    // Removing ended and transferred calls here keeps the sweep below from sending
                    // a second "ended"; a Transferred call maps to no status and so is removed
                    // without a post.
                    if (mergedCall.CallState == CallState.Transferred || mergedCall.CallState == CallState.Disconnected)
                    {
                        lCallsInProgress.RemoveWhere(x => x.CallId == mergedCall.Id);
                    }
                }
            }
            //cleanup dropped calls
            foreach (var bCall in lCallsInProgress.Where(bgCall => !bgCall.IsValid).ToList())
            {
                await CallNotifyAsync("ended", bCall.LastCall).ConfigureAwait(false);
                lCallsInProgress.Remove(bCall);
            }
        }
        private async Task CallNotifyAsync(string apiCallState, MergedCallModel callData)
        {
            try
            {
                // Only the field matching the direction gets the remote dial string. Any direction
                // other than Outgoing is labelled "inbound".
                var cnumber = callData.Direction == CallDirection.Incoming ? callData?.RemoteParty?.DialString : "";
                var phone = callData.Direction == CallDirection.Outgoing ? callData?.RemoteParty?.DialString : "";
                // The JSON property names come from the anonymous type as written: CallState,
                // Direction, Cnumber.Number and Phone.Number.
                var baka = new { CallState = apiCallState, Direction = callData.Direction == CallDirection.Outgoing ? "outbound" : "inbound", Cnumber = new { Number = cnumber }, Phone = new { Number = phone } };
                var url = "https://" + Settings.Subdomain + ".bakaglass.nl/api/phone/call";
                using (var httpContent = new StringContent(JObject.FromObject(baka).ToString(), Encoding.UTF8, "application/json"))
                using (var response = await _httpClient.PostAsync(url, httpContent))
                {
                    // A non-success response is logged once with no retry. Exceptions are caught
                    // below, so a failed post never stops the event loop.
                    if (response.IsSuccessStatusCode)
                    {
                        Console.WriteLine(response.StatusCode.ToString());
                        var inputText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        Logger.Debug($"Call notify succeeded: {inputText}");
                        return;
                    }
                    var displayText = response.ToString();
                    Logger.Error($"Call notify failed: {displayText}");
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }
        #endregion

        #region Icons
        /// <summary>
        /// Caches one image set per type key for the lifetime of the process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
        internal static ImageSet GetImage(string type)
            => _cachedImages.GetOrAdd(
                type,
                key =>
                    ImageSet.FromResourcesOfCallingAssembly($"Bakaglass{key}") is var resourceImageSet &&
                     resourceImageSet?.Images?.Any() == false
                     ? ImageSet.FromResourcesOfCallingAssembly("BakaglassAddin")
                     : resourceImageSet
                    );
        #endregion
    }

    #region Internal Classes
    /// <summary>
    /// Per-call tracking state. LastStatus holds the last status string assigned, and LastCall
    /// keeps the latest snapshot for the synthetic "ended" post.
    /// </summary>
    class BakaGlassCall
    {
        public string CallId;
        public string LastStatus;
        public bool IsValid = true;
        public MergedCallModel LastCall;
    }
    #endregion
}
