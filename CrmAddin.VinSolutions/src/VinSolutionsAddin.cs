/*
 * Connects the add-in host to a VinSolutions CRM through its REST API. Load reads and
 * version-stamps the settings, keeps the supported entity types that the settings enable, and
 * builds an OAuth client-credentials client that the REST client then uses. Search, record
 * creation and the show-record action all go through the enabled entity types, which convert
 * between CRM entities and address-book records. A call logged against a contact is turned into a
 * call-detail JSON payload, with phone numbers chosen from the call, the configured DDI and the
 * contact's own phone list. Load must complete before any other member is used, because Settings,
 * Client and EnabledEntityTypes are only assigned there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

using CrmAddin.VinSolutions.Api;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.VinSolutions {
    [CrmAddinDescription(
        Author = "RK",
        Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(
        CanCreateActivity = true,
        CanShowActivity = false,
        CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(
        CanAddContact = true,
        CanEditContact = false)]

    public sealed class VinSolutionsAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, IModifyFeature, ISearchFeature {
        private const string AddinDescription = "VinSolutions";

        public override string Description {
            get {
                return AddinDescription;
            }
        }

        internal VinSolutionsSettings Settings {
            get;
            private set;
        }

        internal VinSolutionsRestClient Client {
            get;
            private set;
        }

        /// <summary>
        /// This single instance is both the only member of SupportedEntityTypes and the converter
        /// used by GetAbrFromCrmEntity, so contact conversions in both directions go through the
        /// same object.
        /// </summary>
        private static readonly ContactEntityType _contacts = new ContactEntityType();

        /// <summary>
        /// Load filters this list by each type's PluralName against the names enabled in settings,
        /// so a type missing here can never be enabled.
        /// </summary>
        internal static IEnumerable<CrmEntityType> SupportedEntityTypes = new CrmEntityType[] {
            _contacts
        };

        /// <summary>
        /// Null until Load runs. Every search, action and save lookup enumerates it.
        /// </summary>
        internal IEnumerable<CrmEntityType> EnabledEntityTypes {
            get;
            private set;
        }

        /// <summary>
        /// Assigned in InitializeOAuth and handed to the REST client in Load, so both share one
        /// token state.
        /// </summary>
        private OAuthClient _refreshFlowClient;
        private readonly IAddinHost _telephony;

        public override ICrmConfiguration CreateConfiguration()
        {
            return new VinSolutionsConfig(this);
        }

        public VinSolutionsAddin(string id, IAddinHost telephony) : base(id) {
            _telephony = telephony;
        }

        /// <summary>
        /// The client starts with null tokens. Each time its tokens change, the handler stores them
        /// as a JSON string in Settings.Token and saves the settings. The event raiser does not
        /// await that save.
        /// </summary>
        private void InitializeOAuth() {
            var oauthResult = new OAuthResult(null, new JObject(), null);

            Logger.Debug("Using " + (Settings.IsProduction ? "Production" : "Sandbox") + " Environment");

            _refreshFlowClient = CreateRefreshClient(
                Settings.ClientId,
                Settings.Secret,
                null
            );

            _refreshFlowClient.TokensChanged += async (sender, e) => {
                Settings.Token = _refreshFlowClient.Tokens.Json.ToString();
                await Settings.Save()
                        .ConfigureAwait(false);
            };
        }
            
        /// <summary>
        /// Uses the client-credentials grant with the PublicAPI scope against the token endpoint
        /// constant in the settings. The callback returns true only when a response has status 401
        /// Unauthorized.
        /// </summary>
        internal OAuthClient CreateRefreshClient(string clientId, string secret, OAuthResult tokens) {
            Logger.Debug("Using client id: " + clientId);

            return new OAuthClient(
                this.GetDescription(),
                this.GetIcons(),
                (hrm, ct ) => Task.FromResult(hrm.StatusCode == HttpStatusCode.Unauthorized)
            ) {
                ClientId = clientId,
                ClientSecret = secret,
                GrantType = "client_credentials",
                ResponseMethod = OAuthResponseMethod.Query,
                Tokens = tokens,
                Scope = "PublicAPI",
                TokenEndpoint = new Uri(VinSolutionsSettings.TokenEndPoint),
                IncludeScopeInAccessTokenRequest = true
            };
        }

        /// <summary>
        /// Null storage gives default settings that are never loaded from anywhere.
        /// </summary>
        private async Task InitializeSettingsAsync(IKeyValueStorage storage) {
            if(storage == null) {
                Settings = new VinSolutionsSettings();
                return;
            }

            Settings = await VinSolutionsSettings
                    .LoadAsync(storage)
                    .ConfigureAwait(false);
        }

        /// <summary>
        /// No data is migrated here. When the stored version is older, the current version number
        /// is written and the settings are saved once.
        /// </summary>
        private async Task UpgradeSettingsAsync() {
            if(VinSolutionsSettings.CurrentVersion > Settings.Version) {
                Logger.Info("Settings need to be upgraded, this may take a few seconds..");
                Settings.Version = VinSolutionsSettings.CurrentVersion;

                await Settings.Save()
                        .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The order matters. Settings must exist before the upgrade check, the entity filter and
        /// the OAuth setup, which reads ClientId and Secret. The REST client can only be built
        /// after _refreshFlowClient is assigned.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage) {
            await InitializeSettingsAsync(storage)
                    .ConfigureAwait(false);

            await UpgradeSettingsAsync()
                    .ConfigureAwait(false);

            // If the enabled names do not include the contact type's plural name, both arrays end
            // up empty, and Search returns nothing.
            EnabledEntityTypes = SupportedEntityTypes.Where(et => Settings.EnabledEntityTypeNames.Contains(et.PluralName)).ToArray();
            // Each record type's id is the entity type's ApiResource. GetCrmEntityTypeFromAbr
            // matches abr.Type.Id against this value.
            RecordTypes = EnabledEntityTypes.Select(et => new AddressBookRecordType(this, et.ApiResource, et.SingularName, et.SupportsCreate)).ToArray();

            InitializeOAuth();
            Client = new VinSolutionsRestClient(_refreshFlowClient, Settings);
        }

        public override Task Unload() {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only ContactEntity can be converted. Any other entity type throws NotSupportedException.
        /// </summary>
        private AddressBookRecord GetAbrFromCrmEntity(CrmEntity entity) {
            switch (entity) {
                case ContactEntity _:
                    return _contacts.CreateAbrFromEntity(this, entity);
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Throws instead of returning null when the record's type is disabled or unknown.
        /// </summary>
        private CrmEntityType GetCrmEntityTypeFromAbr(AddressBookRecord abr)
        {
            return EnabledEntityTypes.FirstOrDefault(eet => abr.Type.Id == eet.ApiResource)
                ?? throw new NotSupportedException($"Records of type '{abr.Type.Name}' are either disabled or not supported.");
        }

        /// <summary>
        /// All enabled types are queried in full before paging. Paging is then applied in memory:
        /// with Offset 20, Count 10 and 25 combined results, items 21 to 25 are returned.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters) {
            if (searchParameters == null)
                return Array.Empty<AddressBookRecord>();

            // perform queries for all supported entity types async
            var searchTasks = EnabledEntityTypes.Select(et => et.SearchAsync(this, searchParameters));

            // and wait for them
            var searchResults = (await Task.WhenAll(searchTasks).ConfigureAwait(false)).SelectMany(rec => rec);

            // simulate the offset so we can skip the other results
            var results = searchResults
                .Skip(searchParameters.Offset)
                .Take(searchParameters.Count);

            return results
                .Select(e => GetAbrFromCrmEntity(e))
                .ToArray();
        }

        /// <summary>
        /// A null record, or one that is not an address-book record, gets an empty array. The icon
        /// resource name is "VinSolutions" followed by the type name.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record) {
            var actions = new List<AddinAction>();

            if (record != null) {
                if (record is AddressBookRecord abr) {
                    var eet = GetCrmEntityTypeFromAbr(abr);
                    if (eet == null)
                    {
                        return actions.ToArray();
                    }

                    if (eet.SupportsShowRecord)
                    {
                        // The action's URL is null when the record has no Id.
                        actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record))
                        {
                            DisplayText = "Show " + abr.Type.Name,
                            ImageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + abr.Type.Name)
                        });
                    }

                    if (eet.SupportsCreatePhoneActivity) {
                        actions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null) {
                            DisplayText = "Create phone activity",
                            ImageSet = ImageSet.FromResourcesOfCallingAssembly("VinSolutionsCall")
                        });
                    }
                }
            }

            return actions.ToArray();
        }

        /// <summary>
        /// Only ShowRecord is handled. Any other action, or a null action, throws
        /// NotImplementedException.
        /// </summary>
        public Task DoAction(AddinAction addinAction) {
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal)) {
                return ShowRecord(addinAction.Record);
            }
            throw new NotImplementedException();
        }

        public Task ShowRecord(AddinRecord addinRecord) {
            if (addinRecord == null)
                throw new ArgumentNullException(nameof(addinRecord));

            var url = GetPopUrl(addinRecord);
            Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Puts the record Id into the GlobalCustomerID query parameter, or returns null when the
        /// Id is null or empty.
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord)
        {
            return string.IsNullOrEmpty(addinRecord.Id)
                ? null
                : $"https://apps.vinmanager.com/vinconnect/#/CarDashboard/Pages/Global/Customer/GlobalCustomerEdit.aspx?source=customerpanel&GlobalCustomerID={addinRecord.Id}";
        }

        /// <summary>
        /// Requires a call activity on an address-book record. Any other combination, or any other
        /// action name, throws NotSupportedException.
        /// </summary>
        public Task<AddinRecord> DoActivityAction(AddinAction activityAction, ActivityObject activity) {
            if (!(activity is CallActivityObject call) || !(activityAction?.Record is AddressBookRecord record)) {
                throw new NotSupportedException();
            }

            if ("CreatePhoneActivity".Equals(activityAction?.Action, StringComparison.Ordinal)) {
                return CreatePhoneActivity(record, call);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Works in four stages. It picks from and to numbers from the call, replaces the
        /// customer's side with a 10-character phone from the CRM contact when one exists, posts a
        /// call-detail JSON to the API, and returns null. Number failures and lookup failures are
        /// logged but do not stop the post.
        /// </summary>
        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call)
        {
            Logger.Trace("CallActivityObject = " + JObject.FromObject(call).ToString());
            var callerFrom = "";
            var callerTo = "";
            var ddi = Settings.DDI;

            try
            {
                // For incoming calls the caller is the from side, and the called party's DDI falls
                // back to the configured DDI, then to its dial string. Outgoing calls mirror this,
                // and any other direction is handled like outgoing.
                switch (call.Direction)
                {
                    case CallDirection.Incoming:
                        callerFrom = call.Caller.DialString ?? "0000000000";
                        callerTo = call.Called.Ddi ?? ddi ?? call.Called.DialString ?? "0000000000";
                        break;
                    case CallDirection.Outgoing:
                        callerFrom = call.Caller.Ddi ?? ddi ?? call.Caller.DialString ?? "0000000000";
                        callerTo = call.Called.DialString ?? "0000000000";
                        break;
                    default:
                        callerFrom = call.Caller.Ddi ?? ddi ?? call.Caller.DialString ?? "0000000000";
                        callerTo = call.Called.DialString ?? "0000000000";
                        break;
                }

                // Example: "0015551234567" becomes "5551234567", which then passes the
                // 10-character check below.
                if (callerFrom.StartsWith("001", StringComparison.InvariantCulture)) {
                    Logger.Debug("Removing leading '001' from callerFrom");
                    callerFrom = callerFrom.Substring(3);
                }

                if (callerTo.StartsWith("001", StringComparison.InvariantCulture))
                {
                    Logger.Debug("Removing leading '001' from callerTo");
                    callerTo = callerTo.Substring(3);
                }
            }
            catch(Exception ex)
            {
                // If something throws here, for example a null Caller, the values assigned so far
                // are kept. An empty value is then replaced by zeros in the check below.
                Logger.Error("Failed to parse numbers: " + ex);
            }

            // Only the length is checked, not the characters. Any value that is not exactly 10
            // characters long is replaced by ten zeros.
            if(string.IsNullOrEmpty(callerFrom) || callerFrom.Length != 10) {
                Logger.Debug("Setting number to fallback number as callerFrom is either blank or not 10 digits (callerFrom was '" + callerFrom + "')");
                callerFrom = "0000000000";
            }

            if (string.IsNullOrEmpty(callerTo) || callerTo.Length != 10)
            {
                Logger.Debug("Setting number to fallback number as callerTo is either blank or not 10 digits (callerTo was '" + callerTo + "')");
                callerTo = "0000000000";
            }

            try
            {

                // A non-numeric record Id makes Convert.ToInt32 throw. That is caught below and
                // the call-derived numbers are kept.
                var contact = await Client.GetContact(Convert.ToInt32(record.Id))
                        .ConfigureAwait(false);

                var toNumber = "";
                // Uses the first contact phone that is exactly 10 characters; if none qualifies,
                // toNumber keeps the last number seen (possibly empty or the wrong length), and
                // the Direction switch below then leaves the numbers from the call in place.
                foreach (var phoneNumber in contact["ContactInformation"]["Phones"])
                {
                    toNumber = (string)phoneNumber["Number"];
                    if(!string.IsNullOrEmpty(toNumber) && toNumber.Length == 10)
                    {
                        Logger.Debug("Got number from contact: " + toNumber);
                        break;
                    }
                    else
                    {
                        Logger.Debug("Number from contact is not 10 digits: " + toNumber);
                    }
                }
                // Only the customer's side is replaced: from for incoming calls, to for all
                // others.
                switch (call.Direction)
                {
                    case CallDirection.Incoming:
                        Logger.Debug("Direction is Incoming, so setting callerFrom to " + toNumber);
                        if (!string.IsNullOrEmpty(toNumber) && toNumber.Length == 10) callerFrom = toNumber;
                        break;
                    case CallDirection.Outgoing:
                        Logger.Debug("Direction is Outgoing, so setting callerTo to " + toNumber);
                        if (!string.IsNullOrEmpty(toNumber) && toNumber.Length == 10) callerTo = toNumber;
                        break;
                    default:
                        Logger.Debug("Direction is neither incoming nor outgoing, so setting callerTo to " + toNumber);
                        if (!string.IsNullOrEmpty(toNumber) && toNumber.Length == 10) callerTo = toNumber;
                        break;
                }
            }
            catch(Exception ex)
            {
                // Any failure in the lookup, such as a missing ContactInformation or Phones key,
                // is logged, and the activity is still posted.
                Logger.Error($"Failed to lookup contact {record.Id}: {ex}");
            }

            // A from extension is sent only on outgoing calls and a to extension only on incoming
            // calls, each taken from the local party's DisplayTel.
            var fromExt = (call.Direction == CallDirection.Outgoing) ? call.Caller.DisplayTel : string.Empty;
            var toExt = (call.Direction == CallDirection.Incoming) ? call.Called.DisplayTel : string.Empty;

            if(!string.IsNullOrEmpty(fromExt))
            {
                // Example: "+1 (555) 123-4567 x12" reduces to the digits "1555123456712" and is
                // then cut to "1555123456".
                fromExt = fromExt.DigitsOnly();
                if (fromExt.Length > 10)
                {
                    Logger.Warning("Truncating 'fromExt': " + fromExt);
                    fromExt = fromExt.Substring(0, 10);
                }
            }

            if (!string.IsNullOrEmpty(toExt))
            {
                toExt = toExt.DigitsOnly();
                if (toExt.Length > 10)
                {
                    Logger.Warning("Truncating 'toExt': " + toExt);
                    toExt = toExt.Substring(0, 10);
                }
            }

            // Times are in UTC with two fractional digits. EndTime is the start plus the duration,
            // and CallDuration is rounded to whole seconds, so 90.6 s becomes 91. Any direction
            // other than Incoming is reported as OUTBOUND.
            var callDetail = JObject.FromObject(new {
                ProviderId = Settings.ProviderName,
                DealerId = Settings.DealerId,
                AMSCallId = "",
                AMSUserId = Settings.UserId,
                AMSUserName = "",
                CallDirection = (call.Direction == CallDirection.Incoming) ? "INBOUND" : "OUTBOUND",
                FromNumber = callerFrom,
                FromNumberExt = fromExt,
                FromNumberType = "WORK",
                FromNumberTypeDescription = "",
                ToNumber = callerTo,
                ToNumberExt = toExt,
                ToNumberType = "WORK",
                CallStartTime = call.Start.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.ff", System.Globalization.CultureInfo.InvariantCulture),
                StartTime = call.Start.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.ff", System.Globalization.CultureInfo.InvariantCulture),
                EndTime = call.Start.Add(call.Duration).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.ff", System.Globalization.CultureInfo.InvariantCulture),
                CallDuration = (int)Math.Round(call.Duration.TotalSeconds),
                RingDuration = "",
                VoiceMailDuration = "",
                OnHoldDuration = "",
                HangUpParty = "",
                Subject = call.Subject,
                Links = new {
                    DealerId = Settings.DealerId,
                    UserId = Settings.UserId,
                    CRMCustomerID = record.Id,
                    CRMLeadID = 0
                },
                CrmDataKey = ""
            }).ToString();

            // The response is not inspected. A failure here propagates to the caller, unlike the
            // number and lookup failures above.
            await Client.CreateCallDetailAsync(callDetail)
                    .ConfigureAwait(false);

            return null;
        }

        /// <summary>
        /// typeId is matched against ApiResource. With no match cet is null, and the next line then
        /// throws.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId) {
            var cet = EnabledEntityTypes.FirstOrDefault(et => et.ApiResource == typeId);
            var entity = cet.CreateEmptyEntity();
            return cet.CreateAbrFromEntity(this, entity);
        }

        /// <summary>
        /// Only new records can be saved. A record that already has an Id throws
        /// NotSupportedException.
        /// </summary>
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord) {
            if (addressBookRecord == null)
                throw new ArgumentNullException(nameof(addressBookRecord));

            if (!string.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException();

            // The casts assume a contact entity, which is the only supported type. DealerId and
            // UserId come from settings and overwrite any values in the record.
            var entity = GetCrmEntityTypeFromAbr(addressBookRecord).CreateEntityFromAbr(addressBookRecord);
            ((ContactEntity)entity).DealerId = Settings.DealerId;
            ((ContactEntity)entity).UserId = Settings.UserId;

            // Null properties are left out of the JSON sent to the API.
            var json = JsonConvert.SerializeObject(entity, Formatting.None, new JsonSerializerSettings() {
                NullValueHandling = NullValueHandling.Ignore
            });

            // The API's response is converted back into a record, so the returned record carries
            // the server-assigned fields.
            var created = ContactEntityType.Deserialize(await Client.CreateContactAsync(json)
                .ConfigureAwait(false));

            return GetAbrFromCrmEntity(created);
        }

        /// <summary>
        /// Deletion is never supported. Every call throws.
        /// </summary>
        public async Task Delete(AddressBookRecord addressBookRecord) {
            throw new NotSupportedException();
        }
    }
}
