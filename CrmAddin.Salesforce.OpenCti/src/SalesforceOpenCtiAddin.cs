/*
 * Connects a telephony add-in host to Salesforce through a single static websocket handler,
 * registered on the "SalesforceOpenCTI/wss" route, that both sides use to talk. Incoming websocket
 * messages whose "Method" is "MakeCall" are turned into outgoing calls on the host, while
 * searches, base URL lookups, phone activity creation and record saves are sent as requests that
 * block up to ten seconds for a typed reply. Record ids handed to the host are JSON-serialized
 * SObjectRecordId values carrying the Salesforce id and its object type, and ShowRecord and the
 * URL builder parse them back. Load must run before searching, showing or saving, because it
 * creates Settings and the RecordTypes list that lookups by type id read, and search results can
 * append custom types to that list at run time.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using CrmAddin.Salesforce.OpenCti.Dtos;
using System.Threading.Tasks;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Platform;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Salesforce.OpenCti
{
    /// <summary>
    /// The capability attributes allow adding contacts but not editing them, and allow creating and
    /// showing activities and showing records; these match the features implemented below.
    /// </summary>
    [CrmAddinDescription(Author = "Example Developers", Description = AddinDescription)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    public sealed class SalesforceOpenCtiAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, IModifyFeature, ISearchFeature
    {
        /// <summary>
        /// Kept as a const because attribute arguments must be compile-time constants, so the
        /// attribute and the Description property share one value.
        /// </summary>
        private const string AddinDescription            = "Salesforce Open CTI";

        //New Extensible Types of Records will be added on as built
        //Contact and Custom Contact Types for CTI
        private const string SalesforceSearchResult = "#Salesforce_SearchResult";
        /// <summary>
        /// Type ids used as the switch keys in GetAbr, CreateEmptyRecord and Save; they must stay
        /// compile-time constants to be usable as case labels.
        /// </summary>
        private const string SalesforceContact      = "#Salesforce_Contact";
        private const string SalesforceAccount      = "#Salesforce_Account";
        private const string SalesforceLead         = "#Salesforce_Lead";
        /// <summary>
        /// Only matched in GetAbr; custom types created from search results are given ids with the
        /// "#SalesforceCustom_" prefix instead.
        /// </summary>
        private const string SalesforceCustomObjects = "#Salesforce_CustomObject";

        /// <summary>
        /// Static, so every add-in instance and the static TestConnection and GetBaseUrl methods
        /// share one websocket connection; each instance only adds or removes its own event
        /// handler.
        /// </summary>
        private static readonly SalesforceOpenCtiWsHandler _sForce = new SalesforceOpenCtiWsHandler();

        /// <summary>
        /// Not part of RecordTypes; it is used only to wrap the ids of newly created phone
        /// activities so they can be shown.
        /// </summary>
        private readonly AddressBookRecordType _taskRecordType;

        public override string Description => AddinDescription;
        internal SalesforceOpenCtiSettings Settings { get; private set; }
        internal IWebServerExtensibility WebServer { get; }
        internal IAddinHost AddinHost { get; }

#pragma warning disable CS1591
        /// <summary>
        /// Subscribes to incoming messages and registers the websocket route, so the Salesforce
        /// side can connect before Load has run.
        /// </summary>
        public SalesforceOpenCtiAddin(string id, IWebServerExtensibility webServer, IAddinHost telephony) : base(id: id)
        {
            WebServer = webServer;
            AddinHost = telephony;

            // Created here rather than in Load because RecordTypes is rebuilt on every Load and
            // this type is never added to it.
            _taskRecordType = new AddressBookRecordType(this, "Task", "Task");

            // Load removes and re-adds this same handler, so the constructor followed by Load
            // still leaves exactly one subscription.
            _sForce.MessageReceived += HandleMessageFromSForce;
            //Register Routes for Websockets
            WebServer.RegisterWebsocketRoute("SalesforceOpenCTI/wss", _sForce);
        }

        /// <summary>
        /// Returns the configuration object bound to this add-in instance.
        /// </summary>
        public override ICrmConfiguration CreateConfiguration()
        {
            return new SalesforceOpenCtiConfig(this);
        }

        /// <summary>
        /// With no storage, default settings are used and nothing is persisted between runs.
        /// </summary>
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            Settings = storage != null ? await SalesforceOpenCtiSettings.LoadAsync(storage).ConfigureAwait(false) : new SalesforceOpenCtiSettings();
        }

        /// <summary>
        /// Moves stored settings up to the current version number and saves them only when they are
        /// older.
        /// </summary>
        private async Task UpgradeSettingsAsync()
        {
            const int newSettingsVersion = 1;

            // For example, stored Version 0 is raised to 1 and saved; Version 1 or higher is left
            // untouched and nothing is written.
            if (Settings.Version < newSettingsVersion)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = newSettingsVersion;

                await Settings.Save().ConfigureAwait(false);
            }

        }
#pragma warning restore CS1591

        /// <inheritdoc/>
        public async override Task Load(IKeyValueStorage storage)
        {
            // Order matters: Settings must be loaded before the upgrade reads Settings.Version.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            // Replaces the whole list on each Load, so custom types added by earlier searches are
            // dropped and recreated when they next appear in results.
            RecordTypes = new[]
            {
                new AddressBookRecordType(this, SalesforceSearchResult, "SearchResult"),
                new AddressBookRecordType(this, SalesforceContact, "Contact", true),
                new AddressBookRecordType(this, SalesforceAccount, "Account", true),
                new AddressBookRecordType(this, SalesforceLead, "Lead", true)
            };
            // Removing before adding keeps a single subscription even when Load runs more than
            // once or after the constructor already subscribed.
            _sForce.MessageReceived -= HandleMessageFromSForce;
            _sForce.MessageReceived += HandleMessageFromSForce;
            //Test Websocket Connection
            TestConnection();
        }

        /// <summary>
        /// Runs for each JSON message the websocket handler raises; only "MakeCall" is acted on and
        /// any other method is silently ignored.
        /// </summary>
        private void HandleMessageFromSForce(object sender, JToken e)
        {
            //Recevied a JSON message from SForce send a request to the Addinhost
            var action = (string) e["Method"];

            if ("MakeCall" == action)
            {
                // The number is passed to the host exactly as received, with no normalization.
                var phoneNumber = (string) e["Number"];

                Logger.Info("MakeCall(" + phoneNumber + ")");
                // The second argument is always false for calls started from Salesforce.
                AddinHost.MakeCall(phoneNumber, false);
            }
        }

        ///<inheritdoc/>
        public override Task Unload()
        {
            // Only the event subscription is removed; the websocket route registered in the
            // constructor stays in place.
            _sForce.MessageReceived -= HandleMessageFromSForce;
            return Task.CompletedTask;
        }
        /// <summary>
        /// Testing Websocket connection and replaying with Connection Success
        /// </summary>
        /// <returns></returns>

        public static string TestConnection()
        {
            // Blocks the caller for up to ten seconds waiting for the reply; Load ignores the
            // returned value, so the call only exercises the connection.
            var response = _sForce.SendRequest<SforceCreateResponse>(TimeSpan.FromSeconds(10), "Test");

            return response.recordId;

        }
        /// <summary>
        /// Getting the BaseUrl from salesforce Lightning Url
        /// </summary>
        /// <returns></returns>
        public static string GetBaseUrl()
        {
            // Requested again on every pop URL build, so each GetActions and each browser pop
            // costs one websocket round trip.
            var response = _sForce.SendRequest<SforceCreateResponse>(TimeSpan.FromSeconds(10), "GetBaseUrl");
            return response.recordId;
        }

        /// <inheritdoc />
        public Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            // A null parameter set yields an empty result instead of an exception.
            if (searchParameters == null)
                return Task.FromResult(new AddressBookRecord[] { });

            // A non-empty Id means "open this known record" rather than a text search, and no
            // websocket request is made on this path.
            if(!string.IsNullOrEmpty(searchParameters.Id))
            {
                // Ids that do not parse as SObjectRecordId JSON produce an empty result.
                if (SObjectRecordId.TryParse(searchParameters.Id, out var objId))
                {
                    //Special Flow when the ID value will Open a Entity by ID from the Addin Address Book
                    var rt = RecordTypes.FirstOrDefault(t => t.Name.Equals(objId.ContactType, StringComparison.OrdinalIgnoreCase)) ?? FindAddressBookRecordTypeById(SalesforceSearchResult);
                    // The returned record carries only the id and no fields.
                    var result = new AddressBookRecord(rt, searchParameters.Id);
                    return Task.FromResult(new AddressBookRecord[] { result });
                }
                else
                {
                    return Task.FromResult(new AddressBookRecord[] { });
                }
            }
            // Sends the whole parameter object and blocks for up to ten seconds for the list of
            // matches.
            var websocketResponse =  _sForce.SendRequest<IReadOnlyList<SforceSearchRecord>>(TimeSpan.FromSeconds(10), "Search", searchParameters);

            var popUpRecord = FindAddressBookRecordTypeById(SalesforceSearchResult);

            //Generic TYpe where the Addin does not need specific types
            return Task.FromResult(websocketResponse.Select(result => GetAbrSearchResult(result)).ToArray());
        }

        /// <summary>
        /// Builds a record holding only name and phone, choosing its type from the Salesforce
        /// object type in the result.
        /// </summary>
        private AddressBookRecord GetAbrSearchResult(SforceSearchRecord result)
        {
            var contactData = new List<AddressBookField>
            {
                new AddressBookField(AddressBookFieldDescriptor.ContactName, result.ContactName),
                new AddressBookField(AddressBookFieldDescriptor.Phone, result.Telephone)
            };

            AddressBookRecordType currentType;

            switch (result.ContactType)
            {
                //Contact, Account, Lead have seperate types
                case "Contact":
                    currentType = FindAddressBookRecordTypeById(SalesforceContact);
                    break;
                case "Account":
                    currentType = FindAddressBookRecordTypeById(SalesforceAccount);
                    break;
                case "Lead":
                    currentType = FindAddressBookRecordTypeById(SalesforceLead);
                    break;
                default:
                    //Custom Objects also have generic Custom Type for new Addinrecord type
                    try
                    {
                        // Any exception from this lookup is treated as "custom type not registered
                        // yet" and handled by the catch block below.
                        currentType = FindAddressBookRecordTypeById("#SalesforceCustom_" + result.ContactType);
                    }
                    catch
                    {
                        //First search result for this Custom type
                        currentType = new AddressBookRecordType(this, "#SalesforceCustom_" + result.ContactType, result.ContactType.Replace("__c",""));
                        // The array is copied with the new type appended and reassigned, so later
                        // results of the same object type are found by the lookup above.
                        List<AddressBookRecordType> currentRts = RecordTypes.ToList();
                        currentRts.Add(currentType);
                        RecordTypes = currentRts.ToArray();
                    }
                    break;
            }

            // The search result id is used as given, without wrapping it into an SObjectRecordId.
            return new AddressBookRecord(currentType, result.Id, contactData.ToArray());
        }

        /// <summary>
        /// Maps a typed Salesforce record into address book fields according to rt.Id; the record's
        /// runtime type must match the case taken, or the casts throw InvalidCastException.
        /// </summary>
        private static AddressBookRecord GetAbr(AddressBookRecordType rt, SforceObjectRecord record)
        {
            switch (rt.Id)
            {
                //Contact, Account, Lead and Custom Object Types + Field value properties

                case SalesforceContact:
                    var contactData = new List<AddressBookField>
                    {
                        new AddressBookField(AddressBookFieldDescriptor.FirstName, ((SforceContactRecord)record).FirstName),
                        new AddressBookField(AddressBookFieldDescriptor.LastName, ((SforceContactRecord)record).LastName),
                        new AddressBookField(AddressBookFieldDescriptor.Phone, ((SforceContactRecord)record).Phone),
                        new AddressBookField(AddressBookFieldDescriptor.Phone.CloneWithNewName("Home"), ((SforceContactRecord)record).HomePhone),
                        new AddressBookField(AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile"), ((SforceContactRecord)record).MobilePhone),
                        new AddressBookField(AddressBookFieldDescriptor.Email, ((SforceContactRecord)record).Email),
                        new AddressBookField(AddressBookFieldDescriptor.Street, ((SforceContactRecord)record).MailingStreet),
                        new AddressBookField(AddressBookFieldDescriptor.City, ((SforceContactRecord)record).MailingCity),
                        new AddressBookField(AddressBookFieldDescriptor.Country, ((SforceContactRecord)record).MailingCountry),
                        new AddressBookField(AddressBookFieldDescriptor.State, ((SforceContactRecord)record).MailingState),
                        new AddressBookField(AddressBookFieldDescriptor.PostalCode, ((SforceContactRecord)record).MailingPostalCode)
                    };

                    return new AddressBookRecord(rt, record.Id, contactData.ToArray());

                case SalesforceAccount:
                    var accountData = new List<AddressBookField>
                    {
                        new AddressBookField(AddressBookFieldDescriptor.CompanyName, ((SforceAccountRecord)record).Name),
                        new AddressBookField(AddressBookFieldDescriptor.Phone, ((SforceAccountRecord)record).Phone),
                        new AddressBookField(AddressBookFieldDescriptor.Phone.CloneWithNewName("Fax"),((SforceAccountRecord)record).Fax),
                        new AddressBookField(AddressBookFieldDescriptor.Street, ((SforceAccountRecord)record).BillingStreet),
                        new AddressBookField(AddressBookFieldDescriptor.City, ((SforceAccountRecord)record).BillingCity),
                        new AddressBookField(AddressBookFieldDescriptor.Country, ((SforceAccountRecord)record).BillingCountry),
                        new AddressBookField(AddressBookFieldDescriptor.State, ((SforceAccountRecord)record).BillingState),
                        new AddressBookField(AddressBookFieldDescriptor.PostalCode, ((SforceAccountRecord)record).BillingPostalCode)

                    };

                    return new AddressBookRecord(rt, record.Id, accountData.ToArray());

                case SalesforceLead:
                    var leadData = new List<AddressBookField>
                    {
                        new AddressBookField(AddressBookFieldDescriptor.FirstName, ((SforceLeadRecord)record).FirstName),
                        new AddressBookField(AddressBookFieldDescriptor.LastName, ((SforceLeadRecord)record).LastName),
                        new AddressBookField(AddressBookFieldDescriptor.CompanyName, ((SforceLeadRecord)record).Company),
                        new AddressBookField(AddressBookFieldDescriptor.Phone, ((SforceLeadRecord)record).Phone),
                        new AddressBookField(AddressBookFieldDescriptor.Phone.CloneWithNewName("Fax"), ((SforceLeadRecord)record).Fax),
                        new AddressBookField(AddressBookFieldDescriptor.Street, ((SforceLeadRecord)record).BillingStreet),
                        new AddressBookField(AddressBookFieldDescriptor.City, ((SforceLeadRecord)record).BillingCity),
                        new AddressBookField(AddressBookFieldDescriptor.Country, ((SforceLeadRecord)record).BillingCountry),
                        new AddressBookField(AddressBookFieldDescriptor.State, ((SforceLeadRecord)record).BillingState),
                        new AddressBookField(AddressBookFieldDescriptor.PostalCode, ((SforceLeadRecord)record).BillingPostalCode)

                    };

                    return new AddressBookRecord(rt, record.Id, leadData.ToArray());

                // Reads the record as a contact, so it expects the same field layout as the
                // Contact case.
                case SalesforceCustomObjects:
                    var newTypeData = new List<AddressBookField>
                    {
                        new AddressBookField(AddressBookFieldDescriptor.FirstName, ((SforceContactRecord)record).FirstName),
                        new AddressBookField(AddressBookFieldDescriptor.LastName, ((SforceContactRecord)record).LastName),
                        new AddressBookField(AddressBookFieldDescriptor.Phone, ((SforceContactRecord)record).Phone),
                        new AddressBookField(AddressBookFieldDescriptor.Phone.CloneWithNewName("Home"), ((SforceContactRecord)record).HomePhone),
                        new AddressBookField(AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile"), ((SforceContactRecord)record).MobilePhone),
                        new AddressBookField(AddressBookFieldDescriptor.Email, ((SforceContactRecord)record).Email),
                        new AddressBookField(AddressBookFieldDescriptor.Street, ((SforceContactRecord)record).MailingStreet),
                        new AddressBookField(AddressBookFieldDescriptor.City, ((SforceContactRecord)record).MailingCity),
                        new AddressBookField(AddressBookFieldDescriptor.Country, ((SforceContactRecord)record).MailingCountry),
                        new AddressBookField(AddressBookFieldDescriptor.State, ((SforceContactRecord)record).MailingState),
                        new AddressBookField(AddressBookFieldDescriptor.PostalCode, ((SforceContactRecord)record).MailingPostalCode)
                    };

                    return new AddressBookRecord(rt, record.Id, newTypeData.ToArray());

                default:
                    // Any type id not listed above, including "#SalesforceCustom_" ids, ends here.
                    throw new NotSupportedException($"Unknown record type: '{rt.Id}'.");
            }
        }

        /// <inheritdoc />
        public AddinAction[] GetActions(AddinRecord addinRecord)
        {
            //Get all the Actions of the Record types when received in the Addressbook or search results
            var actions = new List<AddinAction>();

            // Null records and records other than AddressBookRecord get an empty action list.
            if (addinRecord == null)
                return actions.ToArray();

            // only AddressBookRecords have actions
            if (!(addinRecord is AddressBookRecord abr))
                return actions.ToArray();

            //Default Record action, ShowRecord
            TryGetPopUrl(addinRecord, out var url);

            //Action for Custom Type
            if (abr.Type.Id.StartsWith("#SalesforceCustom_"))
            {
                // Custom types all share the contact icon because there is no image resource named
                // after each custom object.
                actions.Add(new AddinAction(addinRecord, "ShowRecord", AddinActionKind.Default, url) { DisplayText = $"Show {abr.Type.Name}", ImageSet = ImageSet.FromResourcesOfCallingAssembly("SalesforceOpenCTIContact") });
            }

            else
            {
                // The icon resource name is derived from the type name, for example
                // "SalesforceOpenCTIContact" or "SalesforceOpenCTILead"; url stays null when the
                // pop URL could not be built.
                actions.Add(new AddinAction(addinRecord, "ShowRecord", AddinActionKind.Default, url) { DisplayText = $"Show {abr.Type.Name}", ImageSet = ImageSet.FromResourcesOfCallingAssembly("SalesforceOpenCTI" + abr.Type.Name) });
            }

            // Both call actions have no URL; they are carried out by DoActivityAction with the
            // active call.
            actions.Add(new AddinAction(addinRecord, "CreatePhoneActivity", AddinActionKind.CallAction, null) { DisplayText = "Create phone activity", ImageSet = ImageSet.FromResourcesOfCallingAssembly("SalesforceOpenCTICall") });
            actions.Add(new AddinAction(addinRecord, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, null) { DisplayText = "Create and show phone activity", ImageSet = ImageSet.FromResourcesOfCallingAssembly("SalesforceOpenCTICall") });

            return actions.ToArray();
        }
        /// <inheritdoc />
        public Task DoAction(AddinAction addinAction)
        {
            //Call the show method of the class for the action
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                // Action names are compared case-sensitively; anything other than the two show
                // actions throws NotImplementedException.
                return ShowRecord(addinAction.Record);
            }

            if ("ShowRecordInEditMode".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record, true);
            }
            
            throw new NotImplementedException();
        }

        /// <summary>This method call the Salesforce Websocket to send a Show Record message to Salesforce via Open CTI</summary>
        /// <param name="addinRecord">In the form of a Salesforce Industry AddinRecord</param>
        /// <param name="showInEditMode">Oppurtunity to Show the Screen pop in edit mode </param>
        /// <returns>Task completed</returns>
        public Task ShowRecord(AddinRecord addinRecord, bool showInEditMode = false)
        {
            //Show Salesforce Screen as Pop
            if (addinRecord == null)
                throw new ArgumentNullException(nameof(addinRecord));

            // The setting chooses between asking Salesforce to open the record over the websocket
            // and opening a built URL in the local browser.
            if (Settings.PopViaOpenCTI)
            {
                // The serialized id string is posted unchanged, and the task completes without
                // waiting for any reply.
                _sForce.PostRequest("ShowRecord", addinRecord.Id, showInEditMode);
            }
            else
            {
                var popUrl = GetPopUrl(addinRecord);
                Platform.Current.OpenUrlInBrowser(popUrl);
            }

            return Task.CompletedTask;

        }

        private bool TryGetPopUrl(AddinRecord record, out string popUrl)
        {
            // Any exception while building the URL is logged as a warning and reported as false
            // instead of being thrown, so GetActions still returns its actions.
            popUrl = null;

            try
            {
                if (record?.Id != null)
                {
                    popUrl = GetPopUrl(record);
                }
            }
            catch (Exception ex)
            {
                Logger.Warning($"Failed to get pop url for record with id '{record?.Id}': {ex.Message}");
            }

            return (popUrl != null);
        }

        /// <summary>
        /// Builds the Lightning view URL for a record, replacing it with a per-type override
        /// template from Settings when one is set for Contact, Account or Lead.
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord)
        {
            //Get the Base URl via websockets and build the record url from it
            var baseUrl = GetBaseUrl();

            // The record id must be a serialized SObjectRecordId; otherwise the error is logged
            // and null is returned.
            if (!SObjectRecordId.TryParse(addinRecord.Id, out var objId))
            {
                Logger.Error($"Failed to get pop URL for id: '{addinRecord.Id}'.");
                return null;
            }
            // The base URL is concatenated directly, so it has to end with a slash; with Id "abc"
            // the result is base + "lightning/r/abc/view".
            string url = $"{baseUrl}lightning/r/{objId.Id}/view";

            try
            {
                // Task and custom object types always keep the default Lightning URL.
                switch (objId.ContactType)
                {
                    case "Contact":
                        if (!string.IsNullOrEmpty(Settings.ContactOverrideUrl))
                        {
                            // Every "{ID}" placeholder in the template is replaced with the
                            // Salesforce id, so a template "…/contact/{ID}" becomes
                            // "…/contact/abc".
                            url = Settings.ContactOverrideUrl.Replace("{ID}", objId.Id);
                            Logger.Debug("Using ContactOverrideUrl = " + url);
                        }
                        break;
                    case "Account":
                        if (!string.IsNullOrEmpty(Settings.AccountOverrideUrl))
                        {
                            url = Settings.AccountOverrideUrl.Replace("{ID}", objId.Id);
                            Logger.Debug("Using AccountOverrideUrl = " + url);
                        }
                        break;
                    case "Lead":
                        if (!string.IsNullOrEmpty(Settings.LeadOverrideUrl))
                        {
                            url = Settings.LeadOverrideUrl.Replace("{ID}", objId.Id);
                            Logger.Debug("Using LeadOverrideUrl = " + url);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // A failure here is only logged, and the URL built so far (the default one) is
                // still returned.
                Logger.Error("Failed to format custom url for pop. " + ex.Message);
            }

            return url;
        }
        /// <inheritdoc />
        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // Both a call activity and an address book record are required; any other combination
            // throws NotSupportedException.
            if (!(call is CallActivityObject callActivity) || !(addinAction?.Record is AddressBookRecord record))
            {
                throw new NotSupportedException();
            }

            
            // Names are compared case-sensitively; the "AndShow" variant also pops the new task
            // after creating it.
            if ("CreatePhoneActivity".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivity(record, callActivity);
            }

            if ("CreatePhoneActivityAndShow".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivity(record, callActivity, true);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Asks Salesforce to create a phone activity linked to the record and returns a Task-typed
        /// record that ShowRecord can pop.
        /// </summary>
        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false, bool showInEditMode = false)
        {
            // The data logger records the outgoing request with the record id and call before it
            // is sent.
            DataLogger.Log(nameof(SalesforceOpenCtiAddin), DataDirection.Sent, $"CreatePhoneActivity {record.Id} {call}");

            // Blocks for up to ten seconds; the reply's recordId is the id of the new activity.
            var sforceResponse = _sForce.SendRequest<SforceCreateResponse>(TimeSpan.FromSeconds(10),"CreatePhoneActivity", record.Id, call);


            // Wrapping the id with ContactType "Task" keeps the same serialized id format that
            // ShowRecord and GetPopUrl parse.
            var taskObjId = new SObjectRecordId
            {
                Id = sforceResponse.recordId,
                ContactType = "Task"
            };

            var newTaskRecord = new AddressBookRecord(_taskRecordType, taskObjId.SerializeToJson());

            if (showAfterCreate)
            {
                // Showing happens after creation, so a failed request never triggers a pop.
                await ShowRecord(newTaskRecord, showInEditMode).ConfigureAwait(false);
            }

            return newTaskRecord;
        }

        /// <summary>Create a New Contact from the Integration</summary>
        /// <param name="typeId">Returns an AddressBookRecord with the PN to use when call is made</param>
        /// <returns>newly created AddressBookRecord</returns>
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // Only the three built-in types can be created; custom object types throw
            // NotSupportedException.
            switch (typeId)
            {
                case SalesforceContact: 
                    // Passing a fresh record gives an address book record whose fields all hold
                    // the record's default values, ready for the user to fill in.
                    return GetAbr(FindAddressBookRecordTypeById(typeId), new SforceContactRecord());

                case SalesforceAccount:
                    return GetAbr(FindAddressBookRecordTypeById(typeId), new SforceAccountRecord());

                case SalesforceLead:
                    return GetAbr(FindAddressBookRecordTypeById(typeId), new SforceLeadRecord());
                
                default:
                    throw new NotSupportedException($"Creating {typeId} records is not supported.");
            }
        }

        /// <summary>
        /// Only creates new records: a record that already has an Id is rejected, since editing is
        /// not supported.
        /// </summary>
        public Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
                throw new ArgumentNullException(nameof(addressBookRecord));

            if (!string.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException();

            SforceObjectRecord newSForceRecord = null;

            //Create New AddressBook Entry for the 3 Types
            switch (addressBookRecord.Type.Id)
            {
                // Telephone numbers are mapped by position, first to Phone, second to HomePhone,
                // third to MobilePhone; missing entries become empty strings.
                case SalesforceContact:
                    newSForceRecord = new SforceContactRecord
                    {
                        entityApiName = "Contact",
                        FirstName = addressBookRecord.FirstName,
                        LastName = addressBookRecord.LastName,
    
                        MailingStreet = addressBookRecord.Street,
                        MailingCity = addressBookRecord.City,
                        MailingCountry = addressBookRecord.Country,
                        MailingState = addressBookRecord.State,
                        MailingPostalCode = addressBookRecord.PostalCode,
    
                        Phone = addressBookRecord.TelephoneNumbers.FirstOrDefault().ToStringEmptyIfNull(),
                        HomePhone = addressBookRecord.TelephoneNumbers.Skip(1).FirstOrDefault().ToStringEmptyIfNull(),
                        MobilePhone = addressBookRecord.TelephoneNumbers.Skip(2).FirstOrDefault().ToStringEmptyIfNull(),
                        Email = addressBookRecord.Email
                    };
                    break;

                // For accounts the first number is the main phone and the second is the fax.
                case SalesforceAccount:
                    newSForceRecord = new SforceAccountRecord
                    {
                        entityApiName = "Account",
                        Name = addressBookRecord.CompanyName,

                        BillingStreet = addressBookRecord.Street,
                        BillingCity = addressBookRecord.City,
                        BillingCountry = addressBookRecord.Country,
                        BillingState = addressBookRecord.State,
                        BillingPostalCode = addressBookRecord.PostalCode,

                        Phone = addressBookRecord.TelephoneNumbers.FirstOrDefault().ToStringEmptyIfNull(),
                        Fax = addressBookRecord.TelephoneNumbers.Skip(1).FirstOrDefault().ToStringEmptyIfNull()
                    };
                    break;

                // Leads map the first number to Phone and the second to Fax, like accounts.
                case SalesforceLead:
                    newSForceRecord = new SforceLeadRecord
                    {
                        entityApiName = "Lead",
                        FirstName = addressBookRecord.FirstName,
                        LastName = addressBookRecord.LastName,
                        Company = addressBookRecord.CompanyName, 

                        BillingStreet = addressBookRecord.Street,
                        BillingPostalCode = addressBookRecord.PostalCode, 
                        BillingCity = addressBookRecord.City,
                        BillingState = addressBookRecord.State,
                        BillingCountry = addressBookRecord.Country,

                        Phone = addressBookRecord.TelephoneNumbers.FirstOrDefault().ToStringEmptyIfNull(),
                        Fax = addressBookRecord.TelephoneNumbers.Skip(1).FirstOrDefault().ToStringEmptyIfNull()
                    };
                    break;
            }

            // Blocks for up to ten seconds; the reply carries the Salesforce id of the created
            // object.
            var sforceResponse = _sForce.SendRequest<SforceCreateResponse>(TimeSpan.FromSeconds(10), "Save", newSForceRecord);

            var objId = new SObjectRecordId
            {
                Id = sforceResponse.recordId,
                ContactType = newSForceRecord.entityApiName
            };

            // The id is stored in serialized SObjectRecordId form, so the returned record can
            // later be shown or popped.
            newSForceRecord.Id = objId.SerializeToJson();

            // The returned fields come from the values that were sent, not from a fresh read of
            // the record in Salesforce.
            return Task.FromResult(GetAbr(addressBookRecord.Type, newSForceRecord));

        }

        /// <inheritdoc />
        public Task Delete(AddressBookRecord addressBookRecord)
        {
            // Deleting is not supported; every call throws.
            throw new NotSupportedException();
        }
    }
}
