/*
 * Connects a CRM add-in host to an Odoo server over JSON-RPC, exposing partners, leads, employees
 * and applicants as address book records. Load must finish first: it reads and upgrades the
 * settings, picks the enabled models by API name, builds the record types, creates the JSON-RPC
 * client and asks the server which fields each model has. Search, actions, saving and related-data
 * queries then rely on the Settings, Client and EnabledModels that Load sets. Record ids are
 * "name:number" strings built by AssembleId and split by ParseId. GetPopUrl turns an id into a web
 * URL for showing a record, and phone activities are posted as mail.message records.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Resources;
using IXRIRIX.Common.Storage;
using CrmAddin.Odoo.JsonRpc;
using CrmAddin.Odoo.Model;

#nullable enable

namespace CrmAddin.Odoo
{
    [CrmAddinDescription(Author = "Jane Doe", Description = AddinDescription)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    public sealed class OdooAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature, IRelatedDataFeature
    {
        private const string AddinDescription = "Odoo";
        /// <summary>
        /// UpgradeSettingsAsync compares this with the stored Settings.Version, so raising it makes
        /// older stored settings get rewritten on the next Load.
        /// </summary>
        private const int CurrentSettingsVersion = 1;

        /// <summary>
        /// Static, so all add-in instances share it. It also caches the final fallback image, so a
        /// resource that is missing is looked up only once per key.
        /// </summary>
        private static readonly Dictionary<string, ImageSet> _cachedImages = new Dictionary<string, ImageSet>();
        private readonly PartnerModel _Partners;
        private readonly LeadModel _Leads;
        private readonly EmployeeModel _Employees;
        private readonly ApplicantModel _Applicants;
        private readonly RelatedActivitiesEntityType _RelatedActivities;
        private readonly RelatedMeetingsEntityType _RelatedMeetings;
        private readonly RelatedContactsEntityType _RelatedContacts;
        private readonly RelatedOpportunitiesEntityType _RelatedOpportunities;

        /// <summary>
        /// Holds all four models in a fixed order. EnabledModels is filtered from this list, and
        /// that order decides the order of combined search results.
        /// </summary>
        internal readonly IEnumerable<OdooModel> SupportedModels;
        /// <summary>
        /// Record type used to wrap the id of each mail.message created by CreatePhoneActivity, so
        /// the caller gets back a record that can be shown.
        /// </summary>
        private readonly RelatedDataRecordType _messageType;

        public override string Description => AddinDescription;
        public bool SupportsDelta => false;

        /// <summary>
        /// Settings, Client and EnabledModels stay null until Load assigns them.
        /// </summary>
        internal OdooSettings Settings { get; private set; } = null!;
        internal JsonRpcClient Client { get; private set; } = null!;
        internal IEnumerable<OdooModel> EnabledModels { get; private set; } = null!;

        /// <summary>
        /// Tries three resource names in turn and keeps the first one that has images. With type
        /// "Call" and subtype "x" it tries "OdooCallx", then "OdooCall", then the class name. When
        /// subtype is empty, the first two names are the same. The result is cached under
        /// type+subtype.
        /// </summary>
        internal static ImageSet GetImage(string type, string subtype)
        {
            string str = type + subtype;
            if (!_cachedImages.TryGetValue(str, out var imageSet))
            {
                imageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + str);
                if (imageSet?.Images?.Any() != true)
                {
                    imageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + type);
                    if (imageSet?.Images?.Any() != true)
                        imageSet = ImageSet.FromResourcesOfCallingAssembly(nameof(OdooAddin));
                }
                _cachedImages[str] = imageSet;
            }

            return imageSet;
        }
        
        /// <summary>
        /// Resolves image fields in place, one field after another. A pending Task&lt;RawImage&gt;
        /// is replaced by its awaited result, and any exception from that task propagates to the
        /// caller. A base64 string is decoded into a RawImage. An empty string, zero decoded bytes
        /// or a decode failure all leave the field null.
        /// </summary>
        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            foreach (AddressBookField f in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
            {
                if (f.Value is Task<RawImage> ti)
                {
                    var rawImage = await ti.ConfigureAwait(false);
                    f.Value = rawImage;
                }
                else if (f.Value is string str)
                {
                    // image as string can theoretically happen
                    try
                    {
                        if (!string.IsNullOrEmpty(str))
                        {
                            var bytes = Convert.FromBase64String(str);
                            if (bytes.Length == 0)
                                f.Value = null;
                            else
                                f.Value = new RawImage(bytes);
                        }
                        else
                            f.Value = null;
                    }
                    catch(Exception ex)
                    {
                        f.Value = null;
                        Logger.Error($"Could not read image from string. Exception: {ex}");
                    }
                }
            }
        }

        /// <summary>
        /// Splits only at the first colon, so "PartnerEntity:42" gives ("PartnerEntity", 42). A
        /// missing colon throws ArgumentException. A suffix that is not a plain integer, for
        /// example one holding a second colon, makes long.Parse throw.
        /// </summary>
        internal static (string, long) ParseId(string id)
        {
            string[] fields = id.Split(colon, 2);
            if (fields.Length != 2)
                throw new ArgumentException("Record id is not valid");

            return (fields[0], long.Parse(fields[1], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Inverse of ParseId. Save passes the entity's class name as the prefix.
        /// </summary>
        internal static string AssembleId(string entityTypeName, long id)
            => $"{entityTypeName}:{id}";

        /// <summary>
        /// Separator for ParseId. Split with a count of 2 keeps any later colons in the second
        /// part.
        /// </summary>
        private static readonly char[] colon = new[] { ':' };

        /// <summary>
        /// Only builds the model objects here. Settings, the client and the field lists come later
        /// in Load. The messages entity type is kept only as its derived record type.
        /// </summary>
        public OdooAddin(string id)
            : base(id)
        {
            _Partners = new PartnerModel();
            _Leads = new LeadModel();
            _Employees = new EmployeeModel();
            _Applicants = new ApplicantModel();
            SupportedModels = new OdooModel[]
            {
                _Partners,
                _Leads,
                _Employees,
                _Applicants
            };

            _RelatedActivities = new RelatedActivitiesEntityType();
            _RelatedContacts = new RelatedContactsEntityType();
            _RelatedMeetings = new RelatedMeetingsEntityType();
            _RelatedOpportunities = new RelatedOpportunitiesEntityType();
            _messageType = new RelatedMessagesEntityType().GetRelatedDataRecordType(this);
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            // check settings
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            // Runs after the settings are loaded because it reads Settings.Version and may save
            // them.
            await UpgradeSettingsAsync().ConfigureAwait(false);

            // A deferred LINQ query that is evaluated again on each enumeration against
            // Settings.EnabledModelNames. Later changes to that list therefore show up in searches
            // and lookups.
            EnabledModels = SupportedModels
                .Where(m => Settings.EnabledModelNames.Contains(m.ApiResource));
            // Also deferred: each record type gets the related-data types chosen for its model.
            // Supporting delete is passed as false.
            RecordTypes = EnabledModels
                .Select(et => new AddressBookRecordType(
                    this,
                    et.ApiResource,
                    et.SingularName,
                    et.SupportsCreate,
                    false,
                    GetRelatedDataRecordTypes(et),
                    false));

            // setup
            Client = await JsonRpcClient.CreateClientAsync(CreateLoggingHttpClient(Settings.Url), Settings.Database, Settings.Username, Settings.Password).ConfigureAwait(false);
            // Field discovery runs for all enabled models at once. GetAvailableFieldsAsync catches
            // its own errors, so one failing model does not make Load fail.
            await Task.WhenAll(EnabledModels.Select(m => GetAvailableFieldsAsync(m))).ConfigureAwait(false);
        }

        /// <summary>
        /// Wraps the default factory's handler in the logging handler. A malformed url throws from
        /// the Uri constructor.
        /// </summary>
        internal HttpClient CreateLoggingHttpClient(string url)
        {
            var client = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
            client.BaseAddress = new Uri(url);
            return client;
        }

        /// <summary>
        /// Passes the model's supported field names to fields_get and hands the returned
        /// descriptors to the model. On any error it only logs a warning, and the model keeps
        /// whatever fields it had before.
        /// </summary>
        private async Task GetAvailableFieldsAsync(OdooModel m)
        {
            try
            {
                Logger.Debug($"Getting available {m.SingularName} fields...");

                var fds = await Client.FieldsGetAsync(m.ApiResource, m.SupportedFieldNames).ConfigureAwait(false);
                m.InitializeFields(fds);

                Logger.Debug($"... {fds.Length} {m.SingularName} fields available");
            }
            catch (Exception ex)
            {
                Logger.Warning($"Could not get available {m.SingularName} fields. Error: {ex.Message}");
                // ignore
            }
        }

        /// <summary>
        /// Partners get activities, opportunities, meetings and contacts. Leads, applicants and
        /// employees get activities only. Any other type gets an empty array.
        /// </summary>
        private RelatedDataRecordType[] GetRelatedDataRecordTypes(CrmEntityType et)
        {
            if (et is PartnerModel)
                return new[] { _RelatedActivities.GetRelatedDataRecordType(this),
                    _RelatedOpportunities.GetRelatedDataRecordType(this),
                    _RelatedMeetings.GetRelatedDataRecordType(this),
                    _RelatedContacts.GetRelatedDataRecordType(this) };
            else if (et is LeadModel)
                return new[] { _RelatedActivities.GetRelatedDataRecordType(this) };
            else if (et is ApplicantModel)
                return new[] { _RelatedActivities.GetRelatedDataRecordType(this) };
            else if (et is EmployeeModel)
                return new[] { _RelatedActivities.GetRelatedDataRecordType(this) };
            else
                return Array.Empty<RelatedDataRecordType>();
        }

        /// <summary>
        /// Nothing to release; the client and settings are left as they are.
        /// </summary>
        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        public override ICrmConfiguration CreateConfiguration() => new OdooConfig(this);

        /// <summary>
        /// A null parameter set returns an empty array instead of throwing.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters is null)
                return Array.Empty<AddressBookRecord>();

            // search all enabled models at once
            var c = (await Task.WhenAll(EnabledModels.Select(et => et.SearchAsync(this, searchParameters))).ConfigureAwait(false))
                .SelectMany(rec => rec);
            // Paging runs after the results of all models are combined and filtered locally. With
            // Offset 10 and Count 5, the records returned are items 11–15 of the combined list,
            // ordered by model and then by each model's own order.
            var records = c
                .Select(e => CreateAbrFromCrmEntity(e))
                .Where(abr => abr.MatchesSearchParameters(searchParameters))
                .Skip(searchParameters.Offset)
                .Take(searchParameters.Count)
                .ToArray();

            // Photos are resolved for the page only. A failure is logged for that record and does
            // not fail the search.
            if (searchParameters.WithPictures)
            {
                // process each photo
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

            return records;
        }

        /// <summary>
        /// With no storage, fresh default settings are used, and nothing is read.
        /// </summary>
        private async Task InitializeSettingsAsync(IKeyValueStorage? storage)
        {
            if (storage is null)
            {
                Settings = new OdooSettings();
            }
            else
            {
                var s = await OdooSettings.LoadAsync(storage).ConfigureAwait(false);
                Settings = s;
            }
        }

        /// <summary>
        /// The upgrade only stamps the current version and saves. No fields are migrated.
        /// </summary>
        private async Task UpgradeSettingsAsync()
        {
            if (CurrentSettingsVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");

                Settings.Version = CurrentSettingsVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Each entity subclass maps to the model that made it. Any other subclass throws
        /// NotSupportedException.
        /// </summary>
        private AddressBookRecord CreateAbrFromCrmEntity(CrmEntity entity)
        {
            return entity switch
            {
                PartnerEntity _ => _Partners.CreateAbrFromEntity(this, entity),
                LeadEntity _ => _Leads.CreateAbrFromEntity(this, entity),
                EmployeeEntity _ => _Employees.CreateAbrFromEntity(this, entity),
                ApplicantEntity _ => _Applicants.CreateAbrFromEntity(this, entity),
                _ => throw new NotSupportedException($"The entity '{entity.GetType().Name}' is not supported"),
            };
        }

        /// <summary>
        /// Matches the record type id against each enabled model's ApiResource. A disabled or
        /// unknown type throws instead of returning null.
        /// </summary>
        private OdooModel GetCrmEntityTypeFromAbr(AddressBookRecord abr)
        {
            return EnabledModels.FirstOrDefault(eet => abr.Type.Id == eet.ApiResource)
                ?? throw new NotSupportedException($"Records of type '{abr.Type.Name}' are either disabled or not supported");
        }

        /// <summary>
        /// Checks meetings, activities, contacts and opportunities in that order and throws if none
        /// matches the id.
        /// </summary>
        private CrmRelatedEntityType GetCrmRelatedEntityTypeFromRelatedDataRecordType(RelatedDataRecordType rdrt)
        {
            if (rdrt.Id == _RelatedMeetings.ApiResource)
                return _RelatedMeetings;
            if (rdrt.Id == _RelatedActivities.ApiResource)
                return _RelatedActivities;
            if (rdrt.Id == _RelatedContacts.ApiResource)
                return _RelatedContacts;
            if (rdrt.Id == _RelatedOpportunities.ApiResource)
                return _RelatedOpportunities;

            throw new NotSupportedException($"Related records of type '{rdrt.Name}' are either disabled or not supported");
        }

        /// <summary>
        /// Builds the actions the record's model supports. For address book records these are show,
        /// create phone activity, and create-and-show. Related records only get show.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord addinRecord)
        {
            if (addinRecord is null)
                throw new ArgumentNullException(nameof(addinRecord));

            var actions = new List<AddinAction>();

            if (addinRecord is AddressBookRecord abr)
            {
                // add actions for enabled models only
                var et = GetCrmEntityTypeFromAbr(abr);
                if (et is null)
                    return actions.ToArray();

                if (et.SupportsShowRecord)
                {
                    // popUrl stays null if the id is missing or cannot be parsed. The show action
                    // is still added.
                    TryGetPopUrl(addinRecord, out var popUrl);
                    actions.Add(new AddinAction(addinRecord, nameof(ShowRecord), AddinActionKind.Default, popUrl)
                    {
                        DisplayText = "Show " + abr.Type.Name,
                        ImageSet = GetImage("Addin", "")
                    });
                }
                if (et.SupportsCreatePhoneActivity)
                {
                    actions.Add(new AddinAction(addinRecord, nameof(CreatePhoneActivity), AddinActionKind.CallAction)
                    {
                        DisplayText = "Create phone activity",
                        ImageSet = GetImage("Call", "")
                    });
                }
                if (et.SupportsCreatePhoneActivityAndShow)
                {
                    actions.Add(new AddinAction(addinRecord, AddinAction.CommonActions.CreatePhoneActivityAndShow, AddinActionKind.CallAction)
                    {
                        DisplayText = "Create and show phone activity",
                        ImageSet = GetImage("Call", "")
                    });
                }
            }
            else if (addinRecord is RelatedDataRecord rdr)
            {
                var et = GetCrmRelatedEntityTypeFromRelatedDataRecordType(rdr.Type);
                if (!et.SupportsShowRecord)
                    return actions.ToArray();

                TryGetPopUrl(addinRecord, out var popUrl);
                actions.Add(new AddinAction(addinRecord, nameof(ShowRecord), AddinActionKind.Default, popUrl)
                {
                    DisplayText = "Show " + rdr.Type.Name,
                    ImageSet = rdr.Icon
                });
            }

            return actions.ToArray();
        }

        /// <summary>
        /// Handles only ShowRecord. The phone activity actions go through DoActivityAction. A null
        /// action reaches the throw.
        /// </summary>
        public Task DoAction(AddinAction addinAction)
        {
            if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
                return ShowRecord(addinAction.Record);

            throw new NotSupportedException($"Doing the action '{addinAction?.Action}' is not supported");
        }

        /// <summary>
        /// The id must be set, because GetPopUrl parses it. Parse errors propagate to the caller.
        /// </summary>
        public Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord is null)
                throw new ArgumentNullException(nameof(addinRecord));
            if (addinRecord.Id is null)
                throw new ArgumentException("Record id is null");

            // open record directly in the crm (if possible and necessary)
            var popUrl = GetPopUrl(addinRecord);
            Platform.Current.OpenUrlInBrowser(popUrl);
            
            return Task.CompletedTask;
        }

        /// <summary>
        /// Never throws: it logs any exception and reports success only when a URL was built.
        /// </summary>
        private bool TryGetPopUrl(AddinRecord record, out string? popUrl)
        {
            popUrl = null;

            try
            {
                if (record?.Id != null)
                    popUrl = GetPopUrl(record);
            }
            catch (Exception ex)
            {
                 Logger.Warning($"Failed to get pop url for record with id '{record?.Id}': {ex.Message}");
            }

            return popUrl != null;
        }

        /// <summary>
        /// Only the number is taken from the id; the model comes from the record's type id. With Id
        /// "PartnerEntity:42" and type id T, the result is the base URL without its trailing
        /// slashes followed by "/web#id=42&amp;model=T".
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord)
        {
            (string id, long entityId) = ParseId(addinRecord.Id!);

            string model;
            if (addinRecord is AddressBookRecord abr)
            {
                model = abr.Type.Id;
            }
            else if (addinRecord is RelatedDataRecord rdr)
            {
                model = rdr.Type.Id;
            }
            else
            {
                throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Popping addin records of type '{0}' is not supported", addinRecord.GetType().Name));
            }

            string entityIdStr = entityId.ToString(CultureInfo.InvariantCulture);
            return Settings.Url.TrimEnd(new[] { '/' }) + "/web#id=" + entityIdStr + "&model=" + model;
        }

        /// <summary>
        /// Needs an address book record paired with a call activity. Any other pairing throws
        /// NotSupportedException before the action name is checked.
        /// </summary>
        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            if (!(addinAction?.Record is AddressBookRecord abr && call is CallActivityObject cao))
                throw new NotSupportedException($"The action/activity pair '{addinAction?.GetType()?.Name}/{call?.GetType()?.Name}' is not supported");

            if (nameof(CreatePhoneActivity).Equals(addinAction?.Action, StringComparison.Ordinal))
                return CreatePhoneActivity(abr, cao);

            if (AddinAction.CommonActions.CreatePhoneActivityAndShow.Equals(addinAction?.Action, StringComparison.Ordinal))
                return CreatePhoneActivity(abr, cao, true);

            throw new NotSupportedException($"Doing the action '{addinAction?.Action}' is not supported");
        }

        /// <summary>
        /// Subject and description are HTML-encoded before they go into the message body, and
        /// description newlines become &lt;br/&gt;. The call start is converted to UTC and sent as
        /// "yyyy-MM-dd HH:mm:ss". The id number of the target record is taken from the record's id.
        /// </summary>
        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false)
        {
            var subject = WebUtility.HtmlEncode(call.Subject);
            var body = WebUtility.HtmlEncode(call.Description)?.Replace(Environment.NewLine, "<br/>");
            var type = record.Type.Id;
            var (_, recordId) = ParseId(record.Id!);
            var message = new
            {
                date = call.Start.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                body = "<p><span class=\"fa fa-phone fa-fw\"></span><span>" + subject + "</span><div class=\"o_mail_note_title\"><strong>Details:</strong></div><div><p>" + body + "</p></div>",
                model = type,
                res_id = recordId,
                message_type = "notification",
                subtype_id = 3,
                author_id = 2
            };

            var l = await Client.CreateAsync("mail.message", message).ConfigureAwait(false);
            // The id the server returns for the new message is wrapped in a related message
            // record, so it can be shown or handed back to the caller.
            AddinRecord msg = new RelatedMessage { Id = l }.GetRelatedDataRecord(_messageType);

            if (showAfterCreate)
                await ShowRecord(msg).ConfigureAwait(false);

            return msg;
        }

        /// <summary>
        /// Looks up the enabled model whose ApiResource equals typeId and lets it build a blank
        /// record.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            OdooModel limm = EnabledModels.FirstOrDefault(et => et.ApiResource == typeId);
            return limm.CreateAbrFromEntity(this, limm.CreateEmptyEntity());
        }

        /// <summary>
        /// Only new records are saved: a record that already has an id throws
        /// NotSupportedException.
        /// </summary>
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord is null)
                throw new ArgumentNullException(nameof(addressBookRecord));
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException("Updating records is not supported");

            // create new record
            OdooModel limm = GetCrmEntityTypeFromAbr(addressBookRecord);
            CrmEntity entity = limm.CreateEntityFromAbr(addressBookRecord);

            // employees need a resource id at creation
            if (entity is EmployeeEntity de)
            {
                var resource = new
                {
                    name = addressBookRecord.ContactName.OrDefaultIfNullOrEmpty(" ")
                };
                var resourceId = await Client.CreateAsync("resource.resource", resource).ConfigureAwait(false);
                de.resource_id = resourceId;
            }

            // create record
            var id = await Client.CreateAsync(limm.ApiResource, entity).ConfigureAwait(false);

            // return saved record
            return addressBookRecord.AssignId(AssembleId(entity.GetType().Name, id));
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException("Deleting records is not supported");
        }

        public ICursor GetCursor(CursorParameters p)
        {
            // A null parameter throws before the cursor is built.
            return new OdooCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }

        /// <summary>
        /// Each related type is searched from index zero. The budget therefore starts at offset +
        /// limit and shrinks by each type's hit count, and the loop stops once it reaches zero. For
        /// example, with offset 5 and limit 10, the budget is 15. If activities return 8, 7 remain.
        /// If opportunities then return 9, the loop stops with 17 results, and items 6–15 are
        /// returned. A type that fails is logged and skipped. If the record is not an address book
        /// record, null is passed on.
        /// </summary>
        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[]? relatedDataTypes, int offset, int limit)
        {
            if (record is null)
                throw new ArgumentNullException(nameof(record));

            var abr = record as AddressBookRecord;
            var results = new List<RelatedDataRecord>();
            var search = new RelatedSearchParameters
            {
                Count = offset + limit,
                WithPictures = true
            };

            foreach (var rdrt in relatedDataTypes ?? Enumerable.Empty<RelatedDataRecordType>())
            {
                try
                {
                    var rels = await FindRelatedDataRecordsAsync(search, abr, rdrt).ConfigureAwait(false);
                    search.Count -= rels.Length;
                    results.AddRange(rels);
                    if (search.Count < 1)
                        break;
                }
                catch (Exception ex)
                {
                    Logger.Warning($"Failed to get related records of type '{rdrt.Id}'. Error: {ex}");
                }
            }

            return results.Skip(offset).Take(limit).ToArray();
        }

        /// <summary>
        /// Works like GetRelatedData, but with no anchor record. It searches a copy so the caller's
        /// parameters are not changed by the count budget.
        /// </summary>
        public async Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[]? relatedDataTypes)
        {
            // search in enabled entity types until we have count from offset records

            if (search is null)
                throw new ArgumentNullException(nameof(search));

            var results = new List<RelatedDataRecord>();
            // need to search crm for all results from index zero
            var searchCopy = new RelatedSearchParameters
            {
                Count = search.Count + search.Offset,
                EmailAddress = search.EmailAddress,
                EndDate = search.EndDate,
                StartDate = search.StartDate,
                WithPictures = search.WithPictures
            };

            foreach (var rdrt in relatedDataTypes ?? Enumerable.Empty<RelatedDataRecordType>())
            {
                try
                {
                    var rels = await FindRelatedDataRecordsAsync(searchCopy, null, rdrt).ConfigureAwait(false);
                    searchCopy.Count -= rels.Length;
                    results.AddRange(rels);
                    if (searchCopy.Count < 1)
                        break;
                }
                catch (Exception ex)
                {
                    Logger.Warning($"Failed to find related records of type '{rdrt.Id}'. Error: {ex}");
                }
            }

            // Offset and Count are applied to the combined results only here. This is why the copy
            // searches Count + Offset records from index zero.
            return results.Skip(search.Offset).Take(search.Count).ToArray();
        }

        /// <summary>
        /// Maps the record type to its related entity type, which throws for unknown ids, and runs
        /// that type's search for the record.
        /// </summary>
        private async Task<RelatedDataRecord[]> FindRelatedDataRecordsAsync(RelatedSearchParameters search, AddressBookRecord? record, RelatedDataRecordType relatedDataType)
        {
            var m = GetCrmRelatedEntityTypeFromRelatedDataRecordType(relatedDataType);
            return await m.SearchAsync(this, search, record).ConfigureAwait(false);
        }
    }
}
