/*
 * Connects the host CRM framework to the TempWorks service: it loads stored settings, builds the
 * enabled record types and a REST client, and then serves searches, record pop-up links,
 * phone-activity creation and record creation. Load must run first, because Search, GetActions,
 * CreatePhoneActivity and Save all read the Settings, RecordTypes and Client that it fills in.
 * Search either sends one universal query and splits the JSON result by record type, or runs each
 * record type's own search at the same time and merges the results. Actions are listed by
 * GetActions from each record type's Supports flags and then carried out by DoAction or
 * DoActivityAction, which match the action name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.TempWorks.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.TempWorks
{
    /// <summary>
    /// Besides searching, the addin offers actions, activity actions, a cursor and record creation;
    /// contact editing is switched off in the attribute, and Delete always throws.
    /// </summary>
    [CrmAddinDescription(Author = "JD", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class TempWorksAddin : CrmAddinBase, IActionFeature, ISearchFeature,
            IActivityActionFeature, ICursorFeature, IModifyFeature
    {
        private const string AddinDescription = "TempWorks";

        /// <summary>
        /// Set by InitializeClientAsync during Load, so it is null until Load has run.
        /// </summary>
        internal TempWorksRestClient Client { get; private set; }

        /// <summary>
        /// Static, so the cache is shared by every addin instance and each image type is loaded
        /// from resources at most once.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
        internal static ImageSet GetImage(string type) =>
            _cachedImages.GetOrAdd(type, key =>
            {
                // For example, GetImage("Call") looks for resources named "TempWorksCall".
                var imageSet = ImageSet.FromResourcesOfCallingAssembly($"{AddinDescription}{key}");
                // When no type-specific images exist, the generic "TempWorksAddin" resource is
                // used, and that fallback is what gets cached under the key.
                if (imageSet?.Images?.Any() != true)
                    imageSet = ImageSet.FromResourcesOfCallingAssembly("TempWorksAddin");
                return imageSet;
            });

        public override string Description => AddinDescription;

        /// <summary>
        /// Filled by InitializeSettingsAsync at the start of Load; later steps in Load read it.
        /// </summary>
        internal TempWorksSettings Settings { get; private set; }

        // List all supported entities
        internal static string[] SupportedRecordTypeNames { get; } =  { ContactRecordType.PluralName, CustomerRecordType.PluralName, EmployeeRecordType.PluralName };

        /// <summary>
        ///     Constructor of the addin class. Argument <code>id</code>
        ///     contains the unique identification for the addin, which is used
        ///     to distinguish between addins.
        /// </summary>
        public TempWorksAddin(string id) : base(id)
        {
        }

        /// <summary>
        /// Each call returns a new configuration object for this addin.
        /// </summary>
        public override ICrmConfiguration CreateConfiguration()
        {
            return new TempWorksConfig(this);
        }


        /// <summary>
        /// Order matters: settings must be loaded and upgraded before the enabled names are read,
        /// and the client must exist before the record types look up their fields.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            var recordTypes = new List<TempWorksRecordType>();

            // Names are matched case-insensitively, and a name that matches none of the four types
            // is skipped. A name listed twice adds two record types.
            foreach (var recordTypeFromSetting in Settings.EnabledRecordTypeNames)
            {
                if (recordTypeFromSetting.Equals(ContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                {
                    var rt = new ContactRecordType(this);
                    recordTypes.Add(rt);
                }
                else if (recordTypeFromSetting.Equals(CustomerRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                {
                    var rt = new CustomerRecordType(this);
                    recordTypes.Add(rt);
                }
                else if (recordTypeFromSetting.Equals(EmployeeRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                {
                    var rt = new EmployeeRecordType(this);
                    recordTypes.Add(rt);
                }
                else if (recordTypeFromSetting.Equals(VendorRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                {
                    var rt = new VendorRecordType(this);
                    recordTypes.Add(rt);
                }
            }

            RecordTypes = recordTypes;

            await InitializeClientAsync().ConfigureAwait(false);
            // Field lookup calls the service only when both the account SID and the auth token are
            // non-empty, so an unconfigured addin still loads.
            if (!string.IsNullOrEmpty(Settings.AccountSID) && !string.IsNullOrEmpty(Settings.AuthToken))
            {
                foreach (var recordType in RecordTypes)
                {
                    await ((TempWorksRecordType)recordType).LookupFields().ConfigureAwait(false);
                }
            }
        }

        private async Task InitializeClientAsync()
        {
            // Requests go through the logging HTTP handler, and the account SID and auth token
            // given here stay fixed until Load runs again.
            var httpClient = HttpClientFactory.Default.CreateHttpClient(hch => CreateLoggingHttpHandler(hch));
            Client = new TempWorksRestClient(httpClient, "https://api.ontempworks.com", Settings.AccountSID, Settings.AuthToken);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)

        {
            // A null storage gives default settings, so the addin can load before it has been
            // configured.
            if (storage == null)
                Settings = new TempWorksSettings();
            else
                Settings = await TempWorksSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        private async Task UpgradeSettingsAsync()
        {
            // Settings with a version below 1 are set to version 1 and saved once, so later loads
            // skip this block.
            if (1 > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");

                Settings.Version = 1;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Releases nothing; the client and settings stay in place.
        /// </summary>
        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            // A null request returns an empty array instead of throwing.
            if (searchParameters == null)
                return Array.Empty<AddressBookRecord>();

            var records = new List<AddressBookRecord>();

            
            if (Settings.SearchMethod == TempWorksSettings.SearchMethodEnum.Universal)
            {
                // The query is URL encoded, so characters such as '&' or '#' stay part of the
                // search text.
                string searchString = $"Search/Universal?searchString={Uri.EscapeDataString(searchParameters.Query ?? string.Empty)}";
                // The response holds one section per record type, keyed by the lowercased type Id
                // plus "s" (a "Contact" type reads response["contacts"]["results"]["result"]).
                var response = await Client.UniveralSearchAsync(searchString).ConfigureAwait(false);
                foreach (TempWorksRecordType recordType in RecordTypes)
                {
                    foreach (var result in
                        response[$"{recordType.Id.ToLower()}s"]["results"]["result"])
                    {
                        records.Add(recordType.GetAddressBookRecordFromJson((JObject) result));
                    }
                }
            }
            else
            {
                
                // The searches of all record types run at the same time, and WhenAll keeps the
                // results in RecordTypes order.
                var results = await Task.WhenAll(RecordTypes.Select(rt => (rt as CrmRecordType).SearchAsync(searchParameters)))
                    .ConfigureAwait(false);
                
                // Offset and Count apply to the merged list. For example, with three types
                // returning 8 records each, Offset 10 and Count 5 return records 11 to 15 of the
                // 24.
                records = results.SelectMany(rec => rec).Skip(searchParameters.Offset).Take(searchParameters.Count).ToList();
            }

            if (searchParameters.WithPictures)
            {
                // Each photo task is awaited inside the try, so a faulted photo task is logged and
                // does not fail the whole search.
                await Task.WhenAll(records.Select(async abr =>
                {
                    try
                    {
                        await AwaitPhotosAsync(abr).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex);
                    }
                })).ConfigureAwait(false);
            }

            // Any photo tasks have already been replaced by images when WithPictures is set.
            return records.ToArray();
        }

        /// <summary>
        /// Replaces each image field's Task&lt;RawImage&gt; value with the awaited image; fields
        /// holding other values are left as they are.
        /// </summary>
        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
            {
                if (field.Value is Task<RawImage> t)
                {
                    var img = await t.ConfigureAwait(false);
                    field.Value = img;
                }
            }
        }

        /// <summary>
        /// Opens the record's TempWorks page in the browser; with messagesTab set it opens the
        /// messages tab.
        /// </summary>
        public Task ShowRecord(AddinRecord addinRecord, bool messagesTab = false)
        {
            var url = GetPopUrl(addinRecord, messagesTab);
            Platform.Current.OpenUrlInBrowser(url);
            
            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds the page URL from the configured subdomain, the lowercased type, the record Id
        /// and an optional "/messages". For example, a Customer with Id 17 and messagesTab true
        /// gets the path customer/17/messages.
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord, bool messagesTab = false)
        {
            if (addinRecord is null)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }
            // Only address book records have a type Id to route on; any other record type throws.
            if(!(addinRecord is AddressBookRecord record))
            {
                throw new NotSupportedException($"Cannot show {addinRecord.GetType().Name}");
            }

            string tab = messagesTab ? "/messages" : "";

            switch (record.Type.Id)
            {
                case "Contact":
                    return $"https://{ this.Settings.Subdomain }.ontempworks.com/contact/{ addinRecord.Id }{ tab }";
                case "Customer":
                    return $"https://{ this.Settings.Subdomain }.ontempworks.com/customer/{ addinRecord.Id }{ tab }";
                case "Prospect":
                    return $"https://{ this.Settings.Subdomain }.ontempworks.com/prospect/{ addinRecord.Id }{ tab }";
                case "Employee":
                    return $"https://{ this.Settings.Subdomain }.ontempworks.com/employee/{ addinRecord.Id }{ tab }";
                case "Vendor":
                    return $"https://{ this.Settings.Subdomain }.ontempworks.com/vendor/{ addinRecord.Id }{ tab }";
            // A type Id outside the five listed here throws, which also stops GetActions for that
            // record.
            default:
                    throw new NotSupportedException($"Cannot show {addinRecord.GetType().Name}");
            }
        }

        /// <summary>
        /// A null record, a record that is not an address book record, or a type that is not a
        /// CrmRecordType gives an empty array.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();

            if (record != null)
            {
                if (record is AddressBookRecord abr)
                {
                    if (!(abr.Type is CrmRecordType type))
                        return actions.ToArray();

                    if (type.SupportsShowRecord)
                    {
                        // The URL is built now through GetPopUrl, so an unrouted type Id throws
                        // here instead of when the action runs.
                        actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(record))
                        {
                            DisplayText = $@"Show {type.Name}",
                            ImageSet = GetImage(type.Name)
                        });
                    }

                    if (type.SupportsShowRecordInEditMode)
                    {
                        actions.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, GetPopUrl(record))
                        {
                            DisplayText = $@"Show {type.Name} in edit mode",
                            ImageSet = GetImage(type.Name)
                        });
                    }

                    // The three phone actions are CallAction kinds and are carried out by
                    // DoActivityAction, not DoAction.
                    if (type.SupportsCreatePhoneActivity)
                    {
                        actions.Add(new AddinAction(record, nameof(CreatePhoneActivity), AddinActionKind.CallAction)
                        {
                            DisplayText = $@"Create phone activity",
                            ImageSet = GetImage("Call")
                        });
                    }

                    if (type.SupportsCreatePhoneActivityAndShow)
                    {
                        actions.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction)
                        {
                            DisplayText = $@"Create and show phone activity",
                            ImageSet = GetImage("Call")
                        });
                    }

                    if (type.SupportsCreatePhoneActivityAndEdit)
                    {
                        actions.Add(new AddinAction(record, "CreatePhoneActivityAndEdit", AddinActionKind.CallAction)
                        {
                            DisplayText = $@"Create and edit phone activity",
                            ImageSet = GetImage("Call")
                        });
                    }
                }
            }

            return actions.ToArray();
        }

        /// <summary>
        /// Both show actions open the record through ShowRecord, so they open the same page.
        /// </summary>
        public Task DoAction(AddinAction addinAction)
        {
            if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }
            if ("ShowRecordInEditMode".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }
            // Any other name, or a null action, throws.
            throw new NotImplementedException();
        }

        public async Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // The action must target an address book record and the activity must be a phone call;
            // otherwise it throws before any request is sent.
            if (!(call is CallActivityObject phoneActivity)
                || !(addinAction?.Record is AddressBookRecord abRecord))
                throw new NotSupportedException();

            // The action name chooses the flags: plain create, create and show, or create and show
            // with the edit flag also set.
            if (nameof(CreatePhoneActivity).Equals(addinAction?.Action, StringComparison.Ordinal))
                return await CreatePhoneActivity(abRecord, phoneActivity).ConfigureAwait(false);
            if ("CreatePhoneActivityAndShow".Equals(addinAction?.Action, StringComparison.Ordinal))
                return await CreatePhoneActivity(abRecord, phoneActivity, true).ConfigureAwait(false);
            if ("CreatePhoneActivityAndEdit".Equals(addinAction?.Action, StringComparison.Ordinal))
                return await CreatePhoneActivity(abRecord, phoneActivity, true, true).ConfigureAwait(false);
            throw new NotSupportedException();
        }

        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record,
            CallActivityObject call, bool showAfterCreate = false, bool showInEditMode = false)
        {
            // The anonymous object is turned into JSON field by field, so the property names here
            // are the names sent to the service.
            var message = new
            {
                actionOutcomes = new object[] { },
                actionTypeId = 4,
                body = $@"Phone Call : { call.Description }",
                Contacts = new object[] { },
                isDraft = false
            };

            try
            {
                // For example, a "Contact" record with Id 42 posts to "contacts/42/messages".
                string activityType = record.Type.Id.ToLower() + "s";
                string url = $"{activityType}/{record.Id}/messages";
                var response = await Client.CreateObject(url, Newtonsoft.Json.Linq.JObject.FromObject(message))
                    .ConfigureAwait(false);
                var id = (string) response["id"];

                if (showAfterCreate)
                {
                    // The record page is opened on its messages tab so the new message is visible.
                    await ShowRecord(record, true).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                // Any failure, including a failure while showing the record, is replaced by one
                // user-facing message that names the record type.
                throw new UserFriendlyException("Tempworks api failed to create a message for the " + record.Type.Id +
                                                ", please check your api key has access");
            }

            // Returns the same record it was given, not the created message.
            return record;
        }

        /// <summary>
        /// The record comes from an empty JSON object, so every field starts without a value.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            var typ = FindAddressBookRecordTypeById(typeId) as CrmRecordType;
            return typ.GetAddressBookRecordFromJson(new JObject());
        }

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
                throw new ArgumentNullException(nameof(addressBookRecord));
            // Only new records can be saved; a record that already has an Id is rejected.
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException();

            TempWorksRecordType recType = addressBookRecord.Type as TempWorksRecordType;
            // Required fields are checked before any JSON is built or request is sent.
            recType.EnsureRequiredFieldsAreSet(addressBookRecord);

            //Get json from addressbook record
            JObject json = recType.GetJsonFromAddressBookRecord(addressBookRecord);

            string relativeUrl = "";
            string IdField = "";

            // Each type has its own endpoint and the name of the id property in the response, e.g.
            // a customer is sent to "Customers" and its id is read from "customerId".
            switch (recType)
            {
                case ContactRecordType crt:
                    relativeUrl = "Contacts"; IdField = "contactId";
                    break;
                case CustomerRecordType crt:
                    relativeUrl = "Customers"; IdField = "customerId";
                    break;
                case EmployeeRecordType crt:
                    relativeUrl = "Employees"; IdField = "employeeId";
                    break;
                case ProspectRecordType crt:
                    relativeUrl = "Prospects"; IdField = "prospectId";
                    break;
                case VendorRecordType crt:
                    relativeUrl = "Vendors"; IdField = "vendorId";
                    break;
                default:
                    throw new Exception($"Cannot create {recType} type");
            }

            var result = await Client.CreateObject(relativeUrl,json).ConfigureAwait(false);

            // rebuild address book record from the sent json and assign the id returned by the server
            addressBookRecord = recType.GetAddressBookRecordFromJson(json);
            // The record is rebuilt from the JSON that was sent, so only the id comes from the
            // server's reply.
            addressBookRecord = addressBookRecord.AssignId((string)result[IdField]);

            return addressBookRecord;
        }

        // record delete not available 
        public Task Delete(AddressBookRecord addressBookRecord)
        {
            // Always throws; the modify feature offers creation only.
            throw new NotSupportedException();
        }
        
        /// <summary>
        /// False, so the host does not ask for changes since the last read.
        /// </summary>
        public bool SupportsDelta => false;

        public ICursor GetCursor(CursorParameters p)
        {
            // A null parameter throws before any cursor is created.
            return new TempWorksCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }

    }

}
