/*
 * Connects the host's CRM add-in interfaces to an Autotask REST account. Contacts, companies and
 * resources are searched and fetched as address book records, new contacts and companies can be
 * created, calls become company notes, and records open in the browser. Load must run first,
 * because it reads the settings, builds the RestClient from them and picks the record types the
 * settings enable; every later call reads Settings, Client and those record type properties.
 * Record ids carry their own routing as "type:id" or, for contacts, "type:id:companyId", and
 * ParseRecordId splits them back wherever a call needs the type, the Autotask id or the contact's
 * company. Contact records are built without a company name, which SetCompanyNamesAsync or Get
 * fills in with batched company queries.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.Autotask.Rest;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Graphics;
using Company = CrmAddin.Autotask.Rest.Company;

namespace CrmAddin.Autotask
{
    /// <summary>
    /// The feature parameters allow contacts to be added but not edited, and allow activities to be
    /// created and records to be shown; Save below matches this by rejecting any record that
    /// already has an id.
    /// </summary>
    [CrmAddinDescription(Author = "JD", Description = AddinDescription)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = false, CanShowRecord = true)]
    public sealed class AutotaskAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature
    {
        private const string AddinDescription = "Autotask";
        public override string Description => AddinDescription;
        public bool SupportsDelta => true;

        /// <summary>
        /// Set by Load and read by nearly every method, so it stays null until Load has run.
        /// </summary>
        internal AutotaskSettings Settings { get; private set; }
        /// <summary>
        /// Record type instances are compared by reference throughout, so records must carry these
        /// exact objects for the type checks in Get, SetCompanyNamesAsync and CreatePhoneActivity
        /// to match.
        /// </summary>
        internal AddressBookRecordType CompanyRecordType { get; private set; }
        internal AddressBookRecordType ContactRecordType { get; private set; }
        internal AddressBookRecordType ResourceRecordType { get; private set; }
        /// <summary>
        /// Created in Load, then disposed and cleared in Unload; a method called after Unload finds
        /// it null.
        /// </summary>
        internal RestClient Client { get; private set; }

        public AutotaskAddin(string id) : base(id)
        {
        }

        #region CrmAddinBase
        public override ICrmConfiguration CreateConfiguration()
        {
            return new AutotaskConfig(this);
        }

        /// <summary>
        /// The order matters: the upgrade needs loaded settings, the client needs the credentials
        /// and entity list from the settings, and the record types are filtered by that same entity
        /// list.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);
            await InitializeClientAsync().ConfigureAwait(false);
            InitializeRecordTypes();
            Logger.Info("Loaded");
        }

        /// <summary>
        /// The HTTP client is built with the base class's logging handler, and the configured
        /// entity names are handed to the client. Only a 401 response becomes a message for the
        /// user; every other failure propagates unchanged.
        /// </summary>
        private async Task InitializeClientAsync()
        {
            try
            {
                Client = await RestClient.CreateClientAsync(HttpClientFactory.Default.CreateHttpClient(CreateLoggingHttpHandler),
                    Settings.Username, Settings.Secret, Settings.ImpersonateAs,
                    Settings.Entities.Select(ent => ent.Name)).ConfigureAwait(false);
            }
            catch (HttpResponseException e) when (HttpStatusCode.Unauthorized == e.StatusCode)
            {
                throw new UserFriendlyException(
                    "Either the user, secret, or integration code is incorrect or the user does not have the correct permissions.",
                    e);
            }
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // Without storage the add-in runs on default settings instead of loading any.
            if (null == storage) Settings = new AutotaskSettings();
            else Settings = await AutotaskSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        private async Task UpgradeSettingsAsync()
        {
            // Settings at version 1 or above are left alone; older ones are only stamped as
            // version 1 and saved, with no other change made here.
            if (1 <= Settings.Version) return;
            Logger.Info("Settings need to be upgraded, this may take a few seconds...");
            Settings.Version = 1;
            await Settings.Save().ConfigureAwait(false);
        }

        private void InitializeRecordTypes()
        {
            CompanyRecordType = new AddressBookRecordType(this, "Companies", "Company", true);
            ContactRecordType = new AddressBookRecordType(this, "Contacts", "Contact", true);
            ResourceRecordType = new AddressBookRecordType(this, "Resources", "Resource", false);
            AddressBookRecordType[] recordTypes = new AddressBookRecordType[]{CompanyRecordType, ContactRecordType,  ResourceRecordType};
            // RecordTypes keeps only the types whose Id ordinally matches a configured entity
            // name, so an entity missing from the settings is neither searched nor offered. For
            // example, if the only entity is named like ContactRecordType.Id, RecordTypes holds
            // just ContactRecordType.
            RecordTypes = recordTypes.Where(rt => Settings.Entities.Any(ent => rt.Id.Equals(ent.Name, StringComparison.Ordinal)));
        }

        public async Task<AddressBookRecord[]> Search(SearchParameters search)
        {
            // A null search gives an empty array. A search with an Id skips the text search and
            // returns at most the one record that the id names.
            if (null == search) return Array.Empty<AddressBookRecord>();
            if (!string.IsNullOrEmpty(search.Id)) return await SearchByIdAsync(search.Id).ConfigureAwait(false);

            // The enabled entities are searched in parallel. The merged hits are sorted by type id
            // and then by record id before Offset and Count are applied, so paging runs across the
            // combined list. For this reason each per-entity search must collect at least Offset +
            // Count matches: with Offset 20 and Count 10 each must deliver 30, since any one of
            // them might supply the whole page.
            var result = (await Task.WhenAll(StartSearchTasks(search)).ConfigureAwait(false))
                .SelectMany(abr => abr).OrderBy(abr => abr.Type.Id).ThenBy(abr => abr.Id).Skip(search.Offset)
                .Take(search.Count);

            // Contacts arrive without company names, and only the paged slice gets them filled in,
            // which limits the extra queries to the records actually returned.
            await SetCompanyNamesAsync(result).ConfigureAwait(false);

            return result.ToArray();
        }

        /// <summary>
        /// Company records in the same set already carry their names and are used first, keyed by
        /// their Autotask id. Only the company ids referenced by contacts that are still unknown go
        /// to GetCompanyNamesAsync. For example, a set with company 5 and contacts "…:7:5" and
        /// "…:8:9" queries only company 9.
        /// </summary>
        internal async Task SetCompanyNamesAsync(IEnumerable<AddressBookRecord> addressBookRecords)
        {
            // get the company names we already have to start with
            var companyNames = addressBookRecords.Where(abr => CompanyRecordType == abr.Type)
                .ToDictionary(abr => ParseRecordId(abr?.Id).recordId, abr => abr.CompanyName);

            // A contact's company id is the third part of its record id; a contact id without that
            // part parses to company 0.
            var queryIds = addressBookRecords.Where(abr => ContactRecordType == abr.Type)
                .Select(abr => ParseRecordId(abr?.Id).contactCompanyId).Distinct().Where(id => !companyNames.ContainsKey(id));

            // if we don't have all we need, start another query
            if (!queryIds.Any()) return;

            var completedTask = await GetCompanyNamesAsync(queryIds).ConfigureAwait(false);

            // cram the company names we got into the dictionary
            foreach (var id in completedTask.Keys) companyNames[id] = completedTask[id];

            // set the company names
            foreach (var abr in addressBookRecords.Where(abr => ContactRecordType == abr.Type))
            {
                // Contacts whose company was not found, because a batch failed or the id does not
                // exist, keep their CompanyName unchanged.
                if (0 < companyNames.Count && companyNames.ContainsKey(ParseRecordId(abr?.Id).contactCompanyId))
                    abr.CompanyName = companyNames[ParseRecordId(abr?.Id).contactCompanyId];
            }
        }

        internal async Task<IDictionary<long, string>> GetCompanyNamesAsync(IEnumerable<long> companyIds)
        {
            // The dictionary is concurrent because the batch tasks below add to it from parallel
            // threads. Only the Id and CompanyName fields are requested.
            ConcurrentDictionary<long, string> result = new ConcurrentDictionary<long, string>();
            if (companyIds == null || !companyIds.Any()) return result;

            // Pages(400) groups the ids, and each group becomes one IN-filter query plus any
            // follow-up pages.
            var pages = companyIds.Pages(400);
            Logger.Info($"Running {pages.Count()} additional queries for {companyIds.Count()} company ids");

            var tasks = new List<Task>();

            foreach (var batch in pages)
            {
                // The batches run concurrently on the thread pool. Each one follows NextPageUrl,
                // passing the same filter and field list, until the server reports no further
                // page.
                tasks.Add(Task.Run(async () =>
                {
                    try
                    {
                        var f = new InFilter<long>(true) {Field = "Id", Value = batch};
                        var fields = new[] {"Id", "CompanyName"};
                        var response = await Client.QueryCompaniesAsync(f, fields).ConfigureAwait(false);
                        while (true)
                        {
                            // TryAdd keeps the first name seen if an id comes back twice.
                            foreach (var item in response.Items) result.TryAdd(item.Id, item.CompanyName);
                            if (string.IsNullOrEmpty(response?.PageDetails?.NextPageUrl)) break;
                            response = await Client
                                .QueryMoreCompaniesAsync(response.PageDetails.NextPageUrl, f, fields)
                                .ConfigureAwait(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed batch is logged and dropped rather than failing the whole
                        // lookup, so callers get a partial map and must treat any id as possibly
                        // missing.
                        Logger.Exception(ex);
                        Logger.Warning("Exception while querying companies. Some company names may be missing");
                    }
                }));
            }
            
            await Task.WhenAll(tasks).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Starts one search task, without awaiting it, for each configured entity whose name
        /// matches a record type Id; entity names that match no type are skipped.
        /// </summary>
        private IEnumerable<Task<IEnumerable<AddressBookRecord>>> StartSearchTasks(SearchParameters search)
        {
            List<Task<IEnumerable<AddressBookRecord>>> searchTasks = new List<Task<IEnumerable<AddressBookRecord>>>();
            foreach (var entity in Settings.Entities)
            {
                if (entity.Name == CompanyRecordType.Id) searchTasks.Add(SearchCompanies(search));
                else if (entity.Name == ContactRecordType.Id) searchTasks.Add(SearchContacts(search));
                else if (entity.Name == ResourceRecordType.Id) searchTasks.Add(SearchResources(search));
            }
            return searchTasks;
        }

        private async Task<AddressBookRecord[]> SearchByIdAsync(string id)
        {
            // The company part of the id is not needed to fetch the record. The prefix selects the
            // type, and Get returns null when that type is none of the three.
            var (typeId, recordId, parentRecordId) = ParseRecordId(id);
            var abr = await Get(FindAddressBookRecordTypeById(typeId), recordId).ConfigureAwait(false);
            if (null != abr) return new[] { abr };
            return Array.Empty<AddressBookRecord>();
        }

        /// <summary>
        /// The paging pattern is shared with SearchContacts and SearchResources. The server filter
        /// comes from the search, and phone numbers are then checked on the client side. Further
        /// pages are read until enough matches exist or no NextPageUrl remains.
        /// </summary>
        private async Task<IEnumerable<AddressBookRecord>> SearchCompanies(SearchParameters search)
        {
            var f = Company.GetSearchFilter(search);
            List<AddressBookRecord> recs = new List<AddressBookRecord>();
            var response = await Client.QueryCompaniesAsync(f).ConfigureAwait(false);
            // Whole pages are added at a time, so the list can exceed Offset + Count. If Offset +
            // Count is 0, the first page is fetched but never added.
            while (recs.Count < (search.Offset + search.Count))
            {
                // The phone number filter runs after the server query, so a page can add fewer
                // records than it returned, and more pages may then be needed.
                recs.AddRange(response.Items.Select(comp => (GetCompanyAbr(comp))).Where(abr => abr.PhoneNumbersMatchSearchParameters(search)));
                if (string.IsNullOrEmpty(response?.PageDetails?.NextPageUrl)) break;
                response = await Client.QueryMoreCompaniesAsync(response.PageDetails.NextPageUrl, f).ConfigureAwait(false);
            }
            return recs;
        }

        private async Task<IEnumerable<AddressBookRecord>> SearchContacts(SearchParameters search)
        {
            var f = Contact.GetSearchFilter(search);
            var recs = new List<AddressBookRecord>();
            var queryResponse = await Client.QueryContactsAsync(f).ConfigureAwait(false);
            while (recs.Count < (search.Offset + search.Count))
            {
                // Contacts are built without a company name; Search fills in the names later for
                // the slice it returns.
                recs.AddRange(queryResponse.Items.Select(cont => (GetContactWithoutCompanyNameAbr(cont))).Where(abr => abr.PhoneNumbersMatchSearchParameters(search)));
                if (string.IsNullOrEmpty(queryResponse?.PageDetails?.NextPageUrl)) break;
                queryResponse = await Client.QueryMoreContactsAsync(queryResponse.PageDetails.NextPageUrl, f).ConfigureAwait( false);
            }
            return recs;
        }

        private async Task<IEnumerable<AddressBookRecord>> SearchResources(SearchParameters search)
        {
            var f = Resource.GetSearchFilter(search);
            var recs = new List<AddressBookRecord>();
            var response = await Client.QueryResourcesAsync(f).ConfigureAwait(false);
            while (recs.Count < (search.Offset + search.Count))
            {
                recs.AddRange(response.Items.Select(emp => (GetResourceAbr(emp))).Where(abr => abr.PhoneNumbersMatchSearchParameters(search)));
                if (string.IsNullOrEmpty(response?.PageDetails?.NextPageUrl)) break;
                response = await Client.QueryMoreResourcesAsync(response.PageDetails.NextPageUrl, f).ConfigureAwait(false);
            }
            return recs;
        }

        /// <summary>
        /// Fetches one record by its Autotask id. The type must be one of the three instances from
        /// Load, compared by reference; any other type gives null.
        /// </summary>
        public async Task<AddressBookRecord> Get(AddressBookRecordType recordType, long recordId)
        {
            if (ContactRecordType == recordType)
            {
                var contact = await GetContactAsync(recordId).ConfigureAwait(false);
                if (null == contact) return null;
                // The company id is read back from the freshly built record id, which embeds the
                // contact's CompanyID. One extra query then supplies the name, and if that query
                // fails the contact is returned without it.
                var companyId = ParseRecordId(contact?.Id).contactCompanyId;
                var names = await GetCompanyNamesAsync(new[] {companyId}).ConfigureAwait(false);
                if (names.TryGetValue(companyId, out var name)) contact.CompanyName = name;
                return contact;
            }

            if (CompanyRecordType == recordType) return await GetCompanyAsync(recordId).ConfigureAwait(false);
            return ResourceRecordType == recordType ? await GetResourceAsync(recordId).ConfigureAwait(false) : null;
        }

        private async Task<AddressBookRecord> GetCompanyAsync(long id)
        {
            // This is an equality filter on Id, so at most one item is expected, and an empty
            // result yields null.
            var f = new ComparisonFilter<long> { Field = "Id", Op = "eq", Value = id };
            var c = (await Client.QueryCompaniesAsync(f).ConfigureAwait(false)).Items?.FirstOrDefault();
            return null != c ? GetCompanyAbr(c) : null;
        }

        private async Task<AddressBookRecord> GetContactAsync(long id)
        {
            var f = new ComparisonFilter<long> { Field = "Id", Op = "eq", Value = id };
            var c = (await Client.QueryContactsAsync(f).ConfigureAwait(false)).Items?.FirstOrDefault();
            return null != c ? GetContactWithoutCompanyNameAbr(c) : null;
        }

        private async Task<AddressBookRecord> GetResourceAsync(long id)
        {
            var f = new ComparisonFilter<long> { Field = "Id", Op = "eq", Value = id };
            var c = (await Client.QueryResourcesAsync(f).ConfigureAwait(false)).Items?.FirstOrDefault();
            return null != c ? GetResourceAbr(c) : null;
        }

        internal AddressBookRecord GetCompanyAbr(Rest.Company company)
        {
            // The id is built as "<type id>:<company id>", the two-part form that ParseRecordId
            // reads back with a contact company id of 0.
            var abr = new AddressBookRecord(CompanyRecordType, $"{CompanyRecordType.Id}:{company.Id}",
                company.AddressBookFields.ToArray());
            // ContactType arrives as the numeric company type id and is replaced by the name the
            // client maps it to.
            var typeId = abr.GetValue<int>(FieldWellKnownName.ContactType);
            abr.SetValue(FieldWellKnownName.ContactType, Client.GetCompanyType(typeId));
            SetCountryNameAbrField(abr);
            return abr;
        }

        internal AddressBookRecord GetContactWithoutCompanyNameAbr(Contact contact)
        {
            // The contact's CompanyID is kept as a third id part, so company-name lookups and
            // phone notes need no extra fetch of the contact.
            var abr = new AddressBookRecord(ContactRecordType, $"{ContactRecordType.Id}:{contact.Id}:{contact.CompanyID}",
                contact.AddressBookFields.ToArray());
            SetCountryNameAbrField(abr);
            return abr;
        }

        internal AddressBookRecord GetResourceAbr(Resource resource)
        {
            // Resources keep their field values as delivered; no country or type conversion is
            // applied to them.
            return new AddressBookRecord(ResourceRecordType, $"{ResourceRecordType.Id}:{resource.Id}",
                resource.AddressBookFields.ToArray());
        }

        private void SetCountryNameAbrField(AddressBookRecord abr)
        {
            // The Country field holds a numeric id on arrival and is replaced by the client's
            // country name; GetCountryId maps the name back to an id when records are created.
            var countryId = abr.GetValue<long>(FieldWellKnownName.Country);
            abr.SetValue(FieldWellKnownName.Country, Client.GetCountryName(countryId));
        }

        /// <summary>
        /// Opens the record's Autotask page in the default browser. A record whose URL cannot be
        /// built raises NotSupportedException instead of doing nothing.
        /// </summary>
        public Task ShowRecord(AddinRecord addinRecord, bool showInEditMode = false)
        {
            if (addinRecord == null) throw new ArgumentNullException(nameof(addinRecord));
            var url = GetPopUrl(addinRecord, showInEditMode);
            if (string.IsNullOrEmpty(url)) throw new NotSupportedException("Cannot pop " + addinRecord?.GetType().Name + ' ' + addinRecord?.Id);
            Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns null instead of throwing, so GetActions can still build its actions; ShowRecord
        /// turns that null into an error.
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord, bool editMode)
        {
            try
            {
                var (typeId, recordId, parentRecordId) = ParseRecordId(addinRecord.Id);
                var type = addinRecord is AddressBookRecord abr ? abr.Type.Id : typeId;
                return Client.GetPopUrl(type, recordId, editMode);
            }
            catch (Exception ex)
            {
                Logger.Warning($"Cannot get pop url for record with id '{addinRecord?.Id}': {ex.Message}");
                return null;
            }

        }

        /// <summary>
        /// The action names built here must match the strings that DoAction and DoActivityAction
        /// compare against.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            List<AddinAction> actions = new List<AddinAction>();
            if (record != null)
            {
                if (record is AddressBookRecord abr)
                {
                    actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record, false))
                    {
                        DisplayText = $"Show {abr.Type.Name}",
                        ImageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + abr.Type.Name)
                    });

                    // Resources can be shown but get no edit-mode action.
                    if (!ResourceRecordType.Id.Equals(abr.Type.Id, StringComparison.Ordinal))
                    {
                        actions.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, GetPopUrl(record, true))
                        {
                            DisplayText = $"Show {abr.Type.Name} in edit mode",
                            ImageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + abr.Type.Name)
                        });
                    }

                    // The phone activity actions appear only for companies and contacts, and only
                    // when the client is impersonating and may create CompanyNote entities. They
                    // carry no URL because they run through DoActivityAction.
                    if (ResourceRecordType != abr.Type && Client.Impersonating && Client.CanCreate("CompanyNote"))
                    {
                        actions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null)
                        {
                            DisplayText = $"Create phone activity",
                            ImageSet = ImageSet.FromResourcesOfCallingAssembly("AutotaskNote")
                        });
                        actions.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, null)
                        {
                            DisplayText = $"Create and show phone activity",
                            ImageSet = ImageSet.FromResourcesOfCallingAssembly("AutotaskNote")
                        });
                    }
                }
                else if (record is ToDoRecord)
                {
                    actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record, false))
                    {
                        DisplayText = "Show Note",
                        ImageSet = ImageSet.FromResourcesOfCallingAssembly("AutotaskNote")
                    });
                    actions.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, GetPopUrl(record, true))
                    {
                        DisplayText = "Show Note in edit mode",
                        ImageSet = ImageSet.FromResourcesOfCallingAssembly("AutotaskNote")
                    });
                }
            }
            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Only the show actions are handled here. The phone activity actions need a call and
            // go to DoActivityAction; any other action throws.
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal)) return ShowRecord(addinAction.Record);
            if ("ShowRecordInEditMode".Equals(addinAction?.Action, StringComparison.Ordinal)) return ShowRecord(addinAction.Record, true);
            throw new NotSupportedException();
        }

        public Task<AddinRecord> DoActivityAction(AddinAction activityAction, ActivityObject activity)
        {
            var call = activity as CallActivityObject;
            // Both an address book record and a call activity are required; other activity kinds
            // throw.
            if (!(activityAction?.Record is AddressBookRecord record) || null == call)
                throw new NotSupportedException();

            // Each action name maps to a pair of flags: create only, create and then show, or
            // create and then show in edit mode.
            if ("CreatePhoneActivity".Equals(activityAction?.Action, StringComparison.Ordinal))
                return CreatePhoneActivity(record, call);
            if ("CreatePhoneActivityAndShow".Equals(activityAction?.Action, StringComparison.Ordinal))
                return CreatePhoneActivity(record, call, true);
            if ("CreatePhoneActivityAndEdit".Equals(activityAction?.Action, StringComparison.Ordinal))
                return CreatePhoneActivity(record, call, true, true);

            throw new NotSupportedException();
        }

        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call,
            bool showAfterCreate = false, bool showInEditMode = false)
        {
            var id = ParseRecordId(record?.Id);

            // Subject and description are cut to 128 and 32000 characters. Both are read directly,
            // so the call must supply them.
            var note = new CompanyNote
            {
                ActionType = 1,
                Name = call.Subject.Substring(0, Math.Min(128, call.Subject.Length)),
                Note = call.Description.Substring(0, Math.Min(32000, call.Description.Length)),
                StartDateTime = call.Start,
                EndDateTime = call.Start + call.Duration
            };

            // A company note is tied only to the company; a contact note is tied to both the
            // contact and its company.
            if (CompanyRecordType == record.Type)
            {
                note.CompanyID = id.recordId;
            }
            else
            {
                note.ContactID = id.recordId;
                note.CompanyID = id.contactCompanyId;
                // A contact id without a company part parses to 0, so the contact is fetched again
                // to get its CompanyID. If there is still none, the note cannot be created.
                if (0 == note.CompanyID)
                {
                    id = ParseRecordId((await GetContactAsync(id.recordId).ConfigureAwait(true))?.Id);
                    note.CompanyID = id.contactCompanyId;
                    if (0 == note.CompanyID)
                        throw new ArgumentException("Cannot create a phone activity without a company id.");
                }
            }

            var newNoteId = await Client.CreateCompanyNoteAsync(note).ConfigureAwait(false);

            var newRecord = new ToDoRecord(this, $"ToDo:{newNoteId}");

            // Showing happens only after the note exists, so a failure while showing still leaves
            // the created note in place.
            if (showAfterCreate) await ShowRecord(newRecord, showInEditMode).ConfigureAwait(false);
            return newRecord;
        }

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // Only contacts and companies can be created. The null id marks the record as new for
            // Save.
            if (typeId == ContactRecordType.Id) return new AddressBookRecord(ContactRecordType, null, new Contact().AddressBookFields.ToArray());
            if (typeId == CompanyRecordType.Id) return new AddressBookRecord(CompanyRecordType, null, new Rest.Company().AddressBookFields.ToArray());
            throw new NotSupportedException("Creating " + typeId + " records is not supported");
        }

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            // Only new records are accepted. The created record is re-read with Get, so the caller
            // receives the server's values, the composed id and the resolved names.
            if (addressBookRecord == null) throw new ArgumentNullException(nameof(addressBookRecord));
            if (!string.IsNullOrEmpty(addressBookRecord.Id)) throw new NotSupportedException("Existing records cannot be modified");
            var newRecordId = await CreateNewRecordAsync(addressBookRecord).ConfigureAwait(false);
            return await Get(addressBookRecord.Type, newRecordId).ConfigureAwait(false);
        }

        private async Task<long> CreateNewRecordAsync(AddressBookRecord addressBookRecord)
        {
            // The create permission is checked against the type's Name, not its Id.
            if (!Client.CanCreate(addressBookRecord.Type.Name))
                throw new UnauthorizedAccessException("User does not have access to create these records");

            long newRecordId;
            if (ContactRecordType == addressBookRecord.Type)
            {
                // Contacts must belong to a company. An existing company is looked up by name;
                // otherwise a placeholder company is created with phone "?", the client's default
                // type and the name cut to 100 characters.
                if (string.IsNullOrEmpty(addressBookRecord.CompanyName)) throw new ArgumentException("Company name required");
                var contact = GetContactFromAbr(addressBookRecord);
                var companyId = await Client.FindCompanyIdAsync(addressBookRecord.CompanyName).ConfigureAwait(false);
                if (companyId == null)
                {
                    companyId = await Client.CreateCompanyAsync(new Company
                    {
                        CompanyName = addressBookRecord.CompanyName.Left(100),
                        Phone = "?",
                        CompanyType = Client.DefaultCompanyTypeId
                    }).ConfigureAwait(false);
                }
                // companyId has a value on both paths, and GetValueOrDefault only unwraps the
                // nullable.
                contact.CompanyID = companyId.GetValueOrDefault();
                newRecordId = await Client.CreateContactForCompanyAsync(contact).ConfigureAwait(false);
            }
            else if (CompanyRecordType == addressBookRecord.Type)
            {
                newRecordId = await Client.CreateCompanyAsync(GetCompanyFromAbr(addressBookRecord)).ConfigureAwait(false);
            }
            else
            {
                throw new ArgumentException("Record type not supported", nameof(addressBookRecord));
            }

            return newRecordId;
        }

        private Contact GetContactFromAbr(AddressBookRecord record)
        {
            // The name is split at the last space, so "Mary Ann Smith" gives first name "Mary Ann"
            // and last name "Smith". A single word gets a "?" first name: "Cher" becomes "? Cher"
            // and splits into "?" and "Cher", which also rewrites ContactName on the passed
            // record. Both parts are capped at 50 characters.
            if (-1 == record.ContactName.IndexOf(' ')) record.ContactName = "? " + record.ContactName;
            var sep = record.ContactName.LastIndexOf(' ') + 1;
            var contact = new Contact
            {
                FirstName = record.ContactName.Substring(0, Math.Min(50, sep - 1)),
                LastName = record.ContactName.Substring(sep, Math.Min(50, record.ContactName.Length - sep)),
                AddressLine1 = record.Street?.Left(128),
                AddressLine = record.GetValue<string>(Contact.Street2Descriptor)?.Left(128),
                City = record.City?.Left(32),
                State = record.State?.Left(40),
                ZipCode = record.PostalCode?.Left(16),
                Phone = record.GetValue<string>(AddressBookFieldDescriptor.Phone)?.Left(25),
                AlternatePhone = record.GetValue<string>(Contact.AlternatePhoneDescriptor)?.Left(32),
                MobilePhone = record.GetValue<string>(Contact.MobilePhoneDescriptor)?.Left(25),
                FaxNumber = record.GetValue<string>(Contact.FaxDescriptor)?.Left(25),
                Title = record.GetValue<string>(AddressBookFieldDescriptor.JobTitle)?.Left(50),
                EmailAddress = record.Email?.Left(254),
                Note = record.Notes?.Left(50),
                FacebookUrl = record.GetValue<string>(Contact.FacebookDescriptor)?.Left(200),
                TwitterUrl = record.GetValue<string>(Contact.TwitterDescriptor)?.Left(200),
                LinkedInUrl = record.GetValue<string>(Contact.LinkedInDescriptor)?.Left(200)
            };
            // The country name is mapped back to the numeric id that Autotask stores.
            contact.CountryID = Client.GetCountryId(record.Country);
            contact.IsActive = 1;
            return contact;
        }

        private Company GetCompanyFromAbr(AddressBookRecord addressBookRecord)
        {
            // An empty name or phone becomes a "?" placeholder, so the company always has a value
            // in both.
            string companyName = string.IsNullOrEmpty(addressBookRecord?.CompanyName) ? "?" : addressBookRecord.CompanyName;
            string phone = addressBookRecord?.GetValue<string>(AddressBookFieldDescriptor.Phone);
            if (string.IsNullOrEmpty(phone)) phone = "?";

            var company = new Company
            {
                CompanyName = companyName,
                Address1 = addressBookRecord.Street,
                Address2 = addressBookRecord.GetValue<string>(Company.Street2Descriptor),
                AlternatePhone1 = addressBookRecord.GetValue<string>(Company.AlternatePhone1Descriptor),
                AlternatePhone2 = addressBookRecord.GetValue<string>(Company.AlternatePhone2Descriptor),
                WebAddress = addressBookRecord.Website,
                City = addressBookRecord.City,
                CompanyType = Client.ParseCompanyTypeOrDefault(addressBookRecord.ContactType),
                CountryID = Client.GetCountryId(addressBookRecord.Country),
                Fax = addressBookRecord.GetValue<string>(Company.FaxDescriptor),
                Phone = phone,
                PostalCode = addressBookRecord.PostalCode,
                State = addressBookRecord.State
            };

            // The length caps are applied once, after the company is built, whatever each value's
            // source. For example, a 12-character postal code keeps only 10 characters.
            company.Address1 = company.Address1?.Left(128);
            company.Address2 = company.Address2?.Left(128);
            company.AlternatePhone1 = company.AlternatePhone1?.Left(25);
            company.AlternatePhone2 = company.AlternatePhone2?.Left(25);
            company.City = company.City?.Left(30);
            company.CompanyName = company.CompanyName?.Left(100);
            company.Fax = company.Fax?.Left(25);
            company.Phone = company.Phone?.Left(25);
            company.PostalCode = company.PostalCode?.Left(10);
            company.State = company.State?.Left(40);
            company.WebAddress = company.WebAddress?.Left(255);

            return company;
        }

        /// <summary>
        /// The id is split into at most three parts, so anything after the second colon stays in
        /// the third. "Company:42" gives (Company, 42, 0), and "Contact:7:42" gives (Contact, 7,
        /// 42). A non-numeric second or third part throws ArgumentException.
        /// </summary>
        private static (string typeId, long recordId, long contactCompanyId) ParseRecordId(string id)
        {
            if (string.IsNullOrEmpty(id)) throw new ArgumentException("Record id is missing.", nameof(id));

            var parameters = id.Split(new[] { ':' }, 3);
            if (!long.TryParse(parameters[1], out var recordId)) throw new ArgumentException("Record id is invalid.", nameof(id));

            if (2 == parameters.Length) return (parameters[0], recordId, 0);
            if (!long.TryParse(parameters[2], out var parentRecordId)) throw new ArgumentException("Record id is invalid.", nameof(id));
            return (parameters[0], recordId, parentRecordId);
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            // Deleting is not offered, and every call throws.
            throw new NotSupportedException();
        }

        public ICursor GetCursor(CursorParameters p)
        {
            return new AutotaskCursor(this, p);
        }

        public override Task Unload()
        {
            // The client is disposed and cleared, so a later Load builds a new one.
            Client?.Dispose();
            Client = null;
            return Task.CompletedTask;
        }
        #endregion //CrmAddinBase
    }
}
// ReSharper restore NonLocalizedString
