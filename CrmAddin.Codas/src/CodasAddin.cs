/*
 * Connects the CRM host to the contact API and to an external call-event reporter. Load reads and
 * upgrades the settings, registers the contact record type, builds the HTTP client from the stored
 * URL and key, and then subscribes to host call events. Search, GetPopUrl and CallChanged all read
 * Settings or Client, so they depend on Load having run. Searches fan out to every record type and
 * are paged after merging. The only action opens a contact page in the browser. Call changes are
 * filtered by the event settings and de-duplicated while ringing. Each one is then turned into a
 * command line, and the configured executable is started with it. _handledCallIds is shared by the
 * change and removal handlers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using CrmAddin.Codas.Api;
using CrmAddin.Common.Events;
using Newtonsoft.Json.Linq;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Models;

namespace CrmAddin.Codas
{
    [CrmAddinDescription(Author = "XK", Description = AddinDescription, WithEvents = true)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = true)]
    public sealed class CodasAddin : CrmAddinBase, IActionFeature, ISearchFeature
    {
        private readonly IAddinHost _host;
        private AddinHostEventHandler _eventHandler;
        /// <summary>
        /// Holds ids of calls whose ring has already been reported. CallChanged adds to it and
        /// CallRemoved takes ids out, so a ring can be reported again only after its call is
        /// removed.
        /// </summary>
        private ConcurrentHashSet<string> _handledCallIds;
        /// <summary>
        /// Slot {0} is the event name, {1} is in or out and {2} is the call id. The phone switch
        /// and, for ended calls, the duration are appended after formatting.
        /// </summary>
        private const string Codas_Params = @"/inf:galnotec /ev:{0} /dir:{1} /id:{2}";
        private const string AddinDescription = "CODAS";
        /// <summary>
        /// Image sets are keyed by record type name and shared by all instances, so each resource
        /// is loaded once per key.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        internal static ImageSet GetImage(string type)
        {
            // Looks for a resource named Codas plus the type, e.g. CodasContact. The add-in's own
            // image is used instead only when a set comes back containing no images.
            return _cachedImages.GetOrAdd(type, key =>
            {
                var imageSet = ImageSet.FromResourcesOfCallingAssembly($"Codas{key}");
                if (imageSet?.Images?.Any() == false)
                {
                    imageSet = ImageSet.FromResourcesOfCallingAssembly(nameof(CodasAddin));
                }

                return imageSet;
            });

        }
        public CodasAddin(string id, IAddinHost host)
            : base(id)
        {
            _host = host;
        }

        internal CodasClient Client { get; private set; }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new CodasConfig(this);
        }

        /// <summary>
        /// Settings are loaded and upgraded first, because the HTTP client reads Url and ApiKey
        /// from them. A null storage yields default settings.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            RecordTypes = new[] { new ContactRecordType(this) };

            var httpClient = HttpClientFactory.Default.CreateHttpClient(handler =>
            CreateLoggingHttpHandler(handler)
            );
            // Every request carries the stored API key in a UserToken header.
            httpClient.DefaultRequestHeaders.Add("UserToken", Settings.ApiKey);


            Client = new CodasClient(httpClient, Settings.Url);
            // A fixed sample search runs at load time. Any exception from the API is logged, and
            // Load carries on to attach the call event handlers below.
            try
            {
                await Client.SearchAsync("01234").ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
            // The event handlers are attached last, so call events arrive only once the settings
            // and the handled-id set exist.
            _handledCallIds = new ConcurrentHashSet<string>();
            _eventHandler = new AddinHostEventHandler(Description, _host);
            _eventHandler.CallChanged += CallChanged;
            _eventHandler.CallRemoved += CallRemoved;

        }



        public override string Description => AddinDescription;
        internal CodasSettings Settings { get; private set; }



        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                Settings = new CodasSettings();
            }
            else
            {
                Settings = await CodasSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// This only raises the stored version number and saves it; no other field changes. New
        /// default settings already carry CurrentVersion, so for them nothing is saved.
        /// </summary>
        private async Task UpgradeSettingsAsync()
        {
            if (Settings.Version < CodasSettings.CurrentVersion)
            {
                Logger.Info($"Settings need to be upgraded, this may take a few seconds...");

                Settings.Version = CodasSettings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }


        /// <summary>
        /// Detaches the two handlers that Load attached and shuts down the host event handler. It
        /// relies on Load having created _eventHandler.
        /// </summary>
        public override Task Unload()
        {
            _eventHandler.CallChanged -= CallChanged;
            _eventHandler.CallRemoved -= CallRemoved;
            _eventHandler.Shutdown();
            return Task.CompletedTask;
        }

        #region ISearchFeature
        /// <summary>
        /// All record types search at once. Results are concatenated in record-type order and then
        /// paged, e.g. Offset 5 with Count 10 returns items 5 to 14 of the merged list.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null)
            {
                return Array.Empty<AddressBookRecord>();
            }

            return (
                await Task.WhenAll(RecordTypes.Select(rt => (rt as CrmRecordType).SearchAsync(searchParameters))).ConfigureAwait(false)
                ).SelectMany(rec => rec).Skip(searchParameters.Offset).Take(searchParameters.Count).ToArray();
        }
        #endregion



        #region IActionFeature
        /// <summary>
        /// Offers Show Web only for address book records whose type is a CrmRecordType that
        /// supports showing records; anything else gets an empty array. The pop URL is computed
        /// when the action is built.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            if (record != null)
            {
                if (record is AddressBookRecord addressBookRecord)
                {
                    if (!(addressBookRecord.Type is CrmRecordType crmRecordType))
                    {
                        return actions.ToArray();
                    }

                    if (crmRecordType.SupportsShowRecord)
                    {
                        actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(record))
                        {
                            DisplayText = "Show Web " + crmRecordType.Name,
                            ImageSet = GetImage(crmRecordType.Name)
                        });
                    }
                }
            }

            return actions.ToArray();
        }

        /// <summary>
        /// Only the ShowRecord action name is handled, compared ordinally. Any other name, or a
        /// null action, throws NotImplementedException.
        /// </summary>
        public Task DoAction(AddinAction addinAction)
        {
            if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }

            throw new NotImplementedException();
        }
        #endregion



        /// <summary>
        /// Throws on a null record, otherwise opens the record's page in the default browser and
        /// completes at once.
        /// </summary>
        private Task ShowRecord(AddinRecord addinRecord, bool showInEditMode = false)
        {
            if (addinRecord == null)
                throw new ArgumentNullException(nameof(addinRecord));

            var url = GetPopUrl(addinRecord);

            if (url == null)
                throw new NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");

            Platform.Current.OpenUrlInBrowser(url);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Appends the raw id to the configured Url, so id "Customer/42" gives Url +
        /// "/contact/Customer/42/account-information".
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord)
        {
            return Settings.Url + "/contact/" + addinRecord.Id + "/account-information";
        }
        /// <summary>
        /// Forgetting the id lets a later ring with the same id be reported again. Ids that were
        /// never added are ignored.
        /// </summary>
        private void CallRemoved(object sender, MergedCallModel e)
        {
            if (_handledCallIds.Remove(e.Id))
                Logger.Trace($"Forgot call {e.Id}. Count: {_handledCallIds.Count}.");
        }
        /// <summary>
        /// Each accepted change leads to at most one launch of the reporter. For an incoming ring
        /// on call "abc" from 0123 the arguments are "/inf:galnotec /ev:ring /dir:in /id:abc
        /// /caller:0123". Every exception, including one from Process.Start, is logged and not
        /// rethrown to the host.
        /// </summary>
        private void CallChanged(object sender, MergedCallModel callData)
        {
            try
            {
                if (!EventHelper.PassesEventConfig(Settings, callData))
                {
                    // Substring(0, 3) needs every filter value to have at least three characters;
                    // a shorter one throws here and lands in the catch below.
                    Logger.Trace($"Ignoring {callData.Direction}/{callData.CallState} call event because it does not match the configured filter '{Settings.Direction.Substring(0, 3)}/{Settings.Scope.Substring(0, 3)}/{string.Join("|", Settings.CallTypes.Select(ct => ct.Substring(0, 3)))}'.");
                    return;
                }

                // A call's ring is reported once, however many changes it goes through while ringing.
                if (callData.CallState == CallState.Ringing && !_handledCallIds.Add(callData.Id))
                    return;

                var CODASEvent = "";
                string CODASId = callData.Id;
                string CODASTelNo = "";
                string CODASDirection = "";

                // Outgoing calls report the called number and all other directions report the
                // caller number. The number is quoted only when it contains whitespace or a quote.
                if (callData.Direction == CallDirection.Outgoing)
                {
                    CODASDirection = "out";
                    CODASTelNo = @" /called:" + QuoteArgument(callData.CalledContact.DisplayTel);
                }
                else
                {
                    CODASDirection = "in";
                    CODASTelNo = @" /caller:" + QuoteArgument(callData.CallerContact.DisplayTel);
                }



                // States other than Ringing, Connected and Completed are not reported, and the
                // reporter is not started.
                switch (callData.CallState)
                {
                    case CallState.Ringing:
                        CODASEvent = string.Format(Codas_Params, "ring", CODASDirection, CODASId) + CODASTelNo;
                        break;
                    case CallState.Connected:
                        CODASEvent = string.Format(Codas_Params, "connected", CODASDirection, CODASId) + CODASTelNo;
                        break;
                    case CallState.Disconnected:
                        // A disconnected call counts as completed when any of its calls was
                        // answered, and as missed otherwise. Both forms append the duration in
                        // seconds from TotalSeconds, so 75.5 seconds gives "/dur:75.5".
                        if (callData.Calls.Any(c => c.IsAnswered))
                        {
                            CODASEvent = string.Format(Codas_Params, "completed", CODASDirection, CODASId) + CODASTelNo + @" /dur:" + callData.Duration.TotalSeconds.ToString();
                        }
                        else
                        {
                            CODASEvent = string.Format(Codas_Params, "missed", CODASDirection, CODASId) + CODASTelNo + @" /dur:" + callData.Duration.TotalSeconds.ToString();
                        }
                        break;
                    default:
                        return;
                }
                if (Settings.AddLogParam)
                {
                    CODASEvent = CODASEvent + @" /log";
                }
                string exePath = Settings.ExePath;
                Logger.Debug("ConnectionUpdated - Exe Full Path: " + exePath);
                Logger.Debug("ConnectionUpdated - Parameters - " + CODASEvent);
                // The reporter is started with the built arguments, and the add-in neither waits
                // for it nor tracks it.
                Process.Start(new ProcessStartInfo
                {
                    Arguments = CODASEvent,
                    FileName = exePath
                });
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        /// <summary>
        /// Quotes a single argument by the Windows command-line parsing rules, so the reporter
        /// receives it as one intact value. For example, a"b becomes "a\"b", and c:\x y\ becomes
        /// "c:\x y\\". Empty values, and values with no whitespace or quote, pass through
        /// unchanged.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value) || value.IndexOfAny(new[] { ' ', '\t', '\r', '\n', '\v', '"' }) < 0)
            {
                return value;
            }

            var sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value)
            {
                // Backslashes are only counted here, because how many get written depends on the
                // character that follows them.
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                if (c == '"')
                {
                    // Before a quote, the pending backslashes are doubled and one more escapes the
                    // quote itself, so \" is written as \\\".
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', backslashes);
                }

                backslashes = 0;
                sb.Append(c);
            }

            // Trailing backslashes are doubled so that they do not escape the closing quote.
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();




        }


    }


}
