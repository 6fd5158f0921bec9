/*
 * Connects the host's call events to the service and offers address search and a "show record"
 * action. Load must run first. It reads and upgrades the settings, registers the single address
 * record type, builds and authenticates the HTTP client, and only then subscribes to call events,
 * so an event never finds Client unset. Each call event is turned into a SelnotorCall payload and
 * posted. A lock-guarded dictionary keyed by host call id drops repeated updates and disconnects
 * for calls never tracked. Search goes to the address record type, and the show action opens the
 * record's web page built from the configured URL.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using CrmAddin.Common.Events;
using CrmAddin.Selnotor.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.AddinHost;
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

namespace CrmAddin.Selnotor
{
    [CrmAddinDescription(Author = "JDO", Description = AddinDescription, WithEvents = true), CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = true), CrmAddinModifyFeatureParameters(CanAddContact = false, CanEditContact = false)]
    public sealed class SelnotorAddin : CrmAddinBase, IActionFeature, ISearchFeature
    {
        private const string AddinDescription = "selnoTor";
        private readonly IAddinHost _host;
        /// <summary>
        /// Created in Load and shut down in Unload.
        /// </summary>
        private AddinHostEventHandler _events;
        /// <summary>
        /// Caches one image set per record type name. When no "Selnotor{type}" resources exist,
        /// the generic "SelnotorAddin" set is used, and that fallback is cached too, so it is
        /// not looked up again.
        /// </summary>
        internal static ImageSet GetImage(string type) => _cachedImages.GetOrAdd(type, key =>
        {
            // The record type name is appended to the resource prefix, so type "Address" first
            // looks for "SelnotorAddress" resources.
            var resources = ImageSet.FromResourcesOfCallingAssembly($"Selnotor{key}");
            // A null set, a set with null Images, or an empty image list all count as missing.
            if (resources?.Images?.Any() != true)
            {
                resources = ImageSet.FromResourcesOfCallingAssembly("SelnotorAddin");
            }

            return resources;
        });

        public override string Description => AddinDescription;
        internal SelnotorSettings Settings { get; private set; }
        internal SelnotorApiClient Client { get; private set; }
        /// <summary>
        /// The host owner's display number, or null when the host has no owner contact.
        /// </summary>
        internal string HostTel => _host.OwnerContactInt?.DisplayTel;
        /// <summary>
        /// An empty Extension setting falls back to the host number. This matches SelnotorConfig,
        /// which stores null when the entered extension equals HostTel.
        /// </summary>
        internal string ConfiguredExtensionNumber => Settings.Extension.OrDefaultIfNullOrEmpty(HostTel);
        private readonly object _callsLock = new object();
        /// <summary>
        /// Holds the last payload accepted for each host call id. It is read and written under
        /// _callsLock in SendUpdateAsync.
        /// </summary>
        private readonly Dictionary<string, SelnotorCall> _calls = new Dictionary<string, SelnotorCall>();

        public SelnotorAddin(string id, IAddinHost host) : base(id)
        {
            _host = host;
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new SelnotorConfig(this);
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            RecordTypes = new[]
            {
                new SelnotorAddressRecordType(this)
            };

            await InitializeClientAsync().ConfigureAwait(false);

            // Forgets any calls tracked before this Load, so a reload starts with no known calls.
            _calls.Clear();
            _events = new AddinHostEventHandler(Description, _host);
            _events.CallChanged += Events_CallChanged;
            _events.CallRemoved += Events_CallRemoved;
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                // Defaults already carry CurrentVersion and have no Storage, so the upgrade step
                // never tries to save them.
                Settings = new SelnotorSettings();
            }
            else
            {
                Settings = await SelnotorSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        private async Task UpgradeSettingsAsync()
        {
            // Only settings loaded with an older stored version are upgraded. The upgrade stamps
            // the current version and writes back to the storage the settings were loaded from.
            if (Settings.Version < SelnotorSettings.CurrentVersion)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = SelnotorSettings.CurrentVersion;

                await Settings.Save().ConfigureAwait(false);
            }
        }

        private async Task InitializeClientAsync()
        {
            var http = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
            // The base address is made to end in "rest/", so a configured URL "X" becomes
            // "X/rest/". The trailing slash matters because relative paths like "addresses/..."
            // resolve against it. Without the slash, "rest" would be replaced rather than
            // extended.
            http.BaseAddress = new Uri(Settings.Url.AddSuffix("/", StringComparison.OrdinalIgnoreCase).AddSuffix("rest/", StringComparison.OrdinalIgnoreCase));
            // Every request carries Basic credentials built from "username:password" in UTF-8. The
            // same credentials are also posted to "auth" below.
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{Settings.Username}:{Settings.Password}")));
            http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            Client = new SelnotorApiClient(http);

            // Will throw an exception if the authentication fails for any reason
            JObject response = await Client.AuthenticateAsync(Settings.Username, Settings.Password).ConfigureAwait(false);
        }

        /// <summary>
        /// Both handlers start SendUpdateAsync without waiting for it. That method catches and logs
        /// its own exceptions, since an async void method has no caller to report to.
        /// </summary>
        private void Events_CallChanged(object sender, MergedCallModel hostCall)
        {
            SendUpdateAsync(hostCall, false);
        }

        private void Events_CallRemoved(object sender, MergedCallModel hostCall)
        {
            SendUpdateAsync(hostCall, true);
        }

        private async void SendUpdateAsync(MergedCallModel hostCall, bool removeCall)
        {
            try
            {
                // The remote party is the called contact for outgoing calls and the caller for all
                // other directions.
                var tel = hostCall.Direction == IXRIRIX.Common.CallDirection.Outgoing ? hostCall.CalledContact?.DialString : hostCall.CallerContact?.DialString;
                var localStart = new DateTimeOffset(hostCall.StartTimeUtc.ToLocalTime());
                // Dial is always the configured extension (or host number), and ActiveCall is true
                // only for outgoing calls.
                var untermCall = new SelnotorCall()
                {
                    ActiveCall = hostCall.Direction == IXRIRIX.Common.CallDirection.Outgoing,
                    Dial = ConfiguredExtensionNumber,
                    Phone = tel,
                    DateFrom = localStart.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture),
                    TimeFrom = localStart.ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)
                };

                // An ended call also gets an end time, computed as start plus duration and
                // converted to local time. For example, a start of 10:00:00 UTC with a 90-second
                // duration gives an end of 10:01:30 UTC, formatted in local time.
                if (removeCall || hostCall.CallState == IXRIRIX.Common.CallState.Disconnected || hostCall.CallState == IXRIRIX.Common.CallState.Disconnected)
                {
                    untermCall.Disconnected = true;
                    var localEnd = new DateTimeOffset((hostCall.StartTimeUtc + hostCall.Duration).ToLocalTime());
                    untermCall.DateTo = localEnd.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    untermCall.TimeTo = localEnd.ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                }

                // The call counts as received if any of its merged legs was answered.
                if (hostCall.Calls.Any(c => c.IsAnswered))
                {
                    untermCall.Received = true;
                }

                // A call without a remote number is still recorded in _calls below but is never
                // posted.
                var okToSend = true;
                if (string.IsNullOrEmpty(tel))
                {
                    Logger.Debug("Not sending call#" + hostCall.Id + " with no remote telephone number.");
                    okToSend = false;
                }

                lock (_callsLock)
                {
                    // An update is dropped in two cases. The first is a disconnect for an id that
                    // was never tracked. The second is a payload that compares equal (==) to the
                    // stored one. Any other update replaces the stored payload.
                    if ((!_calls.TryGetValue(hostCall.Id, out var existing) && untermCall.Disconnected)
                        || existing == untermCall)
                    {
                        Logger.Debug("Ignoring redundant update of call#" + hostCall.Id + ".");
                        okToSend = false;
                    }
                    else
                    {
                        _calls[hostCall.Id] = untermCall;
                    }

                    // Removal happens after the final payload is recorded, so the closing update
                    // is still posted while the id stops being tracked.
                    if (removeCall && _calls.Remove(hostCall.Id))
                    {
                        Logger.Debug($"Removed call#{hostCall.Id}. Now tracking {_calls.Count} call(s).");
                    }
                }

                if (okToSend)
                {
                    Logger.Debug("Sending call#" + hostCall.Id + " update...");
                    JObject result = await Client.PostCallAsync(untermCall).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        public override Task Unload()
        {
            _events?.Shutdown();
            _calls.Clear();
            return Task.CompletedTask;
        }

        /// <summary>
        /// A null search yields an empty array. Otherwise the search goes to the first record type,
        /// which is the only one Load registers.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null)
            {
                return Array.Empty<AddressBookRecord>();
            }

            var records = await (RecordTypes.First() as SelnotorAddressRecordType).SearchAsync(searchParameters).ConfigureAwait(false);
            return records.ToArray();
        }

        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            // Only records belonging to this add-in's address record type get the show action. Any
            // other record gets an empty array.
            if (record is AddressBookRecord abr
                && abr.Type is SelnotorAddressRecordType rt)
            {
                // The URL is also computed here. ShowRecord computes it again from the record when
                // the action runs.
                actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record))
                {
                    DisplayText = "Show " + rt.Name,
                    ImageSet = GetImage(rt.Name)
                });
            }

            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Names are compared ordinally. Any other action, or a null action, throws
            // NotImplementedException.
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }

            throw new NotImplementedException();
        }

        private Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }

            string url = GetPopUrl(addinRecord);
            // GetPopUrl returns null only when the record has no id.
            if (url == null)
            {
                throw new NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id " + addinRecord.Id);
            }

            Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }

        private string GetPopUrl(AddinRecord addinRecord)
        {
            // For example, Url "X/rest/" loses "/" and then "/rest", giving "X". A record with id
            // 42 then opens "X/start/open/addressesandcontacts/index/_/view/42".
            return string.IsNullOrEmpty(addinRecord?.Id)
                ? null
                : Settings.Url.StripSuffix("/", StringComparison.OrdinalIgnoreCase).StripSuffix("/rest", StringComparison.OrdinalIgnoreCase)
                    + "/start/open/addressesandcontacts/index/_/view/" + addinRecord.Id;
        }

        /// <summary>
        /// Static, so the image cache is shared by every add-in instance for the life of the
        /// process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
    }
}
