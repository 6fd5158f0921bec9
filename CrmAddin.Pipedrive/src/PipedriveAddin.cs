/*
 * Connects the host's address-book and CRM framework to the Pipedrive REST API, exposing Pipedrive
 * persons as searchable, creatable contact records with activities, deals, files, leads and notes
 * as related data. Load must run first: it reads and upgrades the stored settings, builds the HTTP
 * client, and asks the API for the current user, whose company domain and user id every browser
 * link later depends on. Searches, person creation and phone-activity logging go through the
 * generic Get and Post helpers. GetActions decides which actions a record offers, and DoAction,
 * DoActivityAction and ShowRecord carry them out by opening web-app URLs built in GetPopUrl or by
 * posting new activities.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Resources;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Pipedrive
{
    [CrmAddinDescription(Author = "Jane Doe", Description = "Pipedrive")]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    public sealed partial class PipedriveAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature, IRelatedDataFeature
    {
        private const string AddinDescription = "Pipedrive";
        /// <summary>
        /// Shared by all instances and holds the person field mapping, the search logic and the
        /// capability flags that GetActions consults.
        /// </summary>
        private static readonly Api.PersonEntityType _personEntityType = new Api.PersonEntityType();
        /// <summary>
        /// Keyed by the image type name so each icon set is read from the assembly resources once
        /// per process and then reused by every instance.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        /// <summary>
        /// Created in InitializeClientAsync during Load and disposed in Unload, so the request
        /// helpers and photo downloads fail if they are called before Load.
        /// </summary>
        private HttpClient _httpClient;
        /// <summary>
        /// Subdomain returned by the users/me call in Load, used as the host prefix of every URL
        /// that GetPopUrl builds.
        /// </summary>
        private string _companyDomain;
        /// <summary>
        /// Id of the user whose key the client uses, taken from users/me, and placed in call-record
        /// links so the activity list opens filtered to that user.
        /// </summary>
        private int _myUserId;

        /// <summary>
        /// With GetOrAdd the factory can run more than once for the same key under concurrent first
        /// use, but only one result is stored and returned to all callers.
        /// </summary>
        internal static ImageSet GetImage(string type) => _cachedImages.GetOrAdd(
            type,
            key =>
            {
                // Resources are looked up as the description plus the type, so type "Call" looks
                // for "PipedriveCall".
                var imageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
                if (imageSet == null || imageSet.Images?.Any() != true)
                {
                    // A missing or empty image set falls back to the generic add-in icon, so
                    // callers get that icon instead of an empty set.
                    imageSet = ImageSet.FromResourcesOfCallingAssembly("PipedriveAddin");
                }
                return imageSet;
            });

        public override string Description => AddinDescription;
        public bool SupportsDelta => false;

        /// <summary>
        /// Set by Load from storage, or to defaults when no storage is given, and read by the
        /// upgrade step and by the request code.
        /// </summary>
        internal PipedriveSettings Settings { get; private set; }

        public PipedriveAddin(string id)
            : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new PipedriveConfig(this);
        }

        /// <summary>
        /// A null storage yields a default settings object, so Load also works without persisted
        /// configuration.
        /// </summary>
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                Settings = new PipedriveSettings();
            }
            else
            {
                Settings = await PipedriveSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Upgrade available settings.
        /// ATTENTION: Only use one 'if' per version. Otherwise it will break the logic if the user skips one version because
        /// the version number will be incrementet several times (because more than one 'if' matches)!
        /// </summary>
        private async Task UpgradeSettingsAsync()
        {
            if (1 > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = 1;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Initialize the control addin
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            // Order matters: the upgrade step reads and writes Settings, and the client set up
            // next needs the settings in place before its first request.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);
            // Performs a live request, so a network or authentication failure here makes Load fail
            // before RecordTypes are assigned.
            await InitializeClientAsync().ConfigureAwait(false);

            // Exposes a single record type, the person, with its create support taken from the
            // entity type and the related-data types built below.
            RecordTypes = new[]
            {
                new AddressBookRecordType(
                    this,
                    _personEntityType.ApiResource,
                    _personEntityType.SingularName,
                    _personEntityType.SupportsCreate,
                    false,
                    BuildRelatedDataTypes(),
                    false)
            };
        }

        /// <summary>
        /// The order of this array is the order in which GetRelatedData pulls related records, so
        /// earlier types fill a page before later ones.
        /// </summary>
        private RelatedDataRecordType[] BuildRelatedDataTypes()
        {
            var types = new RelatedDataRecordType[]
            {
                    new Api.PipedriveActivitiesRecordType(this),
                    new Api.PipedriveDealsRecordType(this),
                    new Api.PipedriveFilesRecordType(this),
                    new Api.PipedriveLeadsRecordType(this),
                    new Api.PipedriveNotesRecordType(this),
            };
            return types;
        }

        private async Task InitializeClientAsync()
        {
            // The factory is passed a wrapper that adds the logging handler around the inner
            // handler, so requests and responses go through the add-in's logging.
            _httpClient = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
            _httpClient.BaseAddress = new Uri("https://api.pipedrive.com/v1/");
            // The current-user response supplies the company domain and user id; if Data is null
            // the following lines throw and Load fails.
            var response = await Get<Api.User>("users/me").ConfigureAwait(false);
            _companyDomain = response.Data.CompanyDomain;
            _myUserId = response.Data.Id;
        }

        /// <summary>
        /// Any failure is logged and becomes a null photo, so one broken image URL does not fail
        /// the whole search.
        /// </summary>
        internal async Task<RawImage> DownloadPhotoAsync(string photoUrl)
        {
            try
            {
                return new RawImage(await _httpClient.GetByteArrayAsync(photoUrl).ConfigureAwait(false));
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                return null;
            }
        }

        /// <summary>
        /// GET requests go through the same Send path as POST, with the default value of T standing
        /// in for the body.
        /// </summary>
        internal Task<Api.ApiResponse<T>> Get<T>(string resource, NameValueCollection query = null)
            where T : class
        {
            return Send<T>(HttpMethod.Get, resource, default(T), query);
        }

        /// <summary>
        /// The body type T is also the response type, so posting an Api.Organization returns an
        /// ApiResponse of Api.Organization.
        /// </summary>
        internal Task<Api.ApiResponse<T>> Post<T>(string resource, T body, NameValueCollection query = null)
            where T : class
        {
            return Send<T>(HttpMethod.Post, resource, body, query);
        }

        /// <summary>
        /// Frees all resources used by the control addin.
        /// </summary>
        public override Task Unload()
        {
            // The null check lets Unload run even when Load failed before the client was created.
            _httpClient?.Dispose();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Image fields may hold a pending Task of RawImage instead of a picture; each one is
        /// awaited and its result, possibly null, replaces the task in the field.
        /// </summary>
        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
            {
                if (field.Value is Task<RawImage> task)
                {
                    var photo = await task.ConfigureAwait(false);
                    field.Value = photo;
                }
            }
        }

        /// <summary>
        /// All person-to-record conversion goes through the shared entity type so search, create
        /// and save produce records with the same fields.
        /// </summary>
        internal AddressBookRecord CreateAbr(CrmEntity person)
            => _personEntityType.CreateAbrFromEntity(this, person);

        /// <summary>
        /// Retrieves a collection of AddressBookRecords filled with the AddressBookFields compliant to the SearchParameters passed as parameter.
        /// SearchParameters can provide certain search parameters and filter information, which is transmitted to Addin to retrieve a
        /// collection of AddressBookRecords with the AdressBookFields included.
        /// </summary>
        /// <param name="searchParameters">Search parameters array</param>
        /// <returns>Collection of AddressBookRecords</returns>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            // A null search returns an empty result instead of throwing.
            if (searchParameters == null)
            {
                return Array.Empty<AddressBookRecord>();
            }

            // The full result of the entity-type search comes back first and paging is applied
            // locally afterwards.
            var persons = await _personEntityType.SearchAsync(this, searchParameters).ConfigureAwait(false);

            // Records are sorted by Id as strings before paging, so with Offset 20 and Count 10
            // the result is positions 21 to 30 of that order, and "10" sorts before "9".
            var records = persons
                .Select(e => CreateAbr(e))
                .OrderBy(abr => abr.Id)
                .Skip(searchParameters.Offset)
                .Take(searchParameters.Count)
                .ToArray();

            // Photos are only awaited when the caller asked for them; otherwise image fields may
            // still hold pending tasks.
            if (searchParameters.WithPictures)
            {
                // no need for the awaiting task to join our context

                await Task.WhenAll(records.Select(abr => 
                {
                    // This catch only sees exceptions thrown while starting AwaitPhotosAsync; a
                    // fault inside the returned task reaches Task.WhenAll.
                    try
                    {
                        return AwaitPhotosAsync(abr);
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex);
                        return Task.CompletedTask;
                    }
                }))
                .ConfigureAwait(false);
            }

            return records;
        }

        /// <summary>
        /// Returns a collection of actions from the AddinActionKinds enum based on the addinRecord type passed as a parameter.
        /// Determines what operations Addin supports for the selected AddinRecord.
        /// </summary>
        /// <param name="addinRecord">AddinRecord which is preselected on frontend (Example an AddressBookRecord)</param>
        /// <returns>Array of AddinActions</returns>
        public AddinAction[] GetActions(AddinRecord addinRecord)
        {
            var actions = new List<AddinAction>();
            // Person and record actions share the icon set named after this class, while call
            // actions use the call icon set.
            var imageSet = ImageSet.FromResourcesOfCallingAssembly(nameof(PipedriveAddin));
            if (addinRecord != null)
            {
                if (addinRecord is AddressBookRecord abr)
                {
                    var entityType = _personEntityType;
                    if (entityType == null)
                    {
                        return actions.ToArray();
                    }

                    if (entityType.SupportsShowRecord)
                    {
                        // The action carries the web URL only when the record already has an Id,
                        // because GetPopUrl puts the Id into the path.
                        actions.Add(
                            new AddinAction(addinRecord, nameof(ShowRecord), AddinActionKind.Default, string.IsNullOrEmpty(addinRecord.Id) ? null : GetPopUrl(addinRecord))
                            {
                                DisplayText = $"Show {abr.Type.Name}",
                                ImageSet = imageSet
                            });
                    }

                    if (entityType.SupportsCreatePhoneActivity)
                    {
                        // Both phone-activity actions are call actions with no URL, and
                        // DoActivityAction tells them apart by the action name.
                        actions.Add(new AddinAction(addinRecord, nameof(CreatePhoneActivity), AddinActionKind.CallAction, null)
                        {
                            DisplayText = "Create phone activity",
                            ImageSet = ImageSet.FromResourcesOfCallingAssembly("PipedriveCall")
                        });
                    }
                    if (entityType.SupportsCreatePhoneActivityAndShow)
                    {
                        actions.Add(new AddinAction(addinRecord, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, null)
                        {
                            DisplayText = "Create and show phone activity",
                            ImageSet = ImageSet.FromResourcesOfCallingAssembly("PipedriveCall")
                        });
                    }
                }
                else if (addinRecord is Api.CallRecord)
                {
                    actions.Add(
                        new AddinAction(addinRecord, nameof(ShowRecord), AddinActionKind.Default, string.IsNullOrEmpty(addinRecord.Id) ? null : GetPopUrl(addinRecord))
                        {
                            DisplayText = "Show phone activity",
                            ImageSet = ImageSet.FromResourcesOfCallingAssembly("PipedriveCall")
                        });
                }
                else if (addinRecord is RelatedDataRecord rdr)
                {
                    // Related records only get a show action when their type is a Pipedrive
                    // related type that reports show support, and they reuse the record's own
                    // icon.
                    if (rdr.Type is Api.PipedriveRelatedRecordType at && at.SupportsShow)
                    {
                        actions.Add(
                               new AddinAction(addinRecord, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(rdr))
                               {
                                   DisplayText = $"Show {rdr.Type.Name}",
                                   ImageSet = rdr.Icon
                               });
                    }
                }
            }
            return actions.ToArray();
        }

        /// <summary>
        /// Execute the specified AddinAction.
        /// </summary>
        /// <param name="addinAction">The AddinAction.</param>
        public Task DoAction(AddinAction addinAction)
        {
            // Only the show action is handled here; a null action or any other name, including the
            // phone-activity actions, reaches the NotImplementedException below.
            if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Redirect to Addin and show record with Id passed as a parameter.
        /// </summary>
        /// <param name="addinRecord">AddinRecord</param>
        /// <returns>true, if contact has been shown</returns>
        public Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }

            // The URL is opened in the system browser and the method finishes at once, so the
            // returned task says nothing about whether the page loaded.
            string method = GetPopUrl(addinRecord);

            Platform.Current.OpenUrlInBrowser(method);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Chooses the web-app path from the record kind: deals, leads and activities get their own
        /// paths, call records open the current user's activity list with the call selected, and
        /// every other record, including files and notes, keeps the person path with its own Id.
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord)
        {
            string method = $"person/{addinRecord.Id}";
            if (addinRecord is RelatedDataRecord rdr)
            {
                if (rdr.Type.Id == "deals")
                {
                    method = $"deal/{addinRecord.Id}";
                }
                else if (rdr.Type.Id == "leads")
                {
                    method = $"leads/inbox/{addinRecord.Id}";
                }
                else if (rdr.Type.Id == "activities")
                {
                    method = $"activities/list/user/everyone?selected={addinRecord.Id}";
                }
            }
            else if (addinRecord is Api.CallRecord)
            {
                method = $"activities/list/user/{_myUserId}?selected={addinRecord.Id}";
            }

            // Uses the company domain from Load, so a URL built before Load finishes has an empty
            // host prefix.
            return $"https://{_companyDomain}.pipedrive.com/{method}";
        }

        /// <summary>
        /// Execute the specified AddinAction.
        /// </summary>
        /// <param name="addinAction">The AddinAction.</param>
        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // Both the call object and the action's record must have the right kinds; anything
            // else, including a null action, is rejected with NotSupportedException.
            if (!(call is CallActivityObject callActivity) || !(addinAction?.Record is AddressBookRecord abr))
            {
                throw new NotSupportedException();
            }

            if (nameof(CreatePhoneActivity).Equals(addinAction.Action, StringComparison.Ordinal))
            {
                return this.CreatePhoneActivity(abr, callActivity);
            }
            if ("CreatePhoneActivityAndShow".Equals(addinAction.Action, StringComparison.Ordinal))
            {
                return this.CreatePhoneActivity(abr, callActivity, true);
            }

            throw new NotSupportedException();
        }

        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false)
        {
            // Maps the host's call data onto the API's activity fields; PersonId is parsed from
            // the record Id, so a non-numeric Id throws FormatException before any request is
            // sent.
            var activity = new Api.CallActivity
            {
                Done = call.Completed,
                DueDate = call.Start.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                DueTime = call.Start.ToString("HH:mm K", CultureInfo.InvariantCulture),
                Duration = call.Duration.ToString("hh\\:mm", CultureInfo.InvariantCulture),
                Note = call.Description.Replace("\r", "<br/>"),
                Subject = call.Subject,
                PersonId = int.Parse(record.Id, CultureInfo.InvariantCulture)
            };
            var result = await Post("activities", activity).ConfigureAwait(false);
            // The call record is built from the returned activity id, which assumes Data is
            // present in the response.
            var callRecord = new Api.CallRecord(this, (result.Data.Id).ToString(CultureInfo.InvariantCulture));
            // Opening the browser is limited to successful posts with showAfterCreate set;
            // otherwise the record is only returned.
            if (result.Success && showAfterCreate)
            {
                await ShowRecord(callRecord).ConfigureAwait(false);
            }
            return callRecord;
        }

        /// <summary>
        /// Create an empty AddressBookRecord.
        /// </summary>
        /// <param name="typeId">The record type.</param>
        /// <returns>Instance of AddressBookRecord</returns>
        public AddressBookRecord CreateEmptyRecord(string typeId)
        { 
            // The type id is ignored because persons are the only record type this add-in offers.
            return CreateAbr( _personEntityType.CreateEmptyEntity());
        }

        /// <summary>
        /// Create a new record with the provided fields.
        /// </summary>
        /// <returns>The newly created record.</returns>
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
            {
                throw new ArgumentNullException(nameof(addressBookRecord));
            }
            // Only new records without an Id can be saved here; editing an existing person throws.
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
            {
                throw new NotSupportedException();
            }

            // When a company name is present, it is resolved to an organization id before the
            // person is posted.
            var entity = _personEntityType.CreateEntityFromAbr(addressBookRecord) as Api.PersonEntity;
            // init organisation entry from company name
            if (!string.IsNullOrWhiteSpace(addressBookRecord.CompanyName))
            {
                // Asks for at most one organization whose name exactly matches the company name.
                var queryString = HttpUtility.ParseQueryString("");
                queryString["term"] = addressBookRecord.CompanyName;
                queryString["limit"] = "1";
                queryString["fields"] = "name";
                queryString["exact_match"] = "true";
                var orgSearch = await Get<Api.SearchData<Api.Organization>>("organizations/search", queryString).ConfigureAwait(false);
                // An empty hit list means no match, so a new organization is created with that
                // name and its id is attached to the person.
                if (orgSearch.Data?.Items?.Count == 0)
                {
                    Logger.Info($"Creating organization '{entity.OrgName}' for new person");
                    var response = await Post("organizations", new Api.Organization { Name = addressBookRecord.CompanyName }).ConfigureAwait(false);
                    entity.SetOrgId(response.Data.Id);
                }
                else
                {
                    // Uses the first exact match, which is the only one since the limit is 1.
                    entity.SetOrgId(orgSearch.Data.Items[0].Item.Id);
                }
                // Clearing the name leaves the person linked to the organization by id alone.
                entity.OrgName = null;
            }

            // The record returned to the caller is built from the created person as the API echoes
            // it, including its new Id.
            var result = await Post("persons", entity).ConfigureAwait(false);
            return CreateAbr(result.Data);
        }

        /// <summary>
        /// Deletes the provided record
        /// </summary>
        /// <param name="addressBookRecord">The AddressBookRecord (being) deleted</param>
        /// <returns>task</returns>
        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Get the cursor.
        /// </summary>
        /// <param name="p">The parameters.</param>
        /// <returns>The cursor.</returns>
        public ICursor GetCursor(CursorParameters p)
        {
            // A null parameter object throws at once instead of creating a cursor with no
            // parameters.
            return new PipedriveCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }

        /// <summary>
        /// Retrieves a collection of AddinRecords (= information additional to an AddressBookRecord for specific tasks).
        /// </summary>
        /// <param name="record">Record, which is selected on Frontend.</param>
        /// <param name="relatedDataTypes">Types, which related datas should be retrieved.</param>
        /// <param name="offset">Determines how many records pagination should skip.</param>
        /// <param name="limit">Determines how many records should be returned.</param>
        /// <returns>Collection of AddinRecords (= information additional to an AddressBookRecord for specific tasks)</returns>
        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            // Records are gathered type by type in the order given, each request asking only for
            // what is still needed to reach offset plus limit.
            List<RelatedDataRecord> records = new List<RelatedDataRecord>();

            foreach (var relatedDataType in relatedDataTypes)
            {
                if (relatedDataType is Api.PipedriveRelatedRecordType t)
                {
                    // With offset 10 and limit 5 the first type is asked for 15 records; if it
                    // returns 8, the next is asked for 7.
                    records.AddRange(await t.GetRelatedDataAsync(record.Id, offset + limit - records.Count).ConfigureAwait(false));
                    // Stops asking further types once enough records cover the requested page.
                    if (records.Count >= (offset + limit))
                    {
                        break;
                    }
                }
            }

            // The page is cut from the combined list, so offset and limit span all types together,
            // not each type separately.
            var ret = (from r in records
                       .Skip(offset)
                       .Take(limit)
                       select r).ToArray();
            return ret;
        }

        /// <summary>
        /// Retrieves a collection of AddinRecords based on SearchParameters (= email) and RelatedDataRecordTypes passed as parameter.
        /// SearchParameters can provide certain search parameters and filter information, which is transmitted to Addin to retrieve
        /// a collection of AddinRecords.
        /// </summary>
        /// <param name="search">Parameters for the search (email).</param>
        /// <param name="relatedDataTypes">Types, which related datas should be retrieved.</param>
        /// <returns>Collection of AddinRecords (= information additional to an AddressBookRecord for specific tasks)</returns>
        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            // Always returns an empty array and only logs a warning, so callers see no related
            // data for this kind of search.
            Logger.Warning($"Pipedrive addin does not support searching for related data by email address.");
            return Task.FromResult(Array.Empty<AddinRecord>());
        }
    }
}
