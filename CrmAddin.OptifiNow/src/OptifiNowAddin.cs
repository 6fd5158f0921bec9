/*
 * Plugs OptifiNow into the host as a CRM add-in offering search, record display and call logging.
 * Load reads the stored settings, raises their version, registers the lead record type and then
 * builds the API client from those settings, so Client and Settings exist only after Load.
 * Searches fan out to the record types. Actions read the contact id and lead URL back out of the
 * '|' separated record id, then either open the URL in a browser or post the finished call's
 * details to the completed-call endpoint.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.OptifiNow.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.OptifiNow
{
    [CrmAddinDescription(Author = "XY", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = false, CanShowRecord = true)]
    public sealed class OptifiNowAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ISearchFeature
    {
        private const string AddinDescription = "OptifiNow";
        /// <summary>
        /// Shared by all instances and keyed by image type, so each resource is looked up once per
        /// process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        internal OptifiNowApiClient Client;
        internal OptifiNowSettings Settings { get; private set; }

        private string _userExtension = "";
        private string _userExternalNumber = "";

        internal static ImageSet GetImage(string type) => _cachedImages.GetOrAdd(type, key =>
        {
            // The resource name is the description plus the type, e.g. "OptifiNowCall" for the
            // call action. A missing or empty set falls back to the "OptifiNowAddin" image, which
            // is then cached under the requested key.
            var resourceName = AddinDescription + key;
            var image = ImageSet.FromResourcesOfCallingAssembly(resourceName);

            if (image == null || image.Images == null || !image.Images.Any())
                image = ImageSet.FromResourcesOfCallingAssembly("OptifiNowAddin");

            return image;
        });

        public override string Description => AddinDescription;

        public OptifiNowAddin(string id, IAddinHost telephony) : base(id)
        {
            // The extension is sent as the user id with every logged call.
            _userExtension = telephony.UserProfile?.InternalTel;
            _userExternalNumber = telephony.UserProfile?.ExternalTel;
            Logger.Debug("User Extension : " + _userExtension);
            Logger.Debug("User External Number : " + _userExternalNumber);
            // The raw external number is replaced by its parsed dial string.
            var userExternalNumberParsed = telephony.ParseNumber(_userExternalNumber);
            _userExternalNumber = userExternalNumberParsed.DialString;
            Logger.Debug("User External Number Parsed : " + _userExternalNumber);
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new OptifiNowConfig(this);
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            RecordTypes = new[]
            {
                new LeadRecordType(this),
            };

            // The client needs Settings loaded first, because its base address and credentials
            // come from them.
            InitializeClient();

            // Load awaits this lookup with a fixed number, so it does not finish until the request
            // returns, and an exception from the request makes Load fail.
            await Client.CallerLookup("123").ConfigureAwait(false);
        }

        private void InitializeClient()
        {
            var httpClient = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
            httpClient.BaseAddress = new Uri(Settings.ApiBase);

            Client = new OptifiNowApiClient(httpClient, Settings);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
                Settings = new OptifiNowSettings();
            else
                Settings = await OptifiNowSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        private async Task UpgradeSettingsAsync()
        {
            // Fresh settings start at CurrentVersion, so only stored settings with an older
            // Version are rewritten. Those came from LoadAsync, which set the Storage that Save
            // writes back to.
            if (OptifiNowSettings.CurrentVersion > Settings.Version)
            {
                // Need to upgrade the settings file
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = OptifiNowSettings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null)
                return Array.Empty<AddressBookRecord>();

            // All record types are searched concurrently and their results merged before paging,
            // so Offset and Count apply to the combined list, not to each type. For example,
            // Offset 1 and Count 5 over a single lead return nothing.
            return (await Task.WhenAll(RecordTypes.Select(rt => (rt as CrmRecordType).SearchAsync(searchParameters)))
                .ConfigureAwait(false)).SelectMany(rec => rec)
                .Skip(searchParameters.Offset)
                .Take(searchParameters.Count).ToArray();
        }

        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            if (record != null)
            {
                // Only address book records whose type is a CrmRecordType get actions; any other
                // record yields an empty array.
                if (record is AddressBookRecord abr &&
                    abr.Type is CrmRecordType rt)
                {
                    if (rt.SupportsShowRecord)
                    {
                        // The show action carries the lead URL taken from the record id as its
                        // target.
                        actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(record))
                        {
                            DisplayText = $"Show {rt.Name}",
                            ImageSet = GetImage(rt.Name),
                        });
                    }

                    if (rt.SupportsCreatePhoneActivity)
                    {
                        actions.Add(new AddinAction(record, nameof(CreatePhoneActivity), AddinActionKind.CallAction, null)
                        {
                            DisplayText = "Create phone activity",
                            ImageSet = GetImage("Call"),
                        });
                    }
                }
            }
            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // A null action, or any name other than ShowRecord, falls through to the
            // NotImplementedException below.
            if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                // ReSharper disable once PossibleNullReferenceException
                return ShowRecord(addinAction.Record);
            }

            throw new NotImplementedException();
        }

        private Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
                throw new ArgumentNullException(nameof(addinRecord));

            var url = GetPopUrl(addinRecord);
            // A record with an empty id has no URL to open.
            if (url == null)
                throw new NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");

            Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }

        private string GetPopUrl(AddinRecord addinRecord)
        {
            if (string.IsNullOrEmpty(addinRecord?.Id))
                return null;

            // Segment 2 of Id|contact|url is the lead URL stored by LeadRecordType.
            return addinRecord.Id.Split('|')[2];
        }

        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // Both a call activity and an address book record are required; anything else, or an
            // action name other than CreatePhoneActivity, is rejected.
            if (!(call is CallActivityObject callActivityObject) ||
                !(addinAction?.Record is AddressBookRecord addressBookRecord))
                throw new NotSupportedException();

            if (nameof(CreatePhoneActivity).Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivity(addressBookRecord, callActivityObject);
            }

            throw new NotSupportedException();
        }

        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call)
        {
            try
            {
                Logger.Debug("Call Data : " + call.SerializeToJson());
                // Caller is the contact id segment of the record id, and both times are local
                // HH:mm:ss. A call starting at 10:15:00 and lasting 90.7 s sends an end of
                // 10:16:30 and a duration of 90, with the fraction dropped.
                var body = new
                {
                    Caller = record.Id.Split('|')[1],
                    CalledNumber = call.Caller.DialString ?? "",
                    SourceTN = call.Called.DialString ?? "",
                    TN = call.Called.DialString ?? "",
                    CallStatus = "Completed",
                    CallStartTimeStamp = call.Start.ToLocalTime().ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                    CallEndTimeStamp = call.Start.ToLocalTime().Add(call.Duration).ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                    CallDuration = (int)call.Duration.TotalSeconds,
                    CallResult = "",
                    CallType = call.Direction == CallDirection.Outgoing ? "Outbound" : "Inbound",
                    FkUserId = _userExtension
                };
                Logger.Debug("Call Sent to Api : " + body.SerializeToJson());
                var response = await Client.CompletedCall(JObject.FromObject(body)).ConfigureAwait(false);
                // A missing or non-"Success" Status counts as failure and is reported with the
                // response Message.
                if ((string)response["Status"] != "Success")
                {
                    throw new Exception($"Failed to create activity {response["Message"]}");
                }
                // Success returns no record, so nothing is created on the add-in side.
                return null;
            }
            catch (Exception e)
            {
                // Logs the failure here, then rethrows it with its original stack.
                Logger.Exception(e);
                throw;
            }
        }
    }
}
