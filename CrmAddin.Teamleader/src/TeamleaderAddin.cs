/*
 * Connects a telephony client to the Teamleader CRM as an add-in that searches, shows and creates
 * contacts and companies and logs calls against them. Load must run first: it reads and
 * version-stamps the settings, builds an OAuth-authorized API client, fetches activity types and
 * custom telephone field definitions, and picks the enabled entity types; Search, Save and the
 * actions all depend on that state. Record ids are compact JSON carrying the pop URL, record type
 * and Teamleader id, built by ConstructId and read back by ParseId. The two entity-type instances
 * are static, so their custom phone descriptors are shared by every add-in instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using CrmAddin.Teamleader.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Teamleader
{
    /// <summary>
    /// Exposes Teamleader records to the host through the action, activity-action, cursor, modify
    /// and search features; the attributes allow activity creation, record display and contact
    /// adding, but not activity display or contact editing.
    /// </summary>
    [CrmAddinDescription(Author = "JD", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = false, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class TeamleaderAddin :
        CrmAddinBase,
        IActionFeature,
        IActivityActionFeature,
        ICursorFeature,
        IModifyFeature,
        ISearchFeature
    {
        #region Static members

        private const string AddinDescription = "Teamleader";

        private static readonly CompanyEntityType _Companies = new CompanyEntityType();
        private static readonly ContactEntityType _Contacts = new ContactEntityType();

        /// <summary>
        /// Load keeps only the entries whose PluralName appears in the settings, preserving this
        /// order, so companies come before contacts in search results.
        /// </summary>
        internal static IEnumerable<CrmEntityType> SupportedEntityTypes = new CrmEntityType[]
        {
            _Companies,
            _Contacts
        };

        /// <summary>
        /// Reads an id made by ConstructId; a missing property comes back as null, and text that is
        /// not a JSON object makes JObject.Parse throw, which TryGetPopUrl catches but ShowRecord
        /// and CreatePhoneActivity do not.
        /// </summary>
        internal static (String popUrl, String type, String id) ParseId(String id)
        {
            var jo = JObject.Parse(id);
            return ((String)jo["PopUrl"], (String)jo["Type"], (String)jo["Id"]);
        }

        internal static String ConstructId(String popUrl, String recType, String id)
        {
            // ConstructId("u", "contact", "42") yields {"PopUrl":"u","Type":"contact","Id":"42"}
            // on one line because of Formatting.None.
            return new JObject(new JProperty("PopUrl", popUrl), new JProperty("Type", recType), new JProperty("Id", id)).ToString(Formatting.None);
        }

        #endregion

        #region Instance members

        private OAuthClient? _oauth;
        /// <summary>
        /// Filled during Load and used only to find the activity type named "call" for logged phone
        /// calls.
        /// </summary>
        private NamedId[] _activityTypes;

        public override String Description => AddinDescription;

        internal IWebServerExtensibility? WebServer { get; }
        internal TeamleaderSettings Settings { get; private set; }
        /// <summary>
        /// Stays null until Load runs, so every search, save or action before Load fails.
        /// </summary>
        internal IEnumerable<CrmEntityType> EnabledEntityTypes { get; private set; } = null!;

        internal ApiClient Client { get; private set; }

        public TeamleaderAddin(String id, IWebServerExtensibility webServer)
            : base(id)
        {
            WebServer = webServer;
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new TeamleaderConfig(this);
        }

        /// <summary>
        /// With no storage the add-in runs on default settings, which are not loaded from anywhere.
        /// </summary>
        private async Task InitializeSettingsAsync(IKeyValueStorage? storage)
        {
            if (storage == null)
            {
                Settings = new TeamleaderSettings();
            }
            else
            {
                Settings = await TeamleaderSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        private async Task UpgradeSettingsAsync()
        {
            // Only stamps the newer version number and saves; older settings carry no other
            // changes here.
            if (TeamleaderSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = TeamleaderSettings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override async Task Load(IKeyValueStorage? storage)
        {
            // Settings must exist before the client is built, because the OAuth client takes its
            // id, secret and stored tokens from them.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);
            await InitClientAsync().ConfigureAwait(false);

            // Record type ids are the ApiResource names, which is what GetCrmEntityTypeFromAbr and
            // CreateEmptyRecord later match against.
            EnabledEntityTypes = SupportedEntityTypes.Where(et => Settings.EnabledEntityTypeNames.Contains(et.PluralName)).ToArray();
            RecordTypes = EnabledEntityTypes.Select(et =>
                new AddressBookRecordType(this, et.ApiResource, et.SingularName, et.SupportsCreate));
        }

        private async Task InitClientAsync()
        {
            _oauth = TeamleaderOAuth.CreateOAuthClient(this, Settings.ClientId, Settings.ClientSecret, Settings.Tokens);
            // Saves refreshed tokens back into the settings so the next Load starts with them; if
            // the tokens or their JSON are null, the stored value becomes null.
            _oauth.TokensChanged += async (sender, e) =>
            {
                Settings.Tokens = _oauth.Tokens?.Json?.ToString();
                await Settings.Save().ConfigureAwait(false);
            };
            // Every request through this client passes the handler that adds OAuth authorization.
            var client = HttpClientFactory.Default.CreateHttpClient(hch => TeamleaderOAuth.CreateAuthorizingHandler(hch, this, _oauth));
            Client = new ApiClient(client);
            // These API calls run inside Load, so a failure here makes Load itself fail.
            _activityTypes = await Client.ListAllActivityTypesAsync().ConfigureAwait(false);

            await LoadCustomFieldDescriptorsAsync().ConfigureAwait(false);
        }

        private async Task LoadCustomFieldDescriptorsAsync()
        {
            var definitions = await Client.ListAllCustomFieldDefinitionsAsync().ConfigureAwait(false);
            // Only custom fields of type "telephone" in the contact or company context become
            // phone descriptors; the "contactcustom-" or "companycustom-" prefix plus the
            // definition id keeps their keys distinct, and all share the standard phone ordinal.
            var contactDescriptors = definitions.Where(def => def.Context == "contact" && def.Type == "telephone")
                .Select(def => new AddressBookFieldDescriptor("contactcustom-" + def.Id, FieldType.Phone, FieldWellKnownName.Phone, def.Label, AddressBookFieldDescriptor.Phone.Ordinal));
            var companyDescriptors = definitions.Where(def => def.Context == "company" && def.Type == "telephone")
                .Select(def => new AddressBookFieldDescriptor("companycustom-" + def.Id, FieldType.Phone, FieldWellKnownName.Phone, def.Label, AddressBookFieldDescriptor.Phone.Ordinal));
            // Clearing before adding stops a second Load from duplicating descriptors in the
            // shared static lists.
            _Companies.CustomPhoneFieldDescriptors.Clear();
            _Companies.CustomPhoneFieldDescriptors.AddRange(companyDescriptors);
            _Contacts.CustomPhoneFieldDescriptors.Clear();
            _Contacts.CustomPhoneFieldDescriptors.AddRange(contactDescriptors);
        }

        public override Task Unload()
        {
            _oauth?.Dispose();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Chooses the entity type by the entity's runtime class; any other CrmEntity subclass
        /// throws NotSupportedException.
        /// </summary>
        internal AddressBookRecord GetAbrFromCrmEntity(CrmEntity entity)
        {
            if (entity is CompanyEntity)
            {
                return _Companies.CreateAbrFromEntity(this, entity);
            }
            else if (entity is ContactEntity)
            {
                return _Contacts.CreateAbrFromEntity(this, entity);
            }
            throw new NotSupportedException();
        }

        private CrmEntityType GetCrmEntityTypeFromAbr(AddressBookRecord abr)
        {
            // Throws rather than returning null when the record's type id matches no enabled
            // entity type.
            return EnabledEntityTypes.FirstOrDefault(eet => abr.Type.Id == eet.ApiResource)
                ?? throw new NotSupportedException($"Records of type '{abr.Type.Name}' are either disabled or not supported.");
        }

        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            // Image fields may hold a pending Task<RawImage?>; each one is awaited in turn and its
            // result replaces the task in the field.
            foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
            {
                if (field.Value is Task<RawImage?> pic)
                {
                    var value = await pic.ConfigureAwait(false);
                    field.Value = value;
                }
            }
        }

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null)
            {
                return Array.Empty<AddressBookRecord>();
            }

            // Each enabled entity type is searched at the same time; the lists are joined in
            // EnabledEntityTypes order and then paged. For example, with 8 companies, 12 contacts,
            // Offset 5 and Count 10, the page is the last 3 companies and the first 7 contacts.
            var results = await Task.WhenAll(EnabledEntityTypes.Select(et => et.SearchAsync(this, searchParameters))).ConfigureAwait(false);
            var records = results
                .SelectMany(rec => rec)
                .Skip(searchParameters.Offset)
                .Take(searchParameters.Count);

            if (Settings.RetrieveExtraData)
            {
                // Fetches each paged record again by id, all at once, so the result carries the
                // full detail that search results lack; only the page is refetched, not every hit.
                records = await Task.WhenAll(records
                    .Select(async e => e is CompanyEntity ? await _Companies.GetAsync(this, e.GetId(), searchParameters.WithPictures)
                                                          : await _Contacts.GetAsync(this, e.GetId(), searchParameters.WithPictures))).ConfigureAwait(false);
            }

            // ToArray makes the mapping run once, so the photo step below changes the same records
            // that are returned.
            var abrs = records
                .Select(e => GetAbrFromCrmEntity(e))
                .ToArray();

            if (searchParameters.WithPictures)
            {
                // The try/catch logs a failed photo load for a record, and the other records are
                // still returned.
                await Task.WhenAll(abrs.Select(async abr => { try { await AwaitPhotosAsync(abr).ConfigureAwait(false); } catch (Exception ex) { Logger.Exception(ex); } })).ConfigureAwait(false);
            }

            return abrs;
        }

        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();

            if (record is AddressBookRecord abr)
            {
                var cet = GetCrmEntityTypeFromAbr(abr);
                if (cet == null)
                {
                    return actions.ToArray();
                }
                if (cet.SupportsShowRecord)
                {
                    // popUrl is null when the record has no id or the id is not valid JSON; the
                    // action is still offered.
                    var popUrl = TryGetPopUrl(record, out String popUrl2) ? popUrl2 : null;
                    // The image resource name is the add-in description followed by the type name,
                    // for example "TeamleaderContact" for a type named "Contact".
                    actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, popUrl) { DisplayText = $"Show {abr.Type.Name}", ImageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + abr.Type.Name) });
                }
                if (cet.SupportsCreatePhoneActivity)
                {
                    // The action string must match the one DoActivityAction checks.
                    actions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null) { DisplayText = "Create phone activity", ImageSet = ImageSet.FromResourcesOfCallingAssembly("TeamleaderCall") });
                }
            }

            return actions.ToArray();
        }

        /// <summary>
        /// Any parsing error is logged as a warning and gives false with popUrl null.
        /// </summary>
        private static Boolean TryGetPopUrl(AddinRecord record, out String popUrl)
        {
            popUrl = null;
            try
            {
                if (record?.Id != null)
                {
                    popUrl = ParseId(record.Id).popUrl;
                }
            }
            catch (Exception ex)
            {
                Logger.Warning($"Failed to get pop url for record with id '{record?.Id}': {ex.Message}");
            }
            return popUrl != null;
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Only ShowRecord is handled here; the phone-activity action comes through
            // DoActivityAction.
            if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction!.Record);
            }

            throw new NotImplementedException();
        }

        public static Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }

            Platform.Current.OpenUrlInBrowser(ParseId(addinRecord.Id).popUrl);
            return Task.CompletedTask;
        }

        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // Both a call activity and an address book record are required; anything else throws.
            if (call is not CallActivityObject activity || addinAction?.Record is not AddressBookRecord abr)
            {
                throw new NotSupportedException();
            }

            if ("CreatePhoneActivity".Equals(addinAction.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivity(abr, activity);
            }

            throw new NotSupportedException();
        }

        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call)
        {
            // The record id supplies the Teamleader type and id used to link the new event to that
            // record.
            var (popUrl, recType, id) = ParseId(record.Id);

            // ActivityTypeId is null if no activity type is named "call". A call starting at 10:00
            // lasting 5 minutes gives an event ending at 10:05.
            var calendarEvent = new CalendarEvent
            {
                ActivityTypeId = _activityTypes?.FirstOrDefault(a => a.Name == "call")?.Id,
                Title = call.Description,
                StartsAt = call.Start,
                EndsAt = call.Start + call.Duration,
                Links = new[] { new RecordRef { Type = recType, Id = id } }
            };
            var eventRef = await Client.CreateEventAsync(calendarEvent).ConfigureAwait(false);

            // The event must be created first because the time tracking entry points to it as its
            // subject. Duration is truncated to whole seconds, so 90.7 seconds becomes 90.
            var timeTracking = new TimeTracking
            {
                StartedAt = call.Start,
                Description = call.Subject,
                Duration = (int)call.Duration.TotalSeconds,
                Invoiceable = false,
                Subject = eventRef,
            };
            var ttRef = await Client.AddTimeTrackingAsync(timeTracking).ConfigureAwait(false);
            Logger.Debug($"Added time tracking record {ttRef.Id} and event {eventRef.Id}");
            return null;
        }

        /// <summary>
        /// typeId is compared with ApiResource, the id given to each record type in Load.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(String typeId)
        {
            var cet = EnabledEntityTypes.FirstOrDefault(et => et.ApiResource == typeId);
            var entity = cet.CreateEmptyEntity();
            return cet.CreateAbrFromEntity(this, entity);
        }

        /// <summary>
        /// Keeps ASCII digits and spaces, allows '+' only as the first character, and keeps '-'
        /// only right after a digit. Null or empty input is returned as is. For example "+32 (9)
        /// 123-45-67" becomes "+32 9 123-45-67", and "1--2" becomes "1-2".
        /// </summary>
        internal static String FixTel(String tel)
        {
            if (String.IsNullOrEmpty(tel))
            {
                return tel;
            }

            var sb = new StringBuilder(tel.Length);
            var c = tel[0];
            if (c == '+' || c == ' ' || ('0' <= c && c <= '9'))
            {
                sb.Append(c);
            }
            var isDigit = Char.IsDigit(c);
            for (var i = 1; i < tel.Length; i++)
            {
                c = tel[i];
                if (('0' <= c && c <= '9') || (' ' == c || (('-' == c) && isDigit)))
                {
                    sb.Append(c);
                }
                isDigit = Char.IsDigit(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Only creates new records; a record that already has an id throws. After creating, the
        /// record is read back from the API so the returned record holds the stored values.
        /// </summary>
        public async Task<AddressBookRecord?> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
            {
                throw new ArgumentNullException(nameof(addressBookRecord));
            }

            if (!String.IsNullOrEmpty(addressBookRecord.Id))
            {
                throw new NotSupportedException();
            }

            var cet = GetCrmEntityTypeFromAbr(addressBookRecord);
            CrmEntity entity = cet.CreateEntityFromAbr(addressBookRecord);
            if (cet is ContactEntityType)
            {
                var newContact = await Client.AddContactAsync(entity as ContactEntity).ConfigureAwait(false);
                // The contact is linked to the named company, found or created, with the record's
                // job title as its position.
                if (!String.IsNullOrEmpty(addressBookRecord.CompanyName))
                {
                    var companyId = await GetOrAddCompanyAsync(addressBookRecord.CompanyName).ConfigureAwait(false);
                    await Client.LinkContactToCompanyAsync(newContact.Id, companyId, addressBookRecord.GetValue<String>(AddressBookFieldDescriptor.JobTitle), false).ConfigureAwait(false);
                }

                var contact = await Client.GetContactAsync(newContact.Id).ConfigureAwait(false);
                return _Contacts.CreateAbrFromEntity(this, contact);
            }
            else
            {
                var newCompany = await Client.AddCompanyAsync(entity as CompanyEntity).ConfigureAwait(false);
                var company = await Client.GetCompanyAsync(newCompany.Id).ConfigureAwait(false);
                return _Companies.CreateAbrFromEntity(this, company);
            }
        }

        private async Task<String> GetOrAddCompanyAsync(String companyName)
        {
            // The first search hit for the name is reused, so a new contact joins an existing
            // company instead of creating a duplicate; a new company is created only when the
            // search returns nothing.
            var results = await _Companies.SearchAsync(this, new SearchParameters { Names = new[] { companyName }, Count = 1, WithPictures = false }).ConfigureAwait(false);
            if (results != null && results.Any())
            {
                return results.First().GetId();
            }
            var companyRef = await Client.AddCompanyAsync(new CompanyEntity
            {
                Name = companyName,
            }).ConfigureAwait(false);
            return companyRef.Id;
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Cursors never report changes since an earlier pass.
        /// </summary>
        public bool SupportsDelta => false;

        public ICursor GetCursor(CursorParameters p)
        {
            // A null parameter object throws before any cursor is built.
            return new TeamleaderCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }

        #endregion
    }
}
