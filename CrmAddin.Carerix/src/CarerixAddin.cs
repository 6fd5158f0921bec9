/*
 * Connects the host's CRM add-in framework to a REST-based CRM, exposing companies, employees and
 * users as address book records with search, cursor, creation and related-data features. Load must
 * run first: it reads and upgrades the settings, decides which entity types are enabled, builds
 * the record types with their related-data types, and creates the authenticated REST client that
 * later calls use. Searches fan out to every enabled entity type in parallel and convert the
 * results into address book records. Actions either open a browser URL built from the system name
 * or post new to-do entries for phone calls. New contacts are posted as XML, and a user's company
 * is then found or created by name and linked in a separate request, while related data is fetched
 * per type and merged into one sorted, paged list.
 */
using CrmAddin.Carerix.Api;
using CrmAddin.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Carerix
{
    /// <summary>
    /// Declares the features to the host: contacts can be added but not edited, which matches Save
    /// rejecting records that already carry an id.
    /// </summary>
    [CrmAddinDescription(Author = "Example Author", Description = AddinDescription)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    public sealed class CarerixAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature,
                                       ISearchFeature, IRelatedDataFeature
    {
        #region Fields

        private const string AddinDescription = "Carerix";

        /// <summary>
        /// The three entity type instances are static, so every addin instance shares them; they
        /// are the targets of the type switch in GetAbrFromCrmEntity, and the company type is
        /// searched directly in TryRelateUserToCompany.
        /// </summary>
        private static readonly CRCompanyEntityType _CRCompanys = new CRCompanyEntityType();
        private static readonly CREmployeeEntityType _CREmployees = new CREmployeeEntityType();
        private static readonly CRUserEntityType _CRUsers = new CRUserEntityType();

        /// <summary>
        /// Filled by Load with the to-do, vacancy and job types; each address book record type
        /// receives a filtered subset of this array.
        /// </summary>
        private RelatedDataRecordType[] _relatedDataTypes;

        /// <summary>
        /// Full list of types this addin can handle; EnabledEntityTypes is the subset named in the
        /// settings.
        /// </summary>
        internal static IEnumerable<CrmEntityType> SupportedEntityTypes = new CrmEntityType[] { _CRCompanys, _CREmployees, _CRUsers };

        public override string Description => AddinDescription;

        internal CarerixSettings Settings { get; private set; }

        /// <summary>
        /// Set by Load and null until then, so searches, actions and saves depend on Load having
        /// run first.
        /// </summary>
        internal IEnumerable<CrmEntityType> EnabledEntityTypes { get; private set; }

        public override ICrmConfiguration CreateConfiguration() => new CarerixConfig(this);

        #endregion Fields

        #region Constructors

        public CarerixAddin(string id) : base(id) { }

        #endregion Constructors

        #region Settings

        /// <summary>
        /// Without storage, default settings are used and nothing is read.
        /// </summary>
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            Settings = storage is null ? new CarerixSettings() : await CarerixSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        /// <summary>
        /// Settings below version 1 are raised to 1 and saved; once the saved version is 1, later
        /// loads skip both the change and the save.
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

        #endregion Settings

        internal CxRestClient Client { get; private set; }

        /// <summary>
        /// Order matters: the settings must exist before the upgrade, and both the enabled type
        /// names and the credentials are read from them afterwards.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);

            await UpgradeSettingsAsync().ConfigureAwait(false);

            _relatedDataTypes = new RelatedDataRecordType[] {
                new RelatedDataRecordType(this, CRToDoEntityType.EntityName, "Activity", RelatedDataKind.Activity),
                new RelatedDataRecordType(this, CRVacancyEntityType.EntityName, "Vacancy", RelatedDataKind.Child),
                new RelatedDataRecordType(this, CRJobEntityType.EntityName, "Job", RelatedDataKind.Child)
            };

            // Types are matched by their plural name, so only the types whose plural name appears
            // in the settings are enabled.
            this.EnabledEntityTypes = SupportedEntityTypes.Where(et => Settings.EnabledEntityTypeNames.Contains(et.PluralName)).ToArray();

            // Related types are attached by rule: jobs to every record type except users,
            // vacancies only to companies, and to-dos to all. For example, a company record type
            // gets all three, while a user record type gets only to-dos.
            RecordTypes = EnabledEntityTypes
                .Select(
                    et => new AddressBookRecordType(
                        this,
                        et.ApiResource,
                        et.SingularName,
                        et.SupportsCreate,
                        false,
                        _relatedDataTypes
                            .Where(rt =>
                                rt.Id == CRJobEntityType.EntityName ? et.ApiResource != CRUserEntityType.EntityName :
                                rt.Id == CRVacancyEntityType.EntityName ? et.ApiResource == CRCompanyEntityType.EntityName :
                                rt.Id == CRToDoEntityType.EntityName)
                            .ToArray()));


            // The handler is wrapped for logging before the client is built, so requests made
            // through Client go through that logging handler.
            var httpClient = HttpClientFactory.Default.CreateHttpClient(handler => CreateLoggingHttpHandler(handler));

            httpClient.BaseAddress = new Uri("https://api.carerix.com/");

            // Basic authentication: the system name and password are joined with a colon, encoded
            // as UTF-8 and then Base64, and set as the default header for requests made with this
            // client.
            var b64String = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{Settings.SystemName}:{Settings.Password}"));

            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", b64String);

            this.Client = new CxRestClient(httpClient);
        }

        /// <summary>
        /// Nothing is released on unload.
        /// </summary>
        public override Task Unload() => Task.CompletedTask;

        /// <summary>
        /// Picks the shared entity type matching the entity's runtime class and lets it build the
        /// record; any other entity class throws.
        /// </summary>
        private AddressBookRecord GetAbrFromCrmEntity(CrmEntity entity)
        {
            switch (entity)
            {
                case CRCompanyEntity _: return _CRCompanys.CreateAbrFromEntity(this, entity);
                case CREmployeeEntity _: return _CREmployees.CreateAbrFromEntity(this, entity);
                case CRUserEntity _: return _CRUsers.CreateAbrFromEntity(this, entity);
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Looks only among enabled types, so a record whose type is disabled in settings throws
        /// rather than yielding null.
        /// </summary>
        private CrmEntityType GetCrmEntityTypeFromAbr(AddressBookRecord abr) => EnabledEntityTypes.FirstOrDefault(eet => abr.Type.Id == eet.ApiResource) ??
                                                                                throw new NotSupportedException($"Records of type '{abr.Type.Name}' are either disabled or not supported.");

        /// <summary>
        /// A null parameter set yields an empty result rather than an error.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters is null)
                return Array.Empty<AddressBookRecord>();

            // All enabled types are searched in parallel, their results are concatenated in the
            // order of EnabledEntityTypes, and paging is applied to the combined list. With Offset
            // 5 and Count 10, the first five merged entities are dropped and the next ten kept.
            var crmEntities = (await Task.WhenAll(
                    EnabledEntityTypes.Select(et => et.SearchAsync(this, searchParameters)))
                .ConfigureAwait(false))
                .SelectMany(rec => rec)
                .Skip(searchParameters.Offset)
                .Take(searchParameters.Count);

            var records = crmEntities.Select(e => GetAbrFromCrmEntity(e)).ToArray();

            // Pictures are loaded for all records concurrently, while each record awaits its own
            // image fields one after another.
            if (searchParameters.WithPictures)
                await Task.WhenAll(records.Select(async abr =>
                {
                    // This catch also covers a fault raised while awaiting a picture, so one
                    // record's failed picture is logged and does not fail the whole search.
                    try
                    {
                        await AwaitPhotosAsync(abr).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        Logger.Exception(e);
                    }
                })).ConfigureAwait(false);

            return records;
        }

        /// <summary>
        /// Image field values may still be pending tasks; each such task is awaited and the field's
        /// value replaced by the finished image, so callers see a RawImage instead of a task.
        /// Fields whose values are not tasks are left as they are.
        /// </summary>
        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            foreach (AddressBookField field in abr.Fields.Where(f => f.Descriptor.FieldType == IXRIRIX.Common.CrmAddin.FieldType.Image))
            {
                if (field.Value is Task<RawImage> task)
                {
                    var image = await task.ConfigureAwait(false);

                    field.Value = image;
                }
            }
        }

        /// <summary>
        /// Opens the record's URL in the browser and completes at once, without waiting for the
        /// browser.
        /// </summary>
        public Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord is null)
                throw new ArgumentNullException(nameof(addinRecord));

            var url = GetPopUrl(addinRecord);

            Platform.Current.OpenUrlInBrowser(url);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds the web URL from the system name, with a fragment naming the type and id. A user
        /// record with id 7 gets the fragment 'CRUser.Contact/7', and a to-do gets 'CRToDo.note/'
        /// plus its id. Related data records return early because their ids, built by
        /// GetRelatedRecordId, already hold the 'type/id' part.
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord)
        {
            string type;
            switch (addinRecord)
            {
                case AddressBookRecord abr: type = abr.Type.Id == "CRUser" ? "CRUser.Contact" : abr.Type.Id; break;
                case ToDoRecord _: type = "CRToDo.note"; break;
                case RelatedDataRecord _:
                    return $"https://{this.Settings.SystemName}.carerix.net/#{addinRecord.Id}";
                default: throw new NotSupportedException($"Cannot show {addinRecord.GetType().Name}");
            }
            return $"https://{this.Settings.SystemName}.carerix.net/#{type}/{addinRecord.Id}";
        }

        /// <summary>
        /// Offers actions by record kind: address book records get the edit-mode view and the phone
        /// activity actions that their entity type allows, while to-dos and related data records
        /// get only the view action. A null record yields an empty array.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord addinRecord)
        {
            var actions = new List<AddinAction>();

            if (addinRecord is not null)
            {
                switch (addinRecord)
                {
                    case AddressBookRecord abr:
                        var aet = GetCrmEntityTypeFromAbr(abr);

                        if (aet is null)
                            return actions.ToArray();

                        // The action URL is set only when the record's id is not null.
                        if (aet.SupportsShowRecordInEditMode)
                            actions.Add(new AddinAction(addinRecord,
                                                        "ShowRecordInEditMode",
                                                        url: addinRecord?.Id is not null ? GetPopUrl(addinRecord) : null)
                            {
                                DisplayText = $"Show {abr.Type.Name} in edit mode",
                                ImageSet = ImageSet.FromResourcesOfCallingAssembly($"{AddinDescription}{abr.Type.Name}"),
                            });
                        // This action name and the 'AndEdit' one below are handled by
                        // DoActivityAction, while DoAction handles only the view action.
                        if (aet.SupportsCreatePhoneActivity)
                            actions.Add(new AddinAction(addinRecord,
                                                        nameof(CreatePhoneActivity),
                                                        AddinActionKind.CallAction,
                                                        url: null)
                            {
                                DisplayText = "Create phone activity",
                                ImageSet = ImageSet.FromResourcesOfCallingAssembly("CarerixNote"),
                            });
                        // Same as the previous action with 'AndEdit' appended to the name, which
                        // makes DoActivityAction open the new to-do after creating it.
                        if (aet.SupportsCreatePhoneActivityAndEdit)
                            actions.Add(new AddinAction(addinRecord,
                                                        nameof(CreatePhoneActivity) + "AndEdit",
                                                        AddinActionKind.CallAction,
                                                        url: null)
                            {
                                DisplayText = "Create and edit phone activity",
                                ImageSet = ImageSet.FromResourcesOfCallingAssembly("CarerixNote"),
                            });
                        break;
                    case ToDoRecord _:
                        actions.Add(new AddinAction(addinRecord,
                                                    "ShowRecordInEditMode",
                                                    url: addinRecord?.Id is not null ? GetPopUrl(addinRecord) : null)
                        {
                            DisplayText = "Show Note",
                            ImageSet = ImageSet.FromResourcesOfCallingAssembly("CarerixNote"),
                        });
                        break;
                    case RelatedDataRecord rdr:
                        actions.Add(new AddinAction(addinRecord,
                                                        "ShowRecordInEditMode",
                                                        url: GetPopUrl(rdr))
                        {
                            DisplayText = $"Show {rdr.Type.Name}",
                            ImageSet = rdr.Icon,
                        });
                        break;
                }
            }

            return actions.ToArray();
        }

        /// <summary>
        /// Only the view action is handled here; any other name, or a null action, throws.
        /// </summary>
        public Task DoAction(AddinAction addinAction)
        {
            if ("ShowRecordInEditMode".Equals(addinAction?.Action, StringComparison.Ordinal))
                return ShowRecord(addinAction.Record);

            throw new NotImplementedException();
        }

        /// <summary>
        /// Requires a call activity and an address book record; the action name decides whether the
        /// created to-do is also opened.
        /// </summary>
        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            if (call is not CallActivityObject cao
                || addinAction?.Record is not AddressBookRecord abr)
                throw new NotSupportedException();

            if (nameof(CreatePhoneActivity).Equals(addinAction?.Action, StringComparison.Ordinal))
                return CreatePhoneActivity(abr, cao);
            if ((nameof(CreatePhoneActivity) + "AndEdit")
                .Equals(addinAction?.Action, StringComparison.Ordinal))
                return CreatePhoneActivity(abr, cao, true);

            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds a to-do from the call, using its start for both the start time and the deadline,
        /// and takes the activity type, status and owner from settings.
        /// </summary>
        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false)
        {
            var todo = new CRToDoEntity
            {
                Notes = call.Description,
                Subject = call.Subject,
                Deadline = call.Start,
                StartTime = call.Start,
                ToActivityTypeNode = Settings.ActivityTypeId,
                ToStatusNode = Settings.ActivityStatusId,
                Owner = Settings.ActivityOwnerId,
            };

            var aet = GetCrmEntityTypeFromAbr(record);

            // Links the to-do to the record through the field for its entity type; for example, a
            // company record sets ToCompany to that company's id.
            switch (aet)
            {
                case CRUserEntityType _:
                    todo.ToContact = record.Id;
                    break;
                case CRCompanyEntityType _:
                    todo.ToCompany = record.Id;
                    break;
                case CREmployeeEntityType _:
                    todo.ToEmployee = record.Id;
                    break;
            }

            // The id attribute of the response becomes the id of the returned to-do record, which
            // ShowRecord then uses to build the URL.
            var xe = await Client.PostAsync(CRToDoEntityType.EntityName, todo.Serialize()).ConfigureAwait(false);

            var newRecord = new ToDoRecord(this, xe.Attribute(XName.Get("id")).Value);

            if (showAfterCreate)
                await ShowRecord(newRecord).ConfigureAwait(false);

            return newRecord;
        }

        /// <summary>
        /// Uses the enabled type whose API resource equals typeId to create a blank entity and turn
        /// it into a record.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            var aet = EnabledEntityTypes.FirstOrDefault(et => et.ApiResource == typeId);
            return aet.CreateAbrFromEntity(this, aet.CreateEmptyEntity());
        }

        /// <summary>
        /// Only new records are saved; a record that already has an id throws, since editing is not
        /// offered.
        /// </summary>
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord is null)
                throw new ArgumentNullException(nameof(addressBookRecord));

            if (!string.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException();

            var aet = GetCrmEntityTypeFromAbr(addressBookRecord);

            var entity = aet.CreateEntityFromAbr(addressBookRecord);

            // The new id is read from the id attribute of the XML returned by the post.
            var xe = await Client.PostAsync(aet.ApiResource, aet.Serialize(entity)).ConfigureAwait(false);

            string newId = xe.Attribute(XName.Get("id")).Value;

            // If a company was associated with the contact, link it now:
            if (entity is CRUserEntity cre &&
                !string.IsNullOrEmpty(cre.ToCompany))
                await TryRelateUserToCompany(newId, cre.ToCompany).ConfigureAwait(false);

            // Linking runs after the create and its boolean result is ignored, so a failed link
            // still returns the saved record with its new id.
            return addressBookRecord.AssignId(newId);
        }

        /// <summary>
        /// The company is given by name: the first search hit with that name supplies the id, and
        /// otherwise a company with that name is created. Any exception is logged and turned into
        /// false.
        /// </summary>
        private async Task<bool> TryRelateUserToCompany(string userId, string companyName)
        {
            try
            {
                Logger.Info($"Will attempt to find company named '{companyName}' to relate to user '{userId}'...");

                // Best-effort search for a company whose name matches the provided one:
                var companySearchParameter = new SearchParameters
                {
                    Count = 1,
                    Names = new[] { companyName },
                    WithPictures = false,
                };
                // Count 1 limits the search to a single candidate, so when several companies share
                // the name, the first one returned is used.
                var companies = await _CRCompanys.SearchAsync(this, companySearchParameter).ConfigureAwait(false);

                var companyId = companies.Select(company => company.GetId()).FirstOrDefault();

                // If no company was found, create one and use it instead:
                if (string.IsNullOrEmpty(companyId))
                {
                    Logger.Info($"Company not found. Creating new company instead...");

                    var xe = await Client.PostAsync(_CRCompanys.ApiResource, _CRCompanys.Serialize(new CRCompanyEntity { Name = companyName }))
                                         .ConfigureAwait(false);

                    companyId = xe.Attribute(XName.Get("id")).Value;
                }

                Logger.Info($"Relating user '{userId}' to company '{companyId}'...");

                // The PUT body nests a user-company link under the company and names the user by
                // id; for company 12 and user 7 it holds a CRCompany with id 12 whose link points
                // to the CRUser with id 7.
                var message =
                    $"<CRCompany id=\"{companyId}\">" +
                    $"<userCompanies>" +
                    $"<CRUserCompany>" +
                    $"<toUser><CRUser id=\"{userId}\" /></toUser>" +
                    $"</CRUserCompany>" +
                    $"</userCompanies>" +
                    $"</CRCompany>";

                await Client.PutAsync($"CRCompany/{companyId}", message).ConfigureAwait(false);

                return true;
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                return false;
            }
        }

        /// <summary>
        /// Deleting is not offered; every call throws.
        /// </summary>
        public Task Delete(AddressBookRecord addressBookRecord) => throw new NotSupportedException();

        public bool SupportsDelta => true;

        /// <summary>
        /// Each call returns a new cursor bound to this addin and the given parameters; null
        /// parameters throw.
        /// </summary>
        public ICursor GetCursor(CursorParameters p) => new CarerixCursor(this, p ?? throw new ArgumentNullException(nameof(p)));

        /// <summary>Gets additional data records related to a specific addin record.</summary>
        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            // Only address book records have related data; any other record, or one without a type
            // id, gives an empty result.
            var qualifier = (record as AddressBookRecord)?.Type?.Id;

            if (string.IsNullOrEmpty(qualifier))
                return Array.Empty<AddinRecord>();

            // Users are linked through the contact field, which does not follow the pattern built
            // for the other types.
            if (qualifier == "CRUser")
            {
                qualifier = "toContact.userID==";
            }
            else
            {
                // qualifier is e.g. "CRCompany", trim "CR":
                qualifier = qualifier.Substring(2);

                // build e.g. "toCompany.companyID==":
                qualifier = $"to{qualifier}.{qualifier.ToLowerInvariant()}ID==";
            }

            // add ID.
            qualifier += record.Id;

            // A concurrent bag collects the results because each related type is fetched in its
            // own parallel task.
            var records = new ConcurrentBag<AddinRecord>();

            // Each type is fetched from row 0 up to offset plus limit rows, because paging can
            // only be applied after merging. With offset 10 and limit 5, each type returns up to
            // 15 rows, and the merged list is then cut to its 11th to 15th entries.
            await Task.WhenAll(relatedDataTypes.Select(async rt =>
                {
                    foreach (var result in await Client.ListAsync(rt.Id, GetRelatedDataFields(rt), qualifier, 0, offset + limit, false).ConfigureAwait(false))
                        records.Add(new RelatedDataRecord(rt,
                                                          GetRelatedRecordId(rt, result),
                                                          GetRelatedRecordIcon(rt, result),
                                                          GetRelatedRecordDateTime(rt, result),
                                                          GetRelatedRecordTitle(rt, result),
                                                          GetRelatedRecordDescription(rt, result),
                                                          GetRelatedRecordOtherFields(rt, result)));
                })
                ).ConfigureAwait(false);

            // Sorting by type id and then record id gives a repeatable order for the skip and
            // take, since the bag itself keeps no order.
            return records.OrderBy(r => ((RelatedDataRecord)r).Type.Id)
                          .ThenBy(r => r.Id)
                          .Skip(offset)
                          .Take(limit)
                          .ToArray();
        }

        /// <summary>
        /// Fields requested for each related type; they match the elements the GetRelatedRecord
        /// helpers read, and an unknown type requests none.
        /// </summary>
        private static string[] GetRelatedDataFields(RelatedDataRecordType rt)
        {
            if (rt.Id == CRToDoEntityType.EntityName)
                return new[] { "todoTypeKey", "startDate", "name", "notes" };
            if (rt.Id == CRVacancyEntityType.EntityName)
                return new[] { "titleInformation", "notes" };
            if (rt.Id == CRJobEntityType.EntityName)
                return new[] { "name" };

            return Array.Empty<string>();
        }

        /// <summary>
        /// For to-dos the type key picks the URL segment: 0 gives 'task', 1 gives 'meeting' and
        /// anything else 'note', so a note with id 5 becomes 'CRToDo.note/5'. Other types join
        /// their type id and the record id with a slash.
        /// </summary>
        private static string GetRelatedRecordId(RelatedDataRecordType rt, XElement result)
        {
            if (rt.Id == CRToDoEntityType.EntityName)
            {
                var typeName = (int)result.Element("todoTypeKey") switch
                {
                    1 => "meeting",
                    0 => "task",
                    _ => "note",
                };
                return $"{CRToDoEntityType.EntityName}.{typeName}/{result.GetAttributeValue("id")}";
            }

            return $"{rt.Id}/{result.GetAttributeValue("id")}";
        }

        /// <summary>
        /// To-do icons follow the same type key mapping; other types use a resource named from the
        /// add-in description and the type name.
        /// </summary>
        private static IXRIRIX.Common.Graphics.ImageSet GetRelatedRecordIcon(RelatedDataRecordType rt, XElement result)
        {
            if (rt.Id == CRToDoEntityType.EntityName)
            {
                var name = (int)result.Element("todoTypeKey") switch
                {
                    0 => "CarerixTask",
                    1 => "CarerixMeeting",
                    _ => "CarerixNote"
                };
                return ImageSet.FromResourcesOfCallingAssembly(name);
            }

            return ImageSet.FromResourcesOfCallingAssembly($"{AddinDescription}{rt.Name}");
        }

        /// <summary>
        /// Only to-dos carry a date; other types get the default DateTime.
        /// </summary>
        private static DateTime GetRelatedRecordDateTime(RelatedDataRecordType rt, XElement result)
        {
            if (rt.Id == CRToDoEntityType.EntityName)
                return (DateTime)result.Element("startDate");

            return default;
        }

        /// <summary>
        /// Types without a known title element get a placeholder that names the type.
        /// </summary>
        private static string GetRelatedRecordTitle(RelatedDataRecordType rt, XElement result)
        {
            if (rt.Id == CRToDoEntityType.EntityName)
                return (string)result.Element("name");
            if (rt.Id == CRVacancyEntityType.EntityName)
                return (string)result.Element("titleInformation");
            if (rt.Id == CRJobEntityType.EntityName)
                return (string)result.Element("name");

            return $"(untitled {rt.Name})";
        }

        /// <summary>
        /// To-do notes are converted from HTML to plain text, vacancy notes are returned as stored,
        /// and other types get no description.
        /// </summary>
        private static string GetRelatedRecordDescription(RelatedDataRecordType rt, XElement result)
        {
            if (rt.Id == CRToDoEntityType.EntityName)
            {
                HtmlHelper.TryGetTextFromHtml((string)result.Element("notes"), out string notesText);
                return notesText;
            }

            if (rt.Id == CRVacancyEntityType.EntityName)
            {
                return (string)result.Element("notes");
            }

            return null;
        }

        /// <summary>
        /// To-dos get a Type entry from the same key mapping; other types get no extra fields.
        /// </summary>
        private static Dictionary<string, object> GetRelatedRecordOtherFields(RelatedDataRecordType rt, XElement result)
        {
            if (rt.Id == CRToDoEntityType.EntityName)
            {
                var type = (int)result.Element("todoTypeKey");
                return new Dictionary<string, object>
                {
                    ["Type"] = type switch
                    {
                        0 => "Task",
                        1 => "Meeting",
                        _ => "Note"
                    }
                };
            }

            return null;
        }

        /// <summary>
        /// Searching related data by parameters is not offered; it always yields an empty array.
        /// </summary>
        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
            => Task.FromResult(Array.Empty<AddinRecord>());
    }
}
