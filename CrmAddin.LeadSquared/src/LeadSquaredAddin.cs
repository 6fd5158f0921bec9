/*
 * Connects the host's address-book add-in framework to a CRM web API. Load reads and upgrades
 * stored settings, authenticates to get the service hosts, then builds the API client and the
 * single lead record type with its custom phone and email fields. Searching, actions, lead
 * creation, cursors and related-data lookups then all go through that client and record type, so
 * Load must complete before any of them is used. Record ids take the form "type/id", and the part
 * after the slash is what gets sent to the API or put into browser URLs. The Settings object is
 * shared state: CreateClient writes the browser host into it, and GetPopUrl and
 * CreatePhoneActivity read from it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.LeadSquared.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.LeadSquared
{
    [CrmAddinDescription(Author = "RK", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = false, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class LeadSquaredAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature, IRelatedDataFeature
    {
        /// <summary>
        /// Set by Load; every API call from the search, save, activity and related-data methods
        /// goes through it.
        /// </summary>
        internal LeadSquaredClient Client;

        /// <summary>
        /// The only record type, also placed in RecordTypes by Load; Search delegates to it.
        /// </summary>
        internal LeadRecordType _leads;

        private const string AddinDescription = "LeadSquared";

        /// <summary>
        /// Static and keyed by the requested type name, so each resource lookup runs once per name
        /// per process and is shared by all add-in instances.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        internal static ImageSet GetImage(string type)
        {
            // Looks up a resource named with the description prefix followed by the key. If a set
            // is found but holds no images, it falls back to the resource named after the add-in
            // class.
            return _cachedImages.GetOrAdd(type, (string key) =>
            {
                ImageSet imageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
                if (!imageSet?.Images?.Any() == true)
                {
                    imageSet = ImageSet.FromResourcesOfCallingAssembly(nameof(LeadSquaredAddin));
                }
                return imageSet;
            });
        }

        public override string Description => AddinDescription;

        internal LeadSquaredSettings Settings { get; private set; }

        public LeadSquaredAddin(string id) : base(id)
        {
        }

        internal async Task<LeadSquaredClient> CreateClient(LeadSquaredSettings settings)
        {
            LeadSquaredClient client = new LeadSquaredClient(HttpClientFactory.Default.CreateHttpClient((HttpClientHandler handler) => CreateLoggingHttpHandler(handler)), "");
            JObject jObject = await client.AuthenticateUserAsync(settings.AccessKey, settings.SecretKey).ConfigureAwait(false);
            // Mutates the settings object passed in; from Load this is the add-in's Settings,
            // which GetPopUrl later reads.
            settings.PopHost = (string)jObject["LSQCommonServiceURLs"]["app"];

            HttpClient httpClient = HttpClientFactory.Default.CreateHttpClient((HttpClientHandler handler) => CreateLoggingHttpHandler(handler));
            httpClient.DefaultRequestHeaders.Add("x-LSQ-AccessKey", settings.AccessKey);
            httpClient.DefaultRequestHeaders.Add("x-LSQ-SecretKey", settings.SecretKey);
            return new LeadSquaredClient(httpClient, $"https://{jObject["LSQCommonServiceURLs"]["api"]}/v2/");
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new LeadSquaredConfig(this);
        }

        /// <summary>
        /// Order matters: settings must be loaded before the upgrade check and before CreateClient
        /// reads the keys, and the client must exist before lead field metadata can be fetched.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);
            Client = await CreateClient(Settings).ConfigureAwait(false);
            Dictionary<string, string> customPhoneFields = new Dictionary<string, string>();
            Dictionary<string, string> customEmailFields = new Dictionary<string, string>();
            // Fields typed Phone or Email are collected by schema name with their display names
            // and handed to the lead record type. Dictionary.Add throws on a repeated schema name,
            // which would make Load fail.
            JArray fields = await Client.GetLeadFields();
            foreach (JToken item in fields.Where((JToken x) => (string)x["DataType"] == "Phone"))
            {
                customPhoneFields.Add((string)item["SchemaName"], (string)item["DisplayName"]);
            }
            foreach (JToken item in fields.Where((JToken x) => (string)x["DataType"] == "Email"))
            {
                customEmailFields.Add((string)item["SchemaName"], (string)item["DisplayName"]);
            }
            RecordTypes = new AddressBookRecordType[1]
            {
                (_leads = new LeadRecordType(this, customPhoneFields, customEmailFields))
            };
            // A quick search with an empty key; its result is discarded, but any exception it
            // raises is awaited and makes Load fail.
            await Client.ListAsync("LeadManagement.svc/Leads.GetByQuickSearch?key=").ConfigureAwait(false);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // With no storage, a fresh default settings object is used instead of loading.
            if (storage == null)
            {
                Settings = new LeadSquaredSettings();
                return;
            }
            LeadSquaredSettings leadSquaredSettings = await LeadSquaredSettings.LoadAsync(storage).ConfigureAwait(continueOnCapturedContext: false);
            Settings = leadSquaredSettings;
        }

        private async Task UpgradeSettingsAsync()
        {
            // Settings below version 1 are stamped as version 1 and saved; settings already at
            // version 1 or above skip the save.
            if (1 > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = 1;
                await Settings.Save().ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// A null parameter gives an empty array rather than an exception.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null)
            {
                return Array.Empty<AddressBookRecord>();
            }
            return (await _leads.SearchAsync(searchParameters).ConfigureAwait(continueOnCapturedContext: false)).ToArray();
        }

        /// <summary>
        /// Returns an empty array for null records, non-address-book records or types that are not
        /// CrmRecordType. Otherwise it adds a ShowRecord action, whose target is the URL from
        /// GetPopUrl (null for non-lead records), and a phone-activity action, each only when the
        /// type supports it.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            List<AddinAction> list = new List<AddinAction>();
            if (record != null)
            {
                AddressBookRecord addressBookRecord = record as AddressBookRecord;
                if (addressBookRecord != null)
                {
                    CrmRecordType crmRecordType = addressBookRecord.Type as CrmRecordType;
                    if (crmRecordType == null)
                    {
                        return list.ToArray();
                    }
                    if (crmRecordType.SupportsShowRecord)
                    {
                        list.Add(new AddinAction(record, "ShowRecord", default(AddinActionKind), GetPopUrl(record))
                        {
                            DisplayText = "Show " + crmRecordType.Name,
                            ImageSet = GetImage(crmRecordType.Name)
                        });
                    }
                    if (crmRecordType.SupportsCreatePhoneActivity)
                    {
                        list.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null)
                        {
                            DisplayText = "Create phone activity",
                            ImageSet = GetImage("Call")
                        });
                    }
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Only ShowRecord is handled here; any other action, including a null one, throws
        /// NotImplementedException. Phone activities arrive through DoActivityAction instead.
        /// </summary>
        public Task DoAction(AddinAction addinAction)
        {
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
                throw new ArgumentNullException("addinRecord");
            }
            // A null URL means the record has no id or is not a lead, and that is reported as
            // NotSupportedException.
            string popUrl = GetPopUrl(addinRecord);
            if (popUrl == null)
            {
                throw new NotSupportedException("Cannot determine url to show " + addinRecord.GetType().Name + " record with id " + addinRecord.Id);
            }
            Platform.Current.OpenUrlInBrowser(popUrl);
            return Task.CompletedTask;
        }

        private string GetPopUrl(AddinRecord addinRecord)
        {
            if (string.IsNullOrEmpty(addinRecord.Id))
            {
                return null;
            }
            string text = addinRecord.Id.Split('/')[1];
            AddressBookRecord addressBookRecord = addinRecord as AddressBookRecord;
            if (addressBookRecord != null && addressBookRecord.Type.Id == "Lead")
            {
                return "https://" + Settings.PopHost + "/LeadManagement/LeadDetails?LeadID=" + text + "&pageNumber=1";
            }
            return null;
        }

        /// <summary>
        /// Needs a call activity, an address-book record on the action, and the action name
        /// CreatePhoneActivity; every other combination throws NotSupportedException.
        /// </summary>
        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            CallActivityObject callActivityObject = call as CallActivityObject;
            AddressBookRecord addressBookRecord;
            if (callActivityObject != null && (addressBookRecord = (addinAction?.Record as AddressBookRecord)) != null)
            {
                if ("CreatePhoneActivity".Equals(addinAction?.Action, StringComparison.Ordinal))
                {
                    return CreatePhoneActivity(addressBookRecord, callActivityObject);
                }
                throw new NotSupportedException();
            }
            throw new NotSupportedException();
        }

        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call)
        {
            // Same "type/id" split as GetPopUrl, so the record id must contain a slash.
            string text = record.Id.Split('/')[1];
            // The activity type comes from the configured NewActivityType, and the call
            // description becomes the note text. The start time is sent in UTC as "yyyy-MM-dd
            // HH:mm:ss" with invariant culture, so the local time zone and culture do not change
            // the value sent.
            var json = new
            {
                LeadId = text,
                ActivityEvent = Settings.NewActivityType,
                Tombstone = call.Description,
                CreatedOn = call.Start.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)
            };
            // The new activity id is read from Message.Id of the create response.
            string id = (string)(await Client.CreateEntity("ProspectActivity.svc/Create", JObject.FromObject(json)).ConfigureAwait(continueOnCapturedContext: false))["Message"]["Id"];
            return new ActivityRecord(this, id);
        }

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // A blank record is made by passing an empty JSON object to the type's JSON
            // conversion.
            return (FindAddressBookRecordTypeById(typeId) as CrmRecordType).GetAddressBookRecordFromJson(new JObject());
        }

        /// <summary>
        /// Only creates leads: a record that already has an id throws NotSupportedException, and
        /// Delete always throws.
        /// </summary>
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
            {
                throw new ArgumentNullException("addressBookRecord");
            }
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
            {
                throw new NotSupportedException();
            }
            LeadRecordType recType = addressBookRecord.Type as LeadRecordType;
            // Required fields are checked before the record is converted to the array-of-fields
            // payload sent to the create endpoint.
            recType.EnsureRequiredFieldsAreSet(addressBookRecord);
            JArray jsonAryFromAddressBookRecord = recType.GetJsonAryFromAddressBookRecord(addressBookRecord);
            JObject jObject = await Client.CreateEntity("LeadManagement.svc/Lead.Create", jsonAryFromAddressBookRecord).ConfigureAwait(continueOnCapturedContext: false);
            // On Success, the returned record keeps the caller's fields and gets the id "Lead/<new
            // id>", the form that GetPopUrl and CreatePhoneActivity split. Any other status throws
            // with the server's Message text.
            if ((string)jObject["Status"] == "Success")
            {
                string id = (string)jObject["Message"]["Id"];
                return new AddressBookRecord(recType, "Lead/" + id, addressBookRecord.Fields);
            }
            throw new UserFriendlyException("Error creating Lead: " + (string)jObject["Message"]);
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        public bool SupportsDelta => true;

        public ICursor GetCursor(CursorParameters p)
        {
            // A null parameter throws before the cursor is built.
            return new LeadSquaredCursor(this, p ?? throw new ArgumentNullException("p"));
        }

        /// <summary>
        /// Walks the related types in the given order, fetching each type's full list. It appends
        /// only as many items as are still needed to reach offset + limit, and stops once that
        /// count is reached; paging is applied at the end. Example: offset 10, limit 5, with types
        /// returning 8 and 20 items. All 8 are taken, then 7 of the second type, the loop stops at
        /// 15, and items 11 to 15 are returned.
        /// </summary>
        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            List<RelatedDataRecord> dataRecords = new List<RelatedDataRecord>();
            foreach (LeadSquaredRelatedDataType rdrType in relatedDataTypes.Cast<LeadSquaredRelatedDataType>())
            {
                try
                {
                    JArray jAry = null;
                    if (rdrType.EntityListName != "")
                    {
                        // The type id is a path template whose ":id" is replaced with the record's
                        // API id. When EntityListName is set, the array sits under that property
                        // of the response object; otherwise the response is itself the array.
                        jAry = (JArray)(await Client.GetRelatedAsync(rdrType.Id.Replace(":id", record.Id.Split('/')[1])).ConfigureAwait(continueOnCapturedContext: false))[rdrType.EntityListName];
                    }
                    else
                    {
                        jAry = await Client.GetRelatedArrayAsync(rdrType.Id.Replace(":id", record.Id.Split('/')[1])).ConfigureAwait(continueOnCapturedContext: false);
                    }
                    dataRecords.AddRange(jAry.Take(offset + limit - dataRecords.Count).Select((JToken json) => rdrType.GetRelatedDataRecordFromJson((JObject)json)));
                    if (dataRecords.Count >= offset + limit)
                    {
                        break;
                    }
                }
                catch (HttpResponseException ex)
                {
                    // HTTP failures for one type are logged and skipped so the remaining types are
                    // still fetched, and 405 is logged as a missing API permission. Other
                    // exception types are not caught and end the whole call.
                    if (ex.StatusCode == System.Net.HttpStatusCode.MethodNotAllowed)
                    {
                        Logger.Error("Failed to get related data type = " + rdrType.Name + " please check your user has api access to this type");
                    }
                    else
                    {
                        Logger.Error("Failed to get related data type = " + rdrType.Name + " error " + ex.Message);
                    }
                }
            }
            return dataRecords.Skip(offset).Take(limit).ToArray();
        }

        /// <summary>
        /// Always returns an empty result.
        /// </summary>
        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            return Task.FromResult(Array.Empty<AddinRecord>());
        }
    }
}
