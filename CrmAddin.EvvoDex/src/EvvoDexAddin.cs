/*
 * Forwards call state changes from the host to a web server as HTTP GET requests. Load reads or
 * creates settings, then starts a background thread that drains a queue the host's Event handler
 * fills. Each queued calls-changed payload is processed one call at a time. Each call's state is
 * mapped to a status string, and a request is sent only when that status differs from the last one
 * sent for the same call id. Unload detaches the handler and completes the queue, which ends the
 * thread.
 */
using CrmAddin.Common.Events;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.AddinHost;
using static IXRIRIX.AddinHost.Models.CallsChangedEventModel;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Models;

namespace CrmAddin.EvvoDex
{
    /// <summary>
    /// FenleLix Catch Telephony Adapter for addin, handling call events.
    /// </summary>
    [CrmAddinDescription(Author = "RB", Description = AddinDescription, WithEvents = true)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = false)]
    [CrmAddinModifyFeatureParameters(CanAddContact = false, CanEditContact = false)]
    public sealed class EvvoDexAddin : CrmAddinBase
    {
        private const string AddinDescription = "Catch by FenleLix";

        // Settings related instance vars.
        private readonly IAddinHost _telephony;

        internal EvvoDexSettings Settings { get; private set; }


        private HttpClient _client;
        private BlockingCollection<AddinHostEventEventArgs> _events;
        /// <summary>
        /// Placeholders in order: server URL, call id, CLI, DNIS, status. CLI and DNIS are
        /// URL escaped before insertion.
        /// </summary>
        private const string C_POP_PATH = "{0}/?id={1}&phone={2}&cti_line={3}&connection_status={4}";
        /// <summary>
        /// <see cref="EvvoDexAddin"/> description.
        /// </summary>
        public override string Description { get => AddinDescription; }

        /// <summary>
        /// Per-call record of the last status sent, looked up by call id. Only the event thread
        /// touches it, and it handles one call at a time, so the list needs no locking.
        /// </summary>
        private List<EvvoDexCall> lCallsInProgress = new List<EvvoDexCall>();

        /// <summary>
        /// Initializes a new instance of the <see cref="EvvoDexAddin"/>.
        /// </summary>
        /// <param name="id">Addin Id.</param>
        /// <param name="telephony"><see cref="IAddinHost"/> instance.</param>
        public EvvoDexAddin(string id, IAddinHost telephony)
            : base(id)
        {
            _telephony = telephony;
        }

        /// <inheritdoc/>
        public override ICrmConfiguration CreateConfiguration()
        {
            return new EvvoDexConfig(this);
        }



        /// <inheritdoc/>
        public override async Task Load(IKeyValueStorage storage)
        {
            // Initialize settings
            await InitializeSettingsAsync(storage).ConfigureAwait(false);

            // Upgrade existing settings if necessary
            await UpgradeSettingsAsync().ConfigureAwait(false);


            // The client must exist before the event thread can take a call, since every
            // notification is sent through it.
            _client = HttpClientFactory.Default.CreateHttpClient(handler => base.CreateLoggingHttpHandler(handler));

            if (_telephony != null)
            {
                _events = new BlockingCollection<AddinHostEventEventArgs>();

                // A background thread does not keep the process alive if Unload is never called.
                var syncThread = new Thread(SynchronousEventHandler) { IsBackground = true };
                syncThread.Start();

                // The handler is attached only after the queue and its consumer exist, so no event
                // arrives before there is somewhere to put it.
                _telephony.Event += Telephony_Event;
            }

            if (!Uri.TryCreate(Settings.ServerUrl, UriKind.Absolute, out Uri sci))
                throw new System.Exception("Server URL is not configured");
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                // Initialize default settings if storage is null
                Settings = new EvvoDexSettings();
            }
            else
            {
                // Load settings from storage
                Settings = await EvvoDexSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        private async Task UpgradeSettingsAsync()
        {
            // With null storage, or with no saved config.json, Settings.Version already equals
            // CurrentVersion, so Save is never reached with a null Storage, which would throw.
            if (EvvoDexSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = EvvoDexSettings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }
        /// <inheritdoc/>
        public override Task Unload()
        {
            // Detached first, then the queue completed, which ends the event thread.
            if (_telephony != null)
                _telephony.Event -= Telephony_Event;
            // Once adding is complete and the queue is empty, Take throws
            // InvalidOperationException, which stops SynchronousEventHandler.
            _events?.CompleteAdding();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs on the host's thread and only enqueues, so it returns without waiting for any HTTP
        /// work.
        /// </summary>
        private void Telephony_Event(object sender, AddinHostEventEventArgs e)
        {
            try
            {
                // When unloading the addin this could end up in a InvalidOperationException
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

        private void SynchronousEventHandler()
        {
            while (!_events.IsCompleted)
            {
                try
                {
                    // Blocks until an event is queued or adding is completed.
                    AddinHostEventEventArgs eventArgs = _events.Take();

                    if (eventArgs.Event.Payload is CallsChangedModel model)
                    {
                        // Waiting here keeps events strictly in arrival order, so status changes
                        // for one call are compared and sent in sequence.
                        ProcessChangedCallsAsync(model).Wait();
                    }
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is OperationCanceledException)
                {
                    // When unloading the addin this could end up in a InvalidOperationException in NextAvailableEvent or OperationCanceledException in Wait.
                    return;
                }
            }
        }
        private async Task ProcessChangedCallsAsync(CallsChangedModel callsChanged)
        {
            foreach (MergedCallModel mergedCall in callsChanged.Calls)
            {
                await CallNotifyAsync(mergedCall).ConfigureAwait(false);
            }
        }
        private async Task CallNotifyAsync(MergedCallModel callData)
        {
            try
            {
                // Calls rejected by the configured event filter are skipped and never enter
                // lCallsInProgress.
                if (EventHelper.PassesEventConfig(Settings, callData))
                {
                    try
                    {
                        EvvoDexCall tcall = lCallsInProgress.FirstOrDefault(x => x.CallId == callData.Id);

                        if (tcall == null)
                        {
                            tcall = new EvvoDexCall() { CallId = callData.Id, LastStatus = "" };
                            lCallsInProgress.Add(tcall);
                        }

                        string CLI = "", DNIS = "";
                        string status = "";

                        // Any direction other than Outgoing is treated as incoming, with the
                        // caller as CLI; for outgoing calls the roles swap.
                        if (callData.Direction != IXRIRIX.Common.CallDirection.Outgoing)
                        {
                            CLI = callData.CallerContact.E164;
                            DNIS = callData.CalledContact.E164;

                            status = "connecting_in";
                        }
                        else
                        {
                            CLI = callData.CalledContact.E164;
                            DNIS = callData.CallerContact.E164;

                            status = "connecting_out";
                        }

                        // These checks override the connecting status. For example, an incoming
                        // Connected call becomes "connected", and a Transferred one becomes
                        // "closed".
                        if (callData.CallState == CallState.Disconnected || callData.CallState == CallState.Transferred) status = "closed";
                        if (callData.CallState == CallState.Connected) status = "connected";

                        // Repeated events with an unchanged status send nothing. A new call starts
                        // at "", so its first mapped status is always sent.
                        if (status != tcall.LastStatus)
                        {
                            tcall.LastStatus = status;

                            // For example, incoming call 42 from +441234 to +449876 yields
                            // ?id=42&phone=%2B441234&cti_line=%2B449876&connection_status=connecting_in
                            // after the server URL. A null number becomes an empty parameter.
                            string url = string.Format(C_POP_PATH, Settings.ServerUrl, callData.Id, Uri.EscapeDataString(CLI ?? ""), Uri.EscapeDataString(DNIS ?? ""), status);

                            HttpResponseMessage res = await _client.GetAsync(url).ConfigureAwait(false);
                        }

                    }
                    catch (Exception e)
                    {
                        // Failures are logged and swallowed so one call cannot stop the event
                        // thread. LastStatus is already updated, though, so a failed request is
                        // not retried for the same status.
                        Logger.Exception(e);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }
    }

    class EvvoDexCall
    {
        public string CallId;

        public string LastStatus;
    }
}
