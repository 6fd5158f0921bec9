/*
 * Forwards the host's call changes to an HTTP endpoint as GET requests. Load reads and upgrades
 * the stored settings, builds the HttpClient from the configured URL and subscribes to the host's
 * call events. Each event runs SendUpdateAsync, which turns the call into query parameters and
 * skips the send when they match the last ones sent for that call. _lastData, guarded by
 * _callsLock, is the state the handlers share; Unload unsubscribes and clears it. Load must finish
 * before any event arrives, since the handlers read Settings and _client.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using CrmAddin.Common.Events;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Models;

namespace CrmAddin.Jaldelor
{
    [CrmAddinDescription(
        Author = "XYZ",
        Description = AddinDescription,
        WithEvents = true)]
    public sealed class JaldelorAddin : CrmAddinBase
    {
        private const string AddinDescription = "JALDELOR";


        private HttpClient _client;

        private readonly IAddinHost _host;
        private AddinHostEventHandler _events;

        public override String Description => AddinDescription;

        internal JaldelorSettings Settings { get; private set; } = null;

        internal string HostTel => _host.OwnerContactInt?.DisplayTel;
        /// <summary>
        /// Passes HostTel as the fallback to OrDefaultIfNullOrEmpty. JaldelorConfig stores null
        /// when the entered extension equals HostTel, so this keeps following the host owner's
        /// number.
        /// </summary>
        internal string ConfiguredExtensionNumber => Settings.Extension.OrDefaultIfNullOrEmpty(HostTel);



        public JaldelorAddin(String id, IAddinHost host): base(id)
        {
            _host = host;
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new JaldelorConfig(this);
        }


        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            // Drops history from an earlier load so the first update of every call is sent.
            _lastData.Clear();

            _client = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
            // UriBuilder replaces the configured URL's path with api/panas_events. The relative
            // request panas_events?... in SendUpdateAsync replaces that last segment under URI
            // resolution, so requests reach api/panas_events on the configured host.
            _client.BaseAddress = new UriBuilder(Settings.Url) { Path = "api/panas_events" }.Uri;

            _events = new AddinHostEventHandler(Description, _host);
            _events.CallRemoved += Events_CallRemoved;
            _events.CallChanged += Events_CallChanged;
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                Settings = new JaldelorSettings();
            }
            else
            {
                Settings = await JaldelorSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        private async Task UpgradeSettingsAsync()
        {
            // A stored file without Version reads as 0 and is raised to 1 and saved back. Fresh
            // settings start at 1 and skip this.
            if (Settings.Version < 1)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = 1;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        private void Events_CallChanged(object? sender, MergedCallModel hostCall)
        {
            SendUpdateAsync(hostCall, false);
        }

        private void Events_CallRemoved(object? sender, MergedCallModel hostCall)
        {
            SendUpdateAsync(hostCall, true);
        }


        private readonly Object _callsLock = new();
        private readonly System.Collections.Generic.Dictionary<string, string> _lastData = new();

        /// <summary>
        /// This is async void so the event handlers can fire and forget. Every exception is caught
        /// and logged here because no caller can observe it.
        /// </summary>
        private async void SendUpdateAsync(MergedCallModel hostCall, bool removeCall)
        {
            try
            {
                var query = HttpUtility.ParseQueryString("");
                query["callId"] = hostCall.Id;

                // Held and Park are reported as DISCONNECTED. Any unlisted state returns before
                // _lastData is touched, even for a removed call.
                switch (hostCall.CallState)
                {
                    case IXRIRIX.Common.CallState.Connected:
                    case IXRIRIX.Common.CallState.Conferenced:
                        query["status"] = "CONNECTED";
                        break;
                    case IXRIRIX.Common.CallState.Held:
                    case IXRIRIX.Common.CallState.Park:
                        query["status"] = "DISCONNECTED";
                        break;
                    case IXRIRIX.Common.CallState.Ringing:
                    case IXRIRIX.Common.CallState.Dialing:
                    case IXRIRIX.Common.CallState.Ringback:
                        query["status"] = "RINGING";
                        break;
                    default:
                        Logger.Info("Ignoring unwanted state: " + hostCall.CallState);
                        return;
                }
                // Sends "false" if any participant is external. A null or all-internal list sends
                // "true".
                query["internal"] = hostCall.Participants?.Any(p => p.IsExternal) == true ? "false" : "true";
                query["token"] = Settings.Token;
                if (hostCall.Direction == CallDirection.Outgoing)
                {
                    query["callerNumber"] = ConfiguredExtensionNumber;
                    query["calledNumber"] = hostCall.CalledContact.DialString;
                    query["direction"] = "OUTGOING";
                }
                else
                {
                    query["callerNumber"] = hostCall.CallerContact.DialString;
                    query["calledNumber"] = ConfiguredExtensionNumber;
                    query["direction"] = "INCOMING";
                }

                string dataToSend = query.XamarinSafeQueryToString();

                lock (_callsLock)
                {
                    // The timestamp is appended only at send time, so equal strings mean equal
                    // call data. Example: Ringing then Dialing both map to RINGING with the same
                    // numbers, so the second event is not sent.
                    if (_lastData.TryGetValue(hostCall.Id, out string last) && last == dataToSend)
                    {
                        Logger.Debug("Ignoring redundant update of call#" + hostCall.Id + ".");
                        dataToSend = "";
                    }
                    else
                    {
                        _lastData[hostCall.Id] = dataToSend;
                    }

                    // Removal follows the comparison, so a differing final update is still sent. A
                    // later event with the same id then starts with no history.
                    if (removeCall && _lastData.Remove(hostCall.Id))
                    {
                        Logger.Debug($"Removed call#{hostCall.Id}. Now tracking {_lastData.Count} call(s).");
                    }
                }

                if (!string.IsNullOrEmpty(dataToSend))
                {
                    Logger.Debug("Sending call#" + hostCall.Id + " update...");
                    // Only thrown exceptions reach the catch. The response itself is not
                    // inspected.
                    await _client.GetAsync(FormattableString.Invariant($"panas_events?{dataToSend}&timestamp={DateTimeOffset.UtcNow:yyyy-MM-ddTHH:mm:ss.fffZ}")).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        public override Task Unload()
        {
            if (_events != null)
            {
                _events.Shutdown();

                _events.CallChanged -= Events_CallChanged;
                _events.CallRemoved -= Events_CallRemoved;
                _events = null;
            }

            _lastData.Clear();
            return Task.CompletedTask;
        }

    }

}
