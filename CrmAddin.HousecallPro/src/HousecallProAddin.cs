/*
 * Connects the CRM host to Housecall Pro. Load reads stored settings, updates their version,
 * builds a token-authenticated HTTP client and calls the company endpoint, then maps the enabled
 * names to record types. Search sends the query to every record type and merges the results.
 * GetActions derives show and job actions from record ids, DoActivityAction creates a job and
 * opens it, and Save creates customers. GetRelatedData pages through related lists. Several
 * methods parse the same id shapes ("customers/c1&a1,a2" and "c1/a1"), so Load must finish before
 * Client, Settings, RecordTypes or _jobRecordType are used.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using CrmAddin.HousecallPro.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Diagnostics;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.HousecallPro
{
    [CrmAddinDescription(Author = "XYZ", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = true, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    // ReSharper disable once UnusedType.Global
    public sealed class HousecallProAddin : CrmAddinBase, IActivityActionFeature, IActionFeature, ICursorFeature, IModifyFeature, IRelatedDataFeature, ISearchFeature
    {
        private const string AddinDescription = "Housecall Pro";
        public override string Description => AddinDescription;
        /// <summary>
        /// The configuration screen uses these names both as its entity options and as the default
        /// selection. Load matches settings names against them case-insensitively.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } =
        {
            HousecallCustomerRecordType.PluralName,
            HousecallEmployeeRecordType.PluralName
        };

        /// <summary>
        /// Assigned only by the customer branch of the RecordTypes selector in Load, and read by
        /// DoActivityAction to turn a created job into a record. It stays null when customers are
        /// not among the enabled names.
        /// </summary>
        private HousecallJobRecordType _jobRecordType;

        /// <summary>
        /// Static, so every add-in instance shares it. It is keyed by the type or action name
        /// passed to GetImage.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        internal HousecallProSettings Settings { get; private set; }
        internal HousecallApiClient Client { get; private set; }

        internal static ImageSet GetImage(string type)
        {
            // For example, GetImage("Job") loads the resource "HousecallProJob". If that resource
            // yields null or no images, the generic "HousecallProAddin" image set is cached for
            // that key instead.
            return _cachedImages.GetOrAdd(type, key => ImageSet.FromResourcesOfCallingAssembly("HousecallPro" + key)?.Images?.Any() != true ? ImageSet.FromResourcesOfCallingAssembly("HousecallProAddin") : ImageSet.FromResourcesOfCallingAssembly("HousecallPro" + key));
        }

        public HousecallProAddin(string id)
            : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new HousecallProConfig(this);
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            // Settings come first because the API key and location ids used to build the client
            // come from them.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);

            await UpgradeSettingsAsync().ConfigureAwait(false);
            Client = CreateApiClient(Settings.ApiKey, Settings.LocationIds);

            // The result is discarded. An exception thrown here ends Load before RecordTypes is
            // assigned.
            await Client.GetCompanyAsync().ConfigureAwait(false);
            RecordTypes = Settings.EnabledRecordTypeNames.Select<string, CrmRecordType>(etn =>
            {
                if (etn.Equals(HousecallCustomerRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                {
                    var result =  new HousecallCustomerRecordType(this);
                    // First throws if the customer type lists no job related type.
                    _jobRecordType = (HousecallJobRecordType)result.RelatedDataRecordTypes.First(rt => rt is HousecallJobRecordType);
                    return result;
                }

                if (etn.Equals(HousecallEmployeeRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                {
                    return new HousecallEmployeeRecordType(this);
                }

                // Unrecognised names give null, and the Where below drops them.
                return null;
            }).Where(rt => rt != null);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // A null storage yields default settings that are not read from anywhere.
            Settings = storage != null
                ? await HousecallProSettings.LoadAsync(storage).ConfigureAwait(false)
                : new HousecallProSettings();
        }

        private async Task UpgradeSettingsAsync()
        {
            // The only upgrade step is to raise the version to 1 and persist it, so this runs at
            // most once per stored settings.
            if (Settings.Version < 1)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = 1;

                await Settings.Save().ConfigureAwait(false);
            }
        }

        internal HousecallApiClient CreateApiClient(string apiKey, string[] locationIds)
        {
            var client = HttpClientFactory.Default.CreateHttpClient(CreateLoggingHttpHandler);

            client.BaseAddress = HousecallProSettings.ApiBaseAddress;
            // Housecall Pro expects the key under the "Token" authorization scheme rather than
            // "Bearer".
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Token", apiKey);

            return new HousecallApiClient(client, locationIds);
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null)
            {
                return Array.Empty<AddressBookRecord>();
            }

            // All record types are searched concurrently with the same parameters.
            var searchTasks = RecordTypes.Select(rt => (rt as CrmRecordType).SearchAsync(searchParameters));
            var results = await Task.WhenAll(searchTasks).ConfigureAwait(false);
            // Offset and Count are applied again to the combined list, which is ordered by record
            // type id.
            var searchResult = results.SelectMany(rec => rec).OrderBy(rec => rec.Type.Id).Skip(searchParameters.Offset).Take(searchParameters.Count);

            return searchResult.ToArray();
        }

        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();

            if (record != null)
            {
                if (record is AddressBookRecord adrRecord)
                {
                    // Record types that are not CrmRecordType get no actions at all.
                    if ((adrRecord.Type as CrmRecordType) is not { } crmRecordType)
                    {
                        return actions.ToArray();
                    }

                    if (crmRecordType.SupportsShowRecord)
                    {
                        actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(record)) { DisplayText = "Show " + adrRecord.Type.Name, ImageSet = GetImage(adrRecord.Type.Name) });
                    }

                    if (crmRecordType.SupportsCreatePhoneActivity)
                    {
                        actions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null) { DisplayText = "Create phone activity", ImageSet = GetImage("Call") });
                    }

                    if (crmRecordType.SupportsCreatePhoneActivityAndShow)
                    {
                        // The address ids follow the '&' as a comma list. For "customers/c1&a1,a2"
                        // this yields a1 and a2, which become two actions labelled Address 1 and
                        // Address 2. Empty entries are skipped, but the label still uses the loop
                        // index, so numbers can have gaps.
                        var addresses = adrRecord.Id?.Split('&')?[1]?.Split(',') ?? Array.Empty<string>();
                        for(var i = 0; i < addresses.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(addresses[i]))
                            {
                                // The address id is put after '#' in the action name, and
                                // DoActivityAction splits it back out.
                                actions.Add(new AddinAction(adrRecord, AddinAction.CommonActions.CreatePhoneActivityAndShow + "#" + addresses[i], AddinActionKind.CallAction, null) { DisplayText = "Create and show Job for Address " + (i + 1), ImageSet = GetImage("Job") });
                            }
                        }
                    }
                }
                else if (record is RelatedDataRecord relDataRecord)
                {
                    if (relDataRecord.Type is CrmRelatedRecordType type)
                    {
                        if (type.SupportsShow)
                        {
                            actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(record)) { DisplayText = "Show " + type.Name, ImageSet = relDataRecord.Icon });
                        }

                        if (type is HousecallAddressRecordType)
                        {
                            // This has no '#' suffix. DoActivityAction takes the customer and
                            // address ids from the record id instead.
                            actions.Add(new AddinAction(relDataRecord, AddinAction.CommonActions.CreatePhoneActivityAndShow, AddinActionKind.CallAction, null) { DisplayText = "Create and show Job for Address", ImageSet = GetImage("Job") });
                        }
                    }
                }
            }

            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Only the ShowRecord action is handled here. A null action or any other name throws
            // NotSupportedException.
            return nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal) ? ShowRecord(addinAction.Record) : throw new NotSupportedException();
        }

        public async Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject activity)
        {
            // Jobs are created only from call activities. Their start time and description become
            // the job's schedule and text.
            if (!(activity is CallActivityObject callRecord) || addinAction == null)
            {
                throw new NotSupportedException();
            }

            string customerId = null;
            string addressId = null;
            // If an address book action lacks the '#' suffix, customerId and addressId stay null
            // and are passed to CreateJobAsync as they are.
            if (addinAction.Record is AddressBookRecord)
            {
                if (addinAction?.Action?.StartsWith(AddinAction.CommonActions.CreatePhoneActivityAndShow + "#") == true)
                {
                    // For id "customers/c1&a1,a2" and action "...#a2", customerId is "c1" and
                    // addressId is "a2".
                    customerId = addinAction.Record.Id.Split('/')[1].Split('&')[0];
                    addressId = addinAction.Action.Split('#')[1];
                }
            }
            else if (addinAction.Record is RelatedDataRecord relData && relData.Type is HousecallAddressRecordType)
            {
                // Address related ids have the form "customerId/addressId", as built in
                // GetRelatedData.
                var ids = relData.Id.Split('/');
                customerId = ids[0];
                addressId = ids[1];
            }
            else
            {
                throw new NotSupportedException();
            }

            var jobJson = await Client.CreateJobAsync(customerId, addressId, callRecord.Start, callRecord.Description).ConfigureAwait(false);
            var jobRecord = _jobRecordType.GetRelatedDataRecordFromJson(jobJson);
            // The new job opens in the browser before it is returned to the host.
            await ShowRecord(jobRecord).ConfigureAwait(false);

            return jobRecord;
        }

        private static Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }

            // Records for which GetPopUrl finds no URL throw rather than silently doing nothing.
            if (GetPopUrl(addinRecord) is { } url)
            {
                Platform.Current.OpenUrlInBrowser(url);
            }
            else
            {
                throw new NotSupportedException("Cannot determine url to show " + addinRecord.GetType().Name + " record with id " + addinRecord.Id);
            }

            return Task.CompletedTask;
        }

        private static string GetPopUrl(AddinRecord addinRecord)
        {
            // The URL depends on the record kind. For customer id "customers/c1&a1" it is base +
            // "/pro/customers/c1". Any other address book type (employees) uses
            // "/app/settings/{id}/personal-details". Related records use "/pro/{typeId}/{id}", and
            // addresses keep only the part after '/'. Null or empty ids and unknown record kinds
            // give null.
            return string.IsNullOrEmpty(addinRecord?.Id) ? null : addinRecord switch
                   {
                       AddressBookRecord addressBookRecord => addressBookRecord.Type is HousecallCustomerRecordType
                           ? HousecallProSettings.FrontEndBaseAddress + "/pro/" + addressBookRecord.Id.Split('&')[0]
                           : HousecallProSettings.FrontEndBaseAddress + "/app/settings/" + addressBookRecord.Id + "/personal-details",
                       RelatedDataRecord relatedDataRecord => HousecallProSettings.FrontEndBaseAddress + "/pro/" + relatedDataRecord.Type.Id + "/" +
                                                              (relatedDataRecord.Type is HousecallAddressRecordType
                                                                   ? relatedDataRecord.Id.Split('/')[1]
                                                                   : relatedDataRecord.Id),
                       _ => null
                   };
        }

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // An empty JObject turns into a blank record of the requested type for the host's
            // add-contact form.
            return (FindAddressBookRecordTypeById(typeId) as CrmRecordType).GetAddressBookRecordFromJson(new JObject());
        }

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
            {
                throw new ArgumentNullException(nameof(addressBookRecord));
            }

            // Only new records, which have no id yet, are accepted, because editing is declared
            // unsupported.
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
            {
                throw new NotSupportedException();
            }

            var addressBookRecordType = addressBookRecord.Type;
            var customer = addressBookRecordType as HousecallCustomerRecordType ?? throw new NotSupportedException("Only customers can be created.");

            // The record is validated before any request is sent.
            customer.EnsureRequiredFieldsAreSet(addressBookRecord);

            var addressBookRecordJson = customer.GetJsonFromAddressBookRecord(addressBookRecord);
            addressBookRecordJson = await Client.CreateCustomerAsync(addressBookRecordJson).ConfigureAwait(false);
            // The record is rebuilt from the server response, so the returned record carries the
            // id that was assigned.
            addressBookRecord = customer.GetAddressBookRecordFromJson(addressBookRecordJson);

            return addressBookRecord;
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        public bool SupportsDelta => false;

        public ICursor GetCursor(CursorParameters p)
        {
            return new HousecallProCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }

        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            // The record id becomes a list filter. "customers/c1&a1" gives "customer_id=c1", and
            // "employees/e1" gives "employee_ids=e1".
            var query = record.Id.Replace("customers/", "customer_id=").Split('&')[0].Replace("employees/", "employee_ids=");
            var records = new ConcurrentDictionary<string, RelatedDataRecord>();
            var maxRecords = offset + limit;
            // Each type fetches until it has offset + limit new records or reaches the last page,
            // with page size capped at 100. For offset 20 and limit 10 that means 30 records and
            // pages of 30.
            var pageLimit = Math.Min(maxRecords, 100);
            await Task.WhenAll(relatedDataTypes.Cast<HousecallRelatedRecordType>().Select(async rdt =>
            {
                var pageNum = 0;
                var recordsGot = 0;
                while (recordsGot < maxRecords)
                {
                    ListResult queryResult;
                    if (rdt is HousecallAddressRecordType)
                    {
                        var customerId = query.Replace("customer_id=", "");
                        // The pre-increment makes requests start at page 1.
                        queryResult = await Client.GetCustomerAddressesAsync(customerId, ++pageNum, pageLimit).ConfigureAwait(false);
                        foreach (var address in queryResult.Addresses ?? Enumerable.Empty<JObject>())
                        {
                            // Prefixing the customer id produces the "c1/a1" form that
                            // DoActivityAction and GetPopUrl split on '/'.
                            address["id"] = customerId + '/' + (string)address["id"];
                        }
                    }
                    else
                    {
                        queryResult = await Client.GetListAsync(rdt.Id, query, ++pageNum, pageLimit).ConfigureAwait(false);
                    }
                    var records2 = queryResult.GetRecords(rdt.Id);
                    for (var i = 0; i < records2.Length; i++)
                    {
                        var jsonRecord = records2[i];
                        var record2 = rdt.GetRelatedDataRecordFromJson(jsonRecord);
                        // The dictionary is shared by all types fetching concurrently. Duplicate
                        // ids are kept once and do not count toward recordsGot.
                        if (records.TryAdd(record2.Id, record2))
                        {
                            recordsGot++;
                        }
                    }

                    // This stops when the server reports that the current page is the last one,
                    // even if fewer records than requested arrived.
                    if (queryResult.TotalPages <= queryResult.Page)
                    {
                        break;
                    }
                }
            })).ConfigureAwait(false);
            // The merged records from all types are ordered by id before the offset and limit are
            // applied.
            return records.OrderBy(kvp => kvp.Key).Skip(offset).Take(limit).Select(kvp => kvp.Value).ToArray();
        }

        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            // Related search is not implemented here and always returns an empty array.
            return Task.FromResult(Array.Empty<AddinRecord>());
        }
    }
}
