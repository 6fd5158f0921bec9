/*
 * Forwards ringing-call notifications from the telephony host to a TCP listener as a small XML
 * "alerting" message. Load reads the settings and raises their version, then, when a host is
 * present, starts a background thread and subscribes to host events. The event handler only
 * enqueues into a blocking collection, and the thread drains it one event at a time, waiting for
 * each calls-changed batch to finish before taking the next. A list of call ids stops repeat sends
 * while a call keeps ringing, and an id is dropped when its call disconnects or is held. Unload
 * completes the queue, which ends the thread's loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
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
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Models;
namespace CrmAddin.UtilityPowerNet
{
    [CrmAddinDescription(Author = "Example Author", Description = UtilityPowerNetAddin.AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    public sealed class UtilityPowerNetAddin : CrmAddinBase
    {
        private const string AddinDescription = "UtilityPOWERNet";
        /// <summary>
        /// May be null, in which case Load starts no event thread and subscribes to nothing.
        /// </summary>
        private readonly IAddinHost _telephony;

        public override string Description => AddinDescription;
        internal UtilityPowerNetSettings Settings { get; private set; }

        /// <summary>
        /// Ids of calls already announced; it is reached one call at a time because the consuming
        /// thread waits on each batch.
        /// </summary>
        private List<string> lCalls = new List<string> { };

        public UtilityPowerNetAddin(string id, IAddinHost telephony) : base(id)
        {
            _telephony = telephony;
        }
        public override ICrmConfiguration CreateConfiguration()
        {
            return new UtilityPowerNetConfig(this);
        }
        public override async Task Load(IKeyValueStorage storage)
        {
            // Settings must exist before the upgrade step reads their Version.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            if (_telephony != null)
            {
                // The queue is assigned before the thread starts and before subscribing, because
                // both the loop and the event handler read _events straight away.
                _events = new BlockingCollection<AddinHostEventEventArgs>();
                var thread = new Thread(SynchronousEventHandler)
                {
                    IsBackground = true
                };
                thread.Start();
                _telephony.Event += Telephony_Event;
            }
        }
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                Settings = new UtilityPowerNetSettings();
            }
            else
            {
                Settings = await UtilityPowerNetSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }
        private async Task UpgradeSettingsAsync()
        {
            // Example: a stored config with Version 0 is below CurrentVersion 1, so it is stamped
            // 1 and saved back; new default settings already carry CurrentVersion and skip this.
            if (UtilityPowerNetSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = UtilityPowerNetSettings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages =
            new ConcurrentDictionary<string, ImageSet>();

        internal static ImageSet GetImage(string type)
        {
            // Results are cached per type key for the process lifetime, shared by every addin
            // instance.
            return _cachedImages.GetOrAdd(type, key =>
            {
                // Resource name is the namespace name plus the key, e.g. type "Call" gives
                // "UtilityPowerNetCall"; when that set has no images, the addin-named resource is
                // used instead, while a null result is kept and cached as is.
                var image = ImageSet.FromResourcesOfCallingAssembly($"{nameof(UtilityPowerNet)}{key}");
                if (image?.Images?.Any() == false)
                    image = ImageSet.FromResourcesOfCallingAssembly($"{nameof(UtilityPowerNetAddin)}");
                return image;
            });
        }
        public override Task Unload()
        {
            if (_telephony != null)
            {
                // After CompleteAdding, further Add calls throw and Take throws once the queue is
                // empty, so the consumer loop exits.
                _events?.CompleteAdding();
                _events?.Clear();
            }

            return Task.CompletedTask;
        }
        private BlockingCollection<AddinHostEventEventArgs> _events;
        private void Telephony_Event(object sender, AddinHostEventEventArgs e)
        {
            try
            {
                // A null queue counts as completed, so events arriving before Load or without a
                // host are logged and dropped.
                if (!(_events?.IsAddingCompleted ?? true))
                    _events?.Add(e);
                else
                    Logger.Debug("Not adding telephony event, addin is unloading");
            }
            catch (InvalidOperationException)
            {
                // Unload can complete the queue between the check above and Add, which makes Add
                // throw.
                Logger.Debug("Failed to add telephony event, addin is unloading");
                // ignore
            }
        }
        private void SynchronousEventHandler()
        {
            while (!_events.IsCompleted)
            {
                try
                {
                    // Take blocks until an event arrives; payloads other than a calls-changed
                    // model are discarded.
                    if (_events.Take().Event.Payload is CallsChangedModel model)
                    {
                        // cannot use an async handler for this because it will
                        // effectively queue this up as another thread. therefore use
                        // Wait() to force execute-and-return.
                        ProcessChangedCallsAsync(model)
                            .Wait();
                    }
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is OperationCanceledException)
                {
                    // caused by AddingCompleted -- can exit the loop
                    break;
                }
            }
        }

        private async Task ProcessChangedCallsAsync(CallsChangedModel callsChanged)
        {
            // Calls are handled in order, each send finishing before the next call is looked at.
            foreach (var call in callsChanged.Calls)
            {
                await CallNotifyAsync(call).ConfigureAwait(false);
            }
        }
        private async Task CallNotifyAsync(MergedCallModel callData)
        {
            try
            {
                // Only the first Ringing update for an id sends a message; later Ringing updates
                // for the same id are skipped until it is removed below.
                if (callData.CallState == CallState.Ringing && !lCalls.Contains(callData.Id))
                {
                    lCalls.Add(callData.Id);

                    try
                    {
                        // Example: an incoming call puts the remote dial string in callingnumber
                        // and leaves collectedphone empty; an outgoing call does the reverse.
                        var CallInbound = callData.Direction == CallDirection.Incoming ? callData?.RemoteParty?.DialString : "";
                        var CallOutbound = callData.Direction == CallDirection.Outgoing ? callData?.RemoteParty?.DialString : "";


                        var sCallEvent = $@"<calldata event=""alerting"">
                                                <accountnumber></accountnumber>
                                                <membernumber></membernumber>
                                                <socialsecuritynumber></socialsecuritynumber>
                                                <collectedphone>{CallOutbound}</collectedphone>
                                                <callingnumber>{CallInbound}</callingnumber>
                                              </calldata>";


                        // A new connection is opened per alert, and Connect blocks the event
                        // thread until it succeeds or fails; on failure the id stays listed, so no
                        // resend happens while the call keeps ringing.
                        using (TcpClient client = new TcpClient())
                        {
                            Logger.Debug(string.Format("connecting to : {0} Port : {1}", Settings.Host, Settings.Port));
                            client.Connect(Settings.Host, Settings.Port);
                            Logger.Debug(string.Format("connected to : {0} Port : {1}", Settings.Host, Settings.Port));

                            Logger.Debug("writing packet " + sCallEvent);

                            using (NetworkStream stream = client.GetStream())
                            {
                                // ASCII encoding replaces any non-ASCII character with '?'.
                                Byte[] data = System.Text.Encoding.ASCII.GetBytes(sCallEvent);
                                stream.Write(data, 0, data.Length);
                                stream.Flush();
                            }
                        }

                        Logger.Debug("writing packet complete");
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex);
                    }
                }
                // Once removed, a later Ringing state for the same id sends a fresh alert.
                if (callData.CallState == CallState.Disconnected || callData.CallState == CallState.Held)
                {
                    lCalls.Remove(callData.Id);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }
    }
}
