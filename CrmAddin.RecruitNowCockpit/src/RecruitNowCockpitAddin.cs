/*
 * Connects the CRM host to a RecruitNow Cockpit REST API for search, sync, record pop-ups,
 * related-data listing, new-record creation and logging of phone calls as contact moments. Load
 * must run first: it reads the stored settings, builds the API client, then resolves the owner,
 * department and note categories from data the client has fetched, and only then builds the record
 * types that the other members rely on. Search and related-data queries fan out over the record
 * types concurrently and merge the results before paging. The record ID's last path segment and
 * each type's PopPath make up every browser URL.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.RecruitNowCockpit.Api;
using IXRIRIX.AddinHost;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.RecruitNowCockpit
{
    [CrmAddinDescription(Author = "Addin Developer", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = false, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class RecruitNowCockpitAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature, IRelatedDataFeature
    {
        /// <summary>
        /// Keyed by record type ID ("Companies", "CompanyContacts", "Candidates"); filled by
        /// InitializeNewContactMomentCategories and read by CreatePhoneActivity.
        /// </summary>
        private Dictionary<String, CreateContactMomentCategory> _newContactMomentCategories;
        private const String AddinDescription = "RecruitNow Cockpit";
        /// <summary>
        /// Static, so one image cache is shared by every add-in instance.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        public override String Description => AddinDescription;
        internal RecruitNowCockpitSettings Settings { get; private set; }
        internal RncApiClient Client { get; private set; }
        internal IAddinHost Host { get; }
        internal CockpitOwner OwnerOfNewRecords { get; private set; }
        /// <summary>
        /// Looks up a resource named "RecruitNowCockpit" plus the key and falls back to the generic
        /// add-in image when the set has no images. A null lookup result makes the comparison not
        /// equal to false, so null is cached as it is.
        /// </summary>
        internal static ImageSet GetImage(String type) => _cachedImages.GetOrAdd(type, key =>
        {
            var image = ImageSet.FromResourcesOfCallingAssembly("RecruitNowCockpit" + key);
            if (image?.Images?.Any() == false)
                image = ImageSet.FromResourcesOfCallingAssembly(nameof(RecruitNowCockpitAddin));
            return image;
        });

        public RecruitNowCockpitAddin(String id, IAddinHost host) : base(id)
        {
            Host = host;
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new RncConfig(this);
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            // Settings must come first, since the client, owner and category lookups below all
            // read them.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);
            // An empty EnabledRecordTypeNames array makes the client use all supported type names,
            // and RecordTypes below uses all supported type names in that case as well.
            Client = await CreateApiClientAsync(RecruitNowCockpitSettings.GetApiUri(Settings.Url), Settings.ApiKey, Settings.EnabledRecordTypeNames).ConfigureAwait(false);
            // Names match case-insensitively against the users and departments the client loaded;
            // no match leaves that ID null.
            OwnerOfNewRecords = new CockpitOwner { UserId = Client.Users.FirstOrDefault(u => u.Name.Equals(Settings.OwnerName, StringComparison.OrdinalIgnoreCase))?.Id, DepartmentId = Client.Departments.FirstOrDefault(d => d.Name.Equals(Settings.DepartmentName, StringComparison.OrdinalIgnoreCase))?.Id };
            InitializeNewContactMomentCategories(Client.ContactMomentCategories);
            // "Contacts" maps to the company contact type; any other unknown name becomes null and
            // is filtered out.
            RecordTypes = (Settings.EnabledRecordTypeNames.Length > 0 ? Settings.EnabledRecordTypeNames : SupportedRecordTypeNames).Select(etn =>
            {
                if (etn.Equals("Contacts", StringComparison.OrdinalIgnoreCase))
                    return (RncRecordType)new RncCompanyContactRecordType(this);
                if (etn.Equals("Companies", StringComparison.OrdinalIgnoreCase))
                    return new RncCompanyRecordType(this);
                if (etn.Equals("Candidates", StringComparison.OrdinalIgnoreCase))
                    return new RncCandidateRecordType(this);
                return null;
            }).Where(rt => rt != null);
        }

        /// <summary>
        /// Categories are looked up under the API's type keys but stored under the record type IDs,
        /// so "Contacts" becomes "CompanyContacts". A missing category leaves both Id and
        /// SubCategoryId null, and sub-categories are searched only within the matched category.
        /// </summary>
        internal void InitializeNewContactMomentCategories(IReadOnlyDictionary<String, ContactMomentCategory[]> allCategories)
        {
            ContactMomentCategory GetCategory(String recordType, String name)
                => allCategories.TryGetValue(recordType, out var categories) ? categories?.FirstOrDefault(cat => cat.Name.Equals(name, StringComparison.OrdinalIgnoreCase)) : null;
            String GetSubCategoryId(ContactMomentCategory cat, String name)
                => cat?.SubCategories?.FirstOrDefault(sub => sub.Name.Equals(name, StringComparison.OrdinalIgnoreCase))?.Id;

            _newContactMomentCategories = new Dictionary<string, CreateContactMomentCategory>();

            var cat = GetCategory("Companies", Settings.CompanyNoteCategoryName);
            _newContactMomentCategories["Companies"] = new CreateContactMomentCategory { Id = cat?.Id, SubCategoryId = GetSubCategoryId(cat, Settings.CompanyNoteSubCategoryName) };

            cat = GetCategory("Contacts", Settings.ContactNoteCategoryName);
            _newContactMomentCategories["CompanyContacts"] = new CreateContactMomentCategory { Id = cat?.Id, SubCategoryId = GetSubCategoryId(cat, Settings.ContactNoteSubCategoryName) };

            cat = GetCategory("Candidates", Settings.CandidateNoteCategoryName);
            _newContactMomentCategories["Candidates"] = new CreateContactMomentCategory { Id = cat?.Id, SubCategoryId = GetSubCategoryId(cat, Settings.CandidateNoteSubCategoryName) };
        }

        internal async Task<RncApiClient> CreateApiClientAsync(Uri apiUri, String apiKey, params String[] typeNames)
        {
            // The logging handler wraps the factory's inner handler, so every API request goes
            // through it.
            var http = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
            http.DefaultRequestHeaders.Add("X-Api-Key", apiKey);
            // The base URI ends in a slash (see GetApiUri), so relative request paths land under
            // it and do not replace its last segment.
            http.BaseAddress = apiUri;
            return await RncApiClient.CreateAsync(http, typeNames.Length > 0 ? typeNames : SupportedRecordTypeNames).ConfigureAwait(false);
        }

        internal static String[] SupportedRecordTypeNames { get; } = new[] { "Candidates", "Companies", "Contacts" };

        /// <summary>
        /// Without storage the settings use their defaults and have no storage to save to.
        /// </summary>
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
                Settings = new RecruitNowCockpitSettings();
            else
                Settings = await RecruitNowCockpitSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        private async Task UpgradeSettingsAsync()
        {
            // Runs only when the stored version is older than CurrentVersion; it stamps the new
            // version and saves it so the upgrade is not repeated.
            if (RecruitNowCockpitSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = 1;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        #region ISearchFeature implementation

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null)
                return Array.Empty<AddressBookRecord>();

            // Every record type is searched at once; the results are joined in record-type order,
            // and Offset/Count apply to the joined list. For example, results of 3 and 4 records
            // with Offset 2 and Count 3 return items 3 to 5 of the 7.
            var records = (await Task.WhenAll(RecordTypes.Select(
                rt => (rt as CrmRecordType).SearchAsync(searchParameters)))
                .ConfigureAwait(false)).SelectMany(rec => rec).Skip(searchParameters.Offset).Take(searchParameters.Count);

            return records.ToArray();
        }

        #endregion

        #region IActionFeature implementation

        /// <summary>
        /// Address book records get actions according to their type's Supports flags. Related-data
        /// records always get a show action and an edit-mode action with the record's own icon. A
        /// null record or a non-CRM type yields an empty array.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            if (record != null)
            {
                if (record is AddressBookRecord addressBookRecord)
                {
                    if (!(addressBookRecord.Type is CrmRecordType type))
                    {
                        return actions.ToArray();
                    }

                    if (type.SupportsShowRecord)
                    {
                        actions.Add(new AddinAction(record, AddinAction.CommonActions.ShowRecord, AddinActionKind.Default, GetPopUrl(record))
                        {
                            DisplayText = $"Show {type.Name}",
                            ImageSet = GetImage(type.Name),
                        });
                    }

                    if (type.SupportsShowRecordInEditMode)
                    {
                        actions.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, GetPopUrl(record, true))
                        {
                            DisplayText = $"Show {type.Name} in edit mode",
                            ImageSet = GetImage(type.Name),
                        });
                    }

                    if (type.SupportsCreatePhoneActivity)
                    {
                        actions.Add(new AddinAction(record, AddinAction.CommonActions.CreatePhoneActivity, AddinActionKind.CallAction, null)
                        {
                            DisplayText = "Create phone activity",
                            ImageSet = GetImage("Call"),
                        });
                    }
                }
                else if (record is RelatedDataRecord relDataRecord)
                {
                    actions.Add(new AddinAction(record, AddinAction.CommonActions.ShowRecord, AddinActionKind.Default, GetPopUrl(record))
                    {
                        DisplayText = "Show " + relDataRecord.Type.Name,
                        ImageSet = relDataRecord.Icon,
                    });
                    actions.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, GetPopUrl(record, true))
                    {
                        DisplayText = "Show " + relDataRecord.Type.Name + " in edit mode",
                        ImageSet = relDataRecord.Icon,
                    });
                }
            }
            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Both show actions share the "ShowRecord" prefix; edit mode is chosen only for the
            // exact "ShowRecordInEditMode" name.
            if (addinAction?.Action?.StartsWith("ShowRecord") == true)
                return ShowRecord(addinAction.Record, addinAction.Action == "ShowRecordInEditMode");
            throw new NotImplementedException();
        }

        private Task ShowRecord(AddinRecord addinRecord, bool editMode)
        {
            if (addinRecord == null) throw new ArgumentNullException(nameof(addinRecord));

            var url = GetPopUrl(addinRecord, editMode);

            // GetPopUrl returns null for a missing ID or an unrecognised record type, which is
            // reported here instead of opening a blank URL.
            if (url == null) throw new NotSupportedException("Cannot determine url to show " + addinRecord.GetType().Name + " record with id " + addinRecord.Id);

            Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds base URL with a trailing slash, then PopPath, then "edit/" when asked, then the
        /// ID's last path segment. For example, an ID "x/42" in edit mode becomes
        /// ".../{PopPath}/edit/42".
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord, bool editMode = false)
        {
            if (addinRecord?.Id == null)
                return null;
            if (addinRecord is AddressBookRecord record)
            {
                if (record.Type is RncRecordType type)
                    return $"{Settings.Url.AddSuffix("/", StringComparison.OrdinalIgnoreCase)}{type.PopPath}/{(editMode ? "edit/" : "")}{record.Id.Split('/').Last()}";
            }
            else if (addinRecord is RelatedDataRecord relDataRecord)
            {
                if (relDataRecord.Type is RncRelatedRecordType type)
                    return $"{Settings.Url.AddSuffix("/", StringComparison.OrdinalIgnoreCase)}{type.PopPath}/{(editMode ? "edit/" : "")}{relDataRecord.Id.Split('/').Last()}";
            }
            return null;
        }
        #endregion

        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // Both conditions must hold; the pattern variables bound here are used below.
            if (!(call is CallActivityObject callActivity && addinAction?.Record is AddressBookRecord addressBookRecord))
                throw new NotSupportedException();

            if ("CreatePhoneActivity".Equals(addinAction?.Action, StringComparison.Ordinal))
                return CreatePhoneActivity(addressBookRecord, callActivity);
            throw new NotSupportedException();
        }

        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call)
        {
            var moment = new CockpitContactMoment
            {
                TimeOfContact = call.Start,
                Remarks = call.Description.Replace("\r\n", "<br/>\r\n"),
                Category = _newContactMomentCategories[record.Type.Id],
                Owner = OwnerOfNewRecords,
            };
            var newMoment = await Client.CreateContactMomentAsync(record.Id, moment).ConfigureAwait(false);
            // Only the new contact moment's ID is used to build the returned record.
            return new ContactMomentRecord(this, newMoment.Id);
        }

        public AddressBookRecord CreateEmptyRecord(String typeId)
        {
            // Creates a blank record of the given type from an empty JSON object.
            var type = FindAddressBookRecordTypeById(typeId) as CrmRecordType;
            return type.GetAddressBookRecordFromJson(new Newtonsoft.Json.Linq.JObject());
        }

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null) throw new ArgumentNullException(nameof(addressBookRecord));

            // Only new records, which have no ID yet, can be saved; updates are rejected.
            if (!String.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException();

            var recType = addressBookRecord.Type as RncRecordType;
            // Required fields are checked before anything is sent to the API.
            recType.EnsureRequiredFieldsAreSet(addressBookRecord);
            return await recType.CreateRecordAsync(addressBookRecord).ConfigureAwait(false);
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        #region ICursorFeature implementation

        public bool SupportsDelta => true;

        public ICursor GetCursor(CursorParameters p)
        {
            // A null parameter object throws before a cursor is created.
            return new RncCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }

        #endregion


        #region IRelatedDataFeature implementation

        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            // A concurrent bag, because the per-type tasks below add to it at the same time.
            var records = new ConcurrentBag<RelatedDataRecord>();
            var maxRecords = offset + limit;
            // Each type fetches offset + limit records in pages of at most 50. For example, offset
            // 10 and limit 20 give maxRecords 30 and pageLimit 30.
            var pageLimit = Math.Min(maxRecords, 50);
            var tasks = relatedDataTypes.Cast<RncRelatedRecordType>().Select(async rdt =>
            {
                var recordsGot = 0;
                while (recordsGot < maxRecords)
                {
                    // The search path is the parent record ID followed by the related type's ID,
                    // and recordsGot is the skip count for the next page.
                    var results = await Client.SearchAsync(record.Id + rdt.Id, null, recordsGot, pageLimit).ConfigureAwait(false);
                    foreach (var result in results.Results)
                    {
                        records.Add(rdt.GetRelatedDataRecordFromJson(Newtonsoft.Json.Linq.JObject.FromObject(result)));
                    }
                    recordsGot += results.ResultCount;
                    // Stops early once the server says nothing is left after this page.
                    if (results.TotalResults <= (results.ResultCount + results.SkippedResults))
                        break;
                }
            });
            await Task.WhenAll(tasks).ConfigureAwait(false);
            // Sorting by type ID and then record ID gives a fixed order whatever order the tasks
            // finished in, so offset and limit give consistent pages.
            return records.OrderBy(rdr => rdr.Type.Id).ThenBy(rdr => rdr.Id).Skip(offset).Take(limit).ToArray();
        }

        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            return Task.FromResult(Array.Empty<AddinRecord>());
        }
        #endregion

    }
}
