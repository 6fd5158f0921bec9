/*
 * Connects the host's CRM add-in framework to the Zendesk Sell REST API for contacts and leads.
 * Load must run first: it reads or creates settings, raises their version, builds a
 * bearer-authenticated HttpClient, and then fetches custom field names for each enabled record
 * type to build RecordTypes. Search, GetActions and Save then work through those record types and
 * the shared Client. Actions can open a record's web page in the browser or post a call activity
 * built from the call's duration, direction and phone number. Saving a new contact that has a
 * company name also links it to an organization contact, which is found by name or created first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;

using CrmAddin.Zendesk.Sell.Api;

using Newtonsoft.Json.Linq;

using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Zendesk.Sell
{
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    [CrmAddinActionFeatureParameters(CanShowRecord = true, CanCreateActivity = true, CanShowActivity = true)]
    [CrmAddinDescription(Author = Author, Description = AddinDescription)]
    public sealed class ZendeskSellAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature
    {
        private const string Author = "J. Doe";
        private const string AddinDescription = "Zendesk Sell";

        /// <summary>
        /// This cache is shared by every add-in instance and is keyed by image type name, so each
        /// type's image set is loaded from resources once and then reused.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages =
            new ConcurrentDictionary<string, ImageSet>();
        internal static ImageSet GetImage(string type)
        {
            // GetOrAdd runs the factory only for keys that are not yet cached. Under concurrent
            // calls the factory may run more than once, but only one result is kept.
            return _cachedImages.GetOrAdd(type, new Func<string, ImageSet>(key =>
            {
                ImageSet imageSet = ImageSet.FromResourcesOfCallingAssembly("ZendeskSell" + key);
                // If no resource named with the type suffix holds any images, the generic add-in
                // image set is used instead. That fallback is what gets cached for the key.
                if (imageSet?.Images?.Any() != true)
                {
                    imageSet = ImageSet.FromResourcesOfCallingAssembly("ZendeskSellAddin");
                }

                return imageSet;
            }));
        }

        public ZendeskSellAddin(string id) : base(id) { }

        public override string Description => AddinDescription;

        public bool SupportsDelta => false;

        internal ZendeskSellApiClient Client { get; private set; }
        internal ZendeskSellSettings Settings { get; private set; }

        /// <summary>
        /// These names are offered in the configuration and preselected when the settings hold
        /// none. InitializeRecordTypesAsync checks the enabled names against the literals
        /// "Contacts" and "Leads", so a type is enabled only when its stored name equals one of
        /// them.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } = new[]
        {
            ContactRecordType.PluralName,
            LeadRecordType.PluralName
        };

        public override ICrmConfiguration CreateConfiguration() { return new ZendeskSellConfig(this); }

        /// <summary>
        /// The order matters. Settings must exist before the upgrade and before the client reads
        /// the access token, and the client must exist before the record types request their custom
        /// fields.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);

            await UpgradeSettingsAsync().ConfigureAwait(false);

            InitializeApiClient();
            await InitializeRecordTypesAsync().ConfigureAwait(false);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // A null storage gives default settings that are not attached to any storage.
            if (storage == null)
            {
                Settings = new ZendeskSellSettings();
            }
            else
            {
                Settings = await ZendeskSellSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        private async Task UpgradeSettingsAsync()
        {
            // Settings older than version 1, such as version 0, are stamped 1 and written back, so
            // later loads skip this step.
            if (1 > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");

                Settings.Version = 1;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Makes text usable as a parenthesised User-Agent comment. Printable ASCII from 32 to 126
        /// passes through, other whitespace becomes a space, and any other character becomes '?'.
        /// For example, "App (x)\t" becomes "App \(x\) ".
        /// </summary>
        private static string GetValidComment(string comment)
        {
            StringBuilder validComment = new StringBuilder(comment.Length);

            for (int i = 0; i < comment.Length; ++i)
            {
                char c = comment[i];

                if (c > 31 && c < 127)
                {
                    if (c == '\\' || c == '(' || c == ')')
                    {
                        // escape invalid characters
                        validComment.Append('\\');
                    }
                }
                else if (char.IsWhiteSpace(c))
                {
                    c = ' ';
                }
                else
                {
                    c = '?';
                }

                validComment.Append(c);
            }

            return validComment.ToString();
        }

        private void InitializeApiClient()
        {
            // The factory's handler is passed through CreateLoggingHttpHandler before the client
            // is built.
            HttpClient client = HttpClientFactory.Default.CreateHttpClient(
                hch => CreateLoggingHttpHandler(hch));
            client.BaseAddress = new Uri("https://api.getbase.com/v2/");
            client.DefaultRequestHeaders.Host = client.BaseAddress.Host;

            AssemblyName addinAssemblyName = typeof(ZendeskAddin).Assembly.GetName();
            AssemblyName applicationAssemblyName = (Assembly.GetEntryAssembly() ?? typeof(ZendeskSellAddin).Assembly).GetName();

            // The host's app name, version and product code are cleaned by GetValidComment so that
            // the comment can be parsed as part of the User-Agent header.
            string comment = GetValidComment($"{UcEnvironment.AppName} v{UcEnvironment.Version} {UcEnvironment.ProductCode}");

            // If the composed product token and comment are rejected by TryParseAdd, a fixed
            // fallback value is added instead, so requests still carry a User-Agent.
            if (!client.DefaultRequestHeaders.UserAgent.TryParseAdd(
                $"{nameof(ZendeskSellAddin)}/{addinAssemblyName.Version} ({comment})"))
            {
                client.DefaultRequestHeaders.UserAgent.TryParseAdd("Venus/4");
            }

            // The access token is set as the bearer header only here, so a changed token takes
            // effect only after Load runs again.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.AccessToken);

            Client = new ZendeskSellApiClient(client);
        }

        private async Task InitializeRecordTypesAsync()
        {
            // Each enabled type costs one custom-field request. If neither name is enabled,
            // RecordTypes ends up empty.
            List<CrmRecordType> recordTypes = new List<CrmRecordType>();

            if (Settings.EnabledRecordTypeNames.Contains("Contacts"))
            {
                IEnumerable<string> customFieldNames = await Client.GetCustomFieldsAsync("contact").ConfigureAwait(false);
                recordTypes.Add(new ContactRecordType(this, customFieldNames));
            }

            if (Settings.EnabledRecordTypeNames.Contains("Leads"))
            {
                IEnumerable<string> customFieldNames = await Client.GetCustomFieldsAsync("lead").ConfigureAwait(false);
                recordTypes.Add(new LeadRecordType(this, customFieldNames));
            }

            RecordTypes = recordTypes;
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

            IEnumerable<CrmRecordType> usableRecodTypes = RecordTypes.Select(rt => rt as CrmRecordType);

            // Every record type is queried at once, and each query returns all of its matches
            // before paging is applied.
            IEnumerable<Task<IEnumerable<AddressBookRecord>>> tasks = from rt in usableRecodTypes
                                                                      select rt.SearchAsync(searchParameters);

            IEnumerable<AddressBookRecord>[] enumerables = await Task.WhenAll(tasks).ConfigureAwait(false);

            // Results are joined in RecordTypes order and then paged over the merged list. For
            // example, with 3 contacts and 4 leads, an Offset of 2 and a Count of 3 give the third
            // contact and the first two leads.
            return enumerables.SelectMany(rec => rec)
                              .Skip(searchParameters.Offset)
                              .Take(searchParameters.Count)
                              .ToArray();
        }

        public AddinAction[] GetActions(AddinRecord record)
        {
            var ret = new List<AddinAction>();
            // Only address book records whose Type is a CrmRecordType get actions. Any other
            // record gets an empty array.
            if(record is AddressBookRecord abRecord) {
                if (!(abRecord.Type is CrmRecordType recordType))
                {
                    return ret.ToArray();
                }
                // This text serves as both the label suffix and the image key. It is "Lead" for
                // leads; otherwise it is the record's ContactType, or the type's Name when
                // ContactType is null or empty.
                string typeString = recordType is LeadRecordType ? "Lead" : (abRecord.ContactType).OrDefaultIfNullOrEmpty(recordType.Name);

                if (recordType.SupportsShowRecord) {
                    // The pop URL is computed when the action is built. GetImage falls back to the
                    // generic image when no type-specific one exists.
                    ret.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record)) { DisplayText = "Show " + typeString, ImageSet = GetImage(typeString) });
                }

                if (recordType.SupportsCreatePhoneActivity)
                {
                    // Both call actions have no URL. They are carried out by DoActivityAction, not
                    // by DoAction.
                    ret.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null) { DisplayText = "Create phone activity", ImageSet = GetImage("Call") });
                    ret.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, null) { DisplayText = "Create phone activity and show " + typeString, ImageSet = GetImage("Call") });
                }
            }
            return ret.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Only "ShowRecord" is handled here. A null action, or any other action name, throws
            // NotSupportedException.
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }

            throw new NotSupportedException();
        }

        private static Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }

            string popUrl = GetPopUrl(addinRecord);

            Platform.Current.OpenUrlInBrowser(popUrl);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds a record's web page address from its Id, returning null when the Id is null or
        /// empty or has nothing after its last '/'. Ids that start with "contacts/" get an extra
        /// "crm/" path segment, and other Ids are appended directly.
        /// </summary>
        private static string GetPopUrl(AddinRecord addinRecord)
        {
            if (addinRecord == null || string.IsNullOrEmpty(addinRecord?.Id))
            {
                return null;
            }

            // For example, an Id of "leads/" leaves an empty tail after the last slash, so no URL
            // is produced.
            if (addinRecord.Id.Substring(addinRecord.Id.LastIndexOf('/') + 1).Length == 0)
            {
                return null;
            }

            if (addinRecord is AddressBookRecord abRecord)
            {
                if (abRecord.Id.StartsWith("contacts/"))
                {
                    return $"https://app.futuresimple.com/crm/{(abRecord).Id}";
                }
                
                return $"https://app.futuresimple.com/{(abRecord).Id}";
            }

            // Records that are not address book records are logged and produce no URL.
            Logger.Error($"Cannot pop unsupported record type: {addinRecord.GetType().Name}");
            return null;
        }

        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // Only a call activity against an address book record is accepted. Anything else
            // throws NotSupportedException.
            if (!(call is CallActivityObject callActivity) ||
                !(addinAction?.Record is
                AddressBookRecord addressBookRecord))
            {
                throw new NotSupportedException();
            }

            // Both call action names share this prefix, and only the exact
            // "CreatePhoneActivityAndShow" name also opens the record afterwards.
            if (addinAction.Action?.StartsWith("CreatePhoneActivity", StringComparison.Ordinal) == true)
            {
                return CreatePhoneActivity(addressBookRecord, callActivity, addinAction.Action == "CreatePhoneActivityAndShow");
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Posts one entry to the "calls" collection, linked to the lead or contact through its
        /// numeric id, and returns the same record object unchanged.
        /// </summary>
        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false)
        {
            string relatedType;

            switch (record.Type)
            {
                case LeadRecordType _:
                    relatedType = "lead";
                    break;

                case ContactRecordType _:
                    relatedType = "contact";
                    break;

                default:
                    throw new NotSupportedException("Calls can only be logged against lead and contact records. Record type given: " + record.Type?.GetType()?.Name);
            }
            
            // The numeric id is the text after the last '/'. For example, "contacts/123" gives
            // 123, while a non-numeric tail such as "abc" throws ArgumentException.
            if (!long.TryParse(record.Id.Substring(record.Id.LastIndexOf('/') + 1), out long id))
            {
                throw new ArgumentException($"Record id must be an integer: {record.Id.Substring(record.Id.LastIndexOf('/') + 1)}");
            }

            string contactTel = "";
            if (call.CausesActivity != CausesActivityContact.Unknown)
            {
                // The number logged is that of the contact that caused the activity, so a Called
                // cause takes the called number and otherwise the caller's number.
                contactTel = (call.CausesActivity == CausesActivityContact.Called ? call.Called.DisplayTel : call.Caller.DisplayTel);
            } else
            {
                // Without a cause, an incoming call uses the caller's number and an outgoing call
                // uses the called number. Any other direction leaves the number empty for the
                // fallback below.
                Logger.Warning("The contact that caused the call activity was not specified. Attempting to calculate phone number from call direction.");
                if (call.Direction == CallDirection.Incoming)
                {
                    contactTel = call.Caller?.DisplayTel;
                }
                else if (call.Direction == CallDirection.Outgoing)
                {
                    contactTel = call.Called?.DisplayTel;
                }
                else
                {
                    Logger.Warning($"Cannot calculate phone number from call direction of {call.Direction}.");
                }
            }
            // The fallback order is the caller's number, then the called number, then the literal
            // "(Unknown)", so to_tel is never empty.
            if (string.IsNullOrEmpty(contactTel))
            {
                if (!string.IsNullOrEmpty(call.Caller?.DisplayTel))
                {
                    Logger.Warning("Cannot determine the phone number to use for the call activity. Falling back to caller tel.");
                    contactTel = call.Caller?.DisplayTel;
                }
                else if (!string.IsNullOrEmpty(call.Called?.DisplayTel))
                {
                    Logger.Warning("Cannot determine the phone number to use for the call activity, and caller tel is unavailable. Falling back to called tel.");
                    contactTel = call.Called?.DisplayTel;
                }
                else
                {
                    Logger.Warning("Cannot determine the phone number to use for the call activity. Caller and called tels are both unavailable. Falling back to '(Unknown').");
                    contactTel = "(Unknown)";
                }
            }

            // Line endings are reduced to "\n", and the duration is truncated to whole seconds, so
            // 90.7 seconds becomes 90. call_direction is true only for incoming calls.
            var data = JObject.FromObject(new
            {
                content = call.Description.Replace("\r\n", "\n"),
                duration = (int)call.Duration.TotalSeconds,
                call_direction = call.Direction == CallDirection.Incoming,
                to_tel = contactTel,
                contacted_at = call.Start,
                related_type = relatedType,
                related_id = id
            });

            // "missed" is sent as false only for completed calls. For other calls the field is
            // left out.
            if (call.Completed)
            {
                data.Add("missed", false);
            }

            await Client.AddRecordAsync("calls", data).ConfigureAwait(false);

            // The record is opened only after the API call has finished.
            if ( showAfterCreate == true)
            {
                await ShowRecord(record).ConfigureAwait(false);
            }

            return record;
        }

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // Builds an unsaved record by converting an empty JSON object through the record type
            // found by typeId.
            return (FindAddressBookRecordTypeById(typeId) as CrmRecordType).GetAddressBookRecordFromJson(new JObject());
        }

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
            {
                throw new ArgumentNullException(nameof(addressBookRecord));
            }

            // Only new records, which have an empty Id, are saved. A record that already has an Id
            // throws NotSupportedException.
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
            {
                throw new NotSupportedException();
            }

            CrmRecordType recType = addressBookRecord.Type as CrmRecordType;

            recType.EnsureRequiredFieldsAreSet(addressBookRecord);

            JObject json = recType.GetJsonFromAddressBookRecord(addressBookRecord);

            // A contact with a company name but no first or last name is itself created as an
            // organization. Otherwise the contact is linked through contact_id to an organization
            // that is found by name or created first.
            if (recType is ContactRecordType && !string.IsNullOrEmpty(addressBookRecord.CompanyName))
            {
                if (string.IsNullOrEmpty(addressBookRecord.FirstName) && string.IsNullOrEmpty(addressBookRecord.LastName))
                {
                    json["is_organization"] = true;
                }
                else
                {
                    long organizationId = await FindIdOfContactOrganizationByNameAsync(addressBookRecord.CompanyName).ConfigureAwait(false);

                    // A result of 0 means the lookup found nothing, so an organization is created
                    // and its id is read from the response.
                    if (organizationId == 0)
                    {
                        Logger.Info($"Creating new organization named {addressBookRecord.CompanyName} for new contact {addressBookRecord.ContactName}.");

                        JObject organization = new JObject(
                            new JProperty("name", addressBookRecord.CompanyName),
                            new JProperty("is_organization", true));

                        JObject organizationJson = await Client.AddRecordAsync("contacts", organization).ConfigureAwait(false);
                        organizationId = (long)organizationJson["id"];
                    }
                    else
                    {
                        Logger.Debug($"Found existing organization {organizationId} for new contact {addressBookRecord.ContactName}.");
                    }

                    json["contact_id"] = organizationId;
                }
            }

            JObject recordJson = await Client.AddRecordAsync(recType.Id, json).ConfigureAwait(false);

            // The returned record is rebuilt from the server response, so it carries the Id and
            // field values the server assigned.
            addressBookRecord = recType.GetAddressBookRecordFromJson(recordJson);

            return addressBookRecord;
        }

        /// <summary>
        /// Asks for at most one contact that has is_organization set to true and the given name. It
        /// returns that contact's id, or 0 when nothing comes back or the result has no "id".
        /// </summary>
        private async Task<long> FindIdOfContactOrganizationByNameAsync(string orgName)
        {
            // Parsing an empty string gives an empty, writable collection whose ToString
            // URL-encodes the values.
            NameValueCollection query = HttpUtility.ParseQueryString(string.Empty);
            query["per_page"] = "1";
            query["name"] = orgName;
            query["is_organization"] = "true";

            Item[] items = (await Client.GetRecordsAsync("contacts", query).ConfigureAwait(false)).Items;
            JObject organization = items?.FirstOrDefault()?.Data;

            if (organization == null)
            {
                return 0L;
            }

            return organization.TryGetValue("id", out JToken organizationId) ? (long)organizationId : 0L;
        }

        public Task Delete(AddressBookRecord addressBookRecord) { throw new NotSupportedException(); }

        /// <summary>
        /// The cursor is handed this add-in, and null parameters throw ArgumentNullException.
        /// </summary>
        public ICursor GetCursor(CursorParameters p)
        {
            return new ZendeskSellCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }
    }
}
