/*
 * Connects the host CRM framework to the ServiceM8 REST API. Load reads the stored settings and
 * upgrades them if they are old. It then turns the enabled type names into record type objects and
 * builds the authenticated HTTP client, so Settings, RecordTypes and Client are only usable after
 * Load. Listing is handed to ServiceM8Cursor, which reads those three members. Adding contacts
 * goes through Save, logging a call as a note goes through DoActivityAction, and editing, deleting
 * and plain actions throw NotSupportedException.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;
using CrmAddin.ServiceM8.Api;
using Newtonsoft.Json.Linq;

namespace CrmAddin.ServiceM8
{
    [CrmAddinDescription(
        Author = "Developer", 
        Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(
        CanCreateActivity = true, 
        CanShowActivity = false, 
        CanShowRecord = false)]
    [CrmAddinModifyFeatureParameters(
        CanAddContact = true, 
        CanEditContact = false)]
    public sealed class ServiceM8Addin 
        : CrmAddinBase, 
          IActionFeature, 
          IActivityActionFeature, 
          ICursorFeature, 
          IModifyFeature
    {
        #region Constants
        private const string AddinDescription = "ServiceM8";
        #endregion

        #region Fields
        /// <summary>
        /// Image sets keyed by the type name passed to GetImage, shared by all add-in instances for
        /// the life of the process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages
            = new ConcurrentDictionary<string, ImageSet>();
        #endregion

        #region Static Members
        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(
                type,
                key =>
                {
                    // Resource names are the add-in description followed by the key, so
                    // GetImage("Note") looks for "ServiceM8Note". A null set or one without images
                    // falls back to the default set, and that fallback is what gets cached for the
                    // key.
                    ImageSet imageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
                    if (imageSet?.Images?.Any() != true)
                    {
                        // Use the default image set.
                        imageSet = ImageSet.FromResourcesOfCallingAssembly("ServiceM8Addin");
                    }
                    return imageSet;
                });
        }

        /// <summary>
        /// The three type names the add-in can handle; also the default for stored settings and the
        /// preselection in the configuration page.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } = {
            ServiceM8ClientContactRecordType.PluralName,
            ServiceM8JobContactRecordType.PluralName,
            ServiceM8StaffRecordType.PluralName
        };
        #endregion

        #region Properties
        /// <inheritdoc />
        public override string Description => AddinDescription;

        /// <summary>
        /// Null until Load has run; becomes a fresh default object when Load is given no storage.
        /// </summary>
        internal ServiceM8Settings Settings { get; private set; }

        /// <summary>
        /// Built once at the end of Load from the credentials in Settings at that moment, so later
        /// changes to Settings reach requests only after Load runs again.
        /// </summary>
        internal ServiceM8ApiClient Client { get; private set; }
        #endregion

        #region Constructors
        /// <inheritdoc />
        public ServiceM8Addin(string id) : base(id) {}
        #endregion

        #region CrmAddinBase overrides
        /// <inheritdoc />
        public override ICrmConfiguration CreateConfiguration()
        {
            return new ServiceM8Config(this);
        }

        /// <inheritdoc />
        public override async Task Load(IKeyValueStorage storage)
        {
            // Settings must exist before the upgrade step and before the record types and the
            // client read from them, hence this order.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            
            await UpgradeSettingsAsync().ConfigureAwait(false);
            
            // Names are matched case-insensitively. A name that matches none of the three types
            // maps to null and is dropped by the Where below, so unknown entries are ignored.
            RecordTypes = Settings.EnabledRecordTypeNames.Select<string, CrmRecordType>(etn =>
            {
                if (etn.Equals(ServiceM8ClientContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                {
                    return new ServiceM8ClientContactRecordType(this);
                }
                if (etn.Equals(ServiceM8JobContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                {
                    return new ServiceM8JobContactRecordType(this);
                }
                if (etn.Equals(ServiceM8StaffRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                {
                    return new ServiceM8StaffRecordType(this);
                }
                return null;
            })
            .Where(rt => rt != null);

            InitializeClient();

            await Client.ListRecordsAsync("staff.json", "first eq 'galnotec'", "-1").ConfigureAwait(false);
        }

        #region Helper methods
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // Without storage the add-in runs on defaults: all supported types enabled, current
            // version, no credentials.
            if (storage == null)
            {
                Settings = new ServiceM8Settings();
            }
            else
            {
                Settings = await ServiceM8Settings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        private async Task UpgradeSettingsAsync()
        {
            // Only settings parsed from stored JSON can be below version 1, because new objects
            // start at CurrentVersion. Those parsed settings carry their storage, so Save writes
            // the bumped version back to where it was read.
            if (1 > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");

                Settings.Version = 1;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        private void InitializeClient()
        {
            // The trailing slash matters: a relative request path such as staff.json then resolves
            // to .../api_1.0/staff.json, whereas without it the last path segment would be
            // replaced.
            const string BaseUrl = "https://api.servicem8.com/api_1.0/";

            HttpClient httpClient 
                = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
            httpClient.BaseAddress = new Uri(BaseUrl);
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // Basic authentication: the header carries the Base64 of the UTF-8 bytes of
            // "username:password" and is sent with every request from this client.
            httpClient.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue(
                    "Basic", 
                    Convert.ToBase64String(
                        Encoding.UTF8.GetBytes($"{Settings.Username}:{Settings.Password}")));

            Client = new ServiceM8ApiClient(httpClient);
        }
        #endregion

        /// <inheritdoc />
        public override Task Unload()
        {
            return Task.CompletedTask;
        }
        #endregion

        #region IActionFeature Members
        /// <inheritdoc />
        public AddinAction[] GetActions(AddinRecord record)
        {
            // Null records, non-address-book records and records whose type is not a CrmRecordType
            // all yield an empty array.
            var answer = new List<AddinAction>();

            if (record != null)
            {
                if (record is AddressBookRecord abr)
                {
                    if (!(abr.Type is CrmRecordType ct))
                        return answer.ToArray();

                    // Each action is offered only when the record's type reports support for it;
                    // its icon comes from GetImage, by type name or by "Note".
                    if (ct.SupportsShowRecord)
                    {
                        answer.Add(
                            new AddinAction(record, 
                                "ShowRecord", 
                                AddinActionKind.Default)
                            {
                                DisplayText = "Show " + ct.Name,
                                ImageSet = GetImage(ct.Name)
                            });
                    }

                    if (ct.SupportsCreatePhoneActivity)
                    {
                        answer.Add(
                            new AddinAction(record,
                                "CreatePhoneActivity",
                                AddinActionKind.CallAction)
                            {
                                DisplayText = "Log phone call",
                                ImageSet = GetImage("Note")
                            });
                    }
                }
            }

            return answer.ToArray();
        }

        /// <inheritdoc />
        public Task DoAction(AddinAction addinAction)
        {
            // Plain actions are rejected; the phone-call note is handled in DoActivityAction
            // instead.
            throw new NotSupportedException();
        }
        #endregion
        
        #region IActivityActionFeature Members
        /// <inheritdoc />
        public async Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // Prefix match on the action name; any other action name skips the note, and the
            // record is returned unchanged.
            if (addinAction?.Action?.StartsWith("CreatePhoneActivity") == true)
            {
                string entityCollectionName = "";
                // The note's target collection comes from the record type id. Company contacts go
                // to company, job contacts to job, and every other address-book type to staff; a
                // record that is not an AddressBookRecord leaves the name empty.
                if (addinAction.Record is AddressBookRecord abr)
                {
                    if (abr.Type.Id == "companycontact.json")
                    {
                        entityCollectionName = "company";
                    }
                    else if (abr.Type.Id == "jobcontact.json")
                    {
                        entityCollectionName = "job";                        
                    }
                    else 
                    {
                        entityCollectionName = "staff";
                    }
                }
                // Only the text after the last colon is sent as the target id, so "x:abc" gives
                // "abc"; an id without a colon is used whole.
                var id = addinAction.Record.Id.Split(':').Last();
                // The note body is the call subject, a blank line, then the description.
                await Client.AddNoteAsync(entityCollectionName, id, call.Subject + Environment.NewLine + Environment.NewLine + call.Description).ConfigureAwait(false);
            }
            return addinAction.Record;
        }
        #endregion

        #region IModifyFeature Members
        /// <inheritdoc />
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // An empty record is made by running the type's own JSON mapping over an empty object,
            // so it gets whatever defaults that mapping fills in.
            return (FindAddressBookRecordTypeById(typeId) as CrmRecordType)
                .GetAddressBookRecordFromJson(new JObject());
        }

        /// <inheritdoc />
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
                throw new ArgumentNullException(nameof(addressBookRecord));

            // A record with an id is taken to exist already; only records without one are sent to
            // the API.
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
            {
                // Don't currently support editing records. Only adding.
                throw new NotSupportedException();
            }

            CrmRecordType recType = addressBookRecord.Type as CrmRecordType;
            // Required fields are checked before any request is made.
            recType.EnsureRequiredFieldsAreSet(addressBookRecord);

            var json = recType.GetJsonFromAddressBookRecord(addressBookRecord);

            // Client contacts are linked to a company by uuid. The company name typed on the
            // record is first turned into a uuid, and the company is created when none matches.
            if (recType is ServiceM8ClientContactRecordType)
            {
                // For company contacts, need to find or create the company separately.

                string companyId = await FindOrCreateCompanyAsync(addressBookRecord.CompanyName).ConfigureAwait(false);

                Logger.Trace($"New company contact will use company id: {companyId}");
                json["company_uuid"] = companyId;
            }

            // The API returns the new record's uuid. It is wrapped in a minimal JSON object so the
            // type can build the address-book id from it the way it does from API JSON.
            var id = await Client.AddRecordAsync(recType.Id, json).ConfigureAwait(false);

            return addressBookRecord.AssignId(
                recType.GetAbrIdFromJson(
                    new JObject(
                        new JProperty("uuid", id))));
        }

        private async Task<string> FindOrCreateCompanyAsync(string companyName)
        {
            // The company lookup uses the API's filter syntax, with single quotes in the name
            // doubled, so O'Brien becomes name eq 'O''Brien'. "-1" is the start cursor value used
            // by every list call here.
            const string clientPluralName = "company.json";

            ListResponse response = await Client.ListRecordsAsync(clientPluralName, $"name eq '{companyName.Replace("'", "''")}'", "-1")
                                                .ConfigureAwait(false);
            // A null or empty result falls through to creating the company; with several matches,
            // the first one's uuid is used.
            if (response.Records?.Length > 0)
            {
                // Get the first one. Assume there won't be multiple companies with the same name.

                Logger.Trace("Found an existing client named: " + companyName);
                return (string)response.Records[0]["uuid"];
            }

            // Couldn't find an existing one, need to create one.

            Logger.Trace("Creating a new client named: " + companyName);
            // Creates the company with only a name and returns the uuid the API hands back.
            return await Client.AddRecordAsync(clientPluralName, new JObject(new JProperty("name", companyName)))
                               .ConfigureAwait(false);
        }

        /// <inheritdoc />
        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region ICursorFeature Members
        /// <inheritdoc />
        public bool SupportsDelta { get { return false; } }

        /// <inheritdoc />
        public ICursor GetCursor(CursorParameters p)
        {
            // A null parameter object throws before any cursor, and so before any background
            // fetch, is started.
            return new ServiceM8Cursor(
                this, 
                p ?? throw new ArgumentNullException(nameof(p)));
        }
        #endregion
    }
}
