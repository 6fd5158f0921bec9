/*
 * Connects the CRM add-in host to a Bitrix24 portal. Load reads and version-stamps the settings,
 * picks the enabled entity types and record types, then builds an OAuth client and an authorizing
 * HTTP client wrapped in Bitrix24RestClient. Record ids take the form "resource:id"; Save produces
 * them, and SplitId takes them apart for browser URLs, phone activities and related-data queries.
 * GetActions offers actions per record, and DoAction and DoActivityAction dispatch them by name to
 * ShowRecord or CreatePhoneActivity. Members that read Client, Settings or EnabledEntityTypes need
 * Load to have completed first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;

using IXRIRIX.Common;
using IXRIRIX.Common.Collections;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Core;
using CrmAddin.Bitrix24.Api;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Bitrix24
{
    /// <summary>
    /// Records can be created but not edited, matching Save, which throws for any record that
    /// already has an Id.
    /// </summary>
    [CrmAddinDescription(Author = "AB", Description = "Bitrix24")]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    public sealed class Bitrix24Addin : CrmAddinBase,
        IActionFeature,
        IActivityActionFeature,
        ICursorFeature,
        IModifyFeature,
        IRelatedDataFeature
    {
        /// <summary>
        /// Also serves as the prefix of embedded image resource names, so GetImage("Call") looks up
        /// "Bitrix24Call".
        /// </summary>
        private const string AddinDescription = "Bitrix24";

        /// <summary>
        /// Created by InitializeClientAsync and shared with the HTTP handler and the REST client,
        /// which both take tokens from it.
        /// </summary>
        private OAuthClient _oauth = null;

        public override string Description => AddinDescription;

        internal Bitrix24RestClient Client { get; private set; }

        internal Bitrix24Settings Settings { get; private set; }

        /// <summary>
        /// Set by Load to the subset of SupportedEntityTypes whose plural name appears in the
        /// settings; it stays null until Load runs.
        /// </summary>
        internal IEnumerable<CrmEntityTypeCursor> EnabledEntityTypes { get; private set; }

        public override ICrmConfiguration CreateConfiguration() => new Bitrix24Config(this);

        /// <summary>
        /// Shared by all add-in instances and keyed by the type string, so each resource lookup
        /// runs once per process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(type, key =>
            {
                var set = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
                // The fallback only happens when the set exists and its Images collection is
                // empty; a null set or null Images compares as not false and is cached unchanged.
                if (set?.Images?.Any() == false)
                {
                    set = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + "Addin");
                }
                return set;
            });
        }
        public Bitrix24Addin(string id) : base(id)
        {
        }

        /// <summary>
        /// With no storage the add-in runs on default settings, which are never loaded from
        /// anywhere.
        /// </summary>
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage is null)
            {
                Settings = new Bitrix24Settings();
            }
            else
            {
                Settings = await Bitrix24Settings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        private async Task UpgradeSettingsAsync()
        {
            // Only the version number is raised and saved; no stored values are converted.
            if (Bitrix24Settings.CurrentVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = Bitrix24Settings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);
            // This filter has to run after the settings load, because it reads the enabled plural
            // names from them.
            EnabledEntityTypes = SupportedEntityTypes.Where(et => Settings.EnabledEntityTypeNames.Contains(et.PluralName)).ToArray();
            // Every address book record type gets the same five related-data types, so the related
            // lists are identical for companies and contacts.
            var relatedDataRecordTypes = new RelatedDataRecordType[]
            {
                    new Bitrix24RelatedActivityRecordType(this),
                    new Bitrix24RelatedDealRecordType(this),
                    new Bitrix24RelatedLeadRecordType(this),
                    new Bitrix24RelatedQuoteRecordType(this),
                    new Bitrix24RelatedInvoiceRecordType(this)
            };

            // Each record type's Id is the entity type's ApiResource, such as "crm.contact.list";
            // GetCrmEntityTypeFromAbr, GetPopUrl and Save all match on that string.
            RecordTypes = EnabledEntityTypes.Select(et => new AddressBookRecordType(this, et.ApiResource, et.SingularName, et.SupportsCreate, false,
                relatedDataRecordTypes, false));
            // Runs synchronously despite its name, so Client is set before the next line uses it.
            InitializeClientAsync();
            // Issues a one-record company list request right after the client is built, so any
            // exception it raises leaves Load faulted.
            await Client.ListAsync("crm.company.list", 0, 1).ConfigureAwait(false);
        }

        private void InitializeClientAsync()
        {
            // Settings.Tokens must hold JSON object text, because it is parsed straight into the
            // OAuth result.
            var oAuthResult = new OAuthResult(null, JObject.Parse(Settings.Tokens), null);

            this._oauth = CreateOAuthClient(this, Settings.BaseURL, Settings.AppId, Settings.AppSecret, oAuthResult);
            // Every token change is written back to the settings, so refreshed tokens survive a
            // restart.
            _oauth.TokensChanged += (sender, e) => { Settings.Tokens = _oauth?.Tokens?.Json?.ToString(); Settings.Save(); };

            // Each request passes through the logging handler, then the authorizing handler. That
            // handler asks the OAuth client for a Bearer token and uses RetryRequired to decide
            // when to retry.
            var client = HttpClientFactory.Default.CreateHttpClient(hch =>
               new AuthorizingHandler(
                    CreateLoggingHttpHandler(hch),
                    _oauth.RetryRequired,
                    _oauth.GetAccessTokenAsync,
                    "Bearer"));
            Client = new Bitrix24RestClient(client, this._oauth, Settings.BaseURL);
        }

        /// <summary>
        /// Only a 401 Unauthorized response counts as needing a token refresh; other failures are
        /// passed through.
        /// </summary>
        internal static Task<bool> IsRefreshRequiredAsync(HttpResponseMessage response, CancellationToken cancellationToken) =>
            Task.FromResult(response.StatusCode == HttpStatusCode.Unauthorized);

        internal static OAuthClient CreateOAuthClient(Bitrix24Addin addin, string baseUrl, string clientId, string secret, OAuthResult tokens)
        {
            var baseTrimmedUrl = baseUrl.TrimEnd('/');
            var tokenUrl = baseTrimmedUrl + "/oauth/token/";
            if (tokens != null)
            {
                if (tokens?.Json["domain"] != null)
                {
                    tokenUrl = "https://" + tokens?.Json["domain"] + "/oauth/token/";
                }
            }
            // Tokens are fetched with GET, and the authorization response arrives in the query
            // string; expiry values are read as seconds because ExpiresInMilliseconds is false.
            return new OAuthClient(
                    addin.Description, addin.GetIcons(),
                    IsRefreshRequiredAsync)
            {
                ClientId = clientId,
                ClientSecret = secret,
                Scope = "",
                AuthorizationEndpoint = new Uri(baseTrimmedUrl + "/oauth/authorize/"),
                ExpiresInMilliseconds = false,
                GrantType = "authorization_code",
                RedirectEndpoint = new Uri("https://callback.galnotec.net:21049/Bitrix24/"),
                ResponseMethod = OAuthResponseMethod.Query,
                TokenEndpoint = new Uri(tokenUrl),
                TokenRequestMethod = HttpMethod.Get,
                AlternativeClientAuth = true,
                Tokens = tokens
            };
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// These two initializers must stay above SupportedEntityTypes: static fields initialize in
        /// textual order, so moving them below would put nulls into that array.
        /// </summary>
        private static readonly CompanysEntityType _Companys = new CompanysEntityType();
        private static readonly ContactsEntityType _Contacts = new ContactsEntityType();

        internal static IEnumerable<CrmEntityTypeCursor> SupportedEntityTypes = new CrmEntityTypeCursor[]
        {
            _Companys,
            _Contacts
        };

        /// <summary>
        /// Maps a fetched entity back to an address book record by its runtime type; any other
        /// entity class throws.
        /// </summary>
        private AddressBookRecord GetAbrFromCrmEntity(CrmEntity entity)
        {
            switch (entity)
            {
                case CompanysEntity _:
                    return _Companys.CreateAbrFromEntity(this, entity);
                case ContactsEntity _:
                    return _Contacts.CreateAbrFromEntity(this, entity);
                default:
                    throw new NotSupportedException();
            }
        }

        private CrmEntityType GetCrmEntityTypeFromAbr(AddressBookRecord abr)
        {
            // A record type that is disabled in settings or unknown raises an exception here
            // rather than returning null.
            return EnabledEntityTypes.FirstOrDefault(eet => abr.Type.Id == eet.ApiResource)
                ?? throw new NotSupportedException($"Records of type '{abr.Type.Name}' are either disabled or not supported.");
        }

        internal async Task DownloadPhotoAsync(AddressBookRecord abr)
        {
            // Only the first image field whose value is a non-empty string is handled, and that
            // string is passed on as the photo location.
            var field = abr.Fields.FirstOrDefault(f =>
            f.Descriptor.FieldType == FieldType.Image && f.Value is string && !string.IsNullOrEmpty((string)f.Value));
            if (field is null)
            {
                return;
            }
            try
            {
                // On success the field's string is replaced by the downloaded stream. This capture
                // uses ConfigureAwait(true), so the continuation resumes on the captured context.
                var astream =
                    await Client.DownloadPhotoAsync((string)field.Value)
                    .ConfigureAwait(true);
                field.Value = astream;
            }
            catch (Exception x)
            {
                Logger.Warning($"Failed to download member thumbnail at {field.Value}. {x.Message}");
                // Clearing the value after a failure means the record shows no photo instead of
                // keeping the location string.
                field.Value = null;
            }
        }

        public Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord is null)
                throw new ArgumentNullException(nameof(addinRecord));
            // GetPopUrl returns null for records without an Id or of unmapped types, and that null
            // is still passed on to the browser call.
            var url = GetPopUrl(addinRecord);
            
            Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }

        private string GetPopUrl(AddinRecord addinRecord)
        {
            if (addinRecord is null)
                throw new ArgumentNullException(nameof(addinRecord));
            if (string.IsNullOrEmpty(addinRecord.Id))
            {
                return null;
            }
            // Ids are split at the first colon only, e.g. "crm.contact.list:42" gives "42" and the
            // URL ".../crm/contact/details/42/". An Id with no colon makes SplitId throw.
            var (_, id) = SplitId(addinRecord.Id);
            switch (addinRecord)
            {
                case AddressBookRecord abr:
                    switch (abr.Type.Id)
                    {
                        case "crm.contact.list":
                            return $"{Settings.BaseURL}/crm/contact/details/{id}/";
                        case "crm.company.list":
                            return $"{Settings.BaseURL}/crm/company/details/{id}/";
                        default:
                            return null;
                    }
                case RelatedDataRecord rdr:
                    switch (rdr.Type.Id)
                    {
                        case "crm.deal.list":
                            return $"{Settings.BaseURL}/crm/deal/details/{id}/";
                        case "crm.lead.list":
                            return $"{Settings.BaseURL}/crm/lead/details/{id}/";
                        case "crm.quote.list":
                            return $"{Settings.BaseURL}/crm/quote/details/{id}/";
                        case "crm.invoice.list":
                            return $"{Settings.BaseURL}/crm/type/31/details/{id}/";
                    }
                    // An unmapped related type breaks out and falls through to the final null.
                    break;

            }
            return null;
        }

        public AddinAction[] GetActions(AddinRecord record)
        {
            var list = new List<AddinAction>();
            switch (record)
            {
                case AddressBookRecord abr:
                    {
                        // This throws for disabled or unsupported types, so the null check after
                        // it is never reached with a null value.
                        var entityType = GetCrmEntityTypeFromAbr(abr);
                        if (entityType is null)
                        {
                            return list.ToArray();
                        }
                        if (entityType.SupportsShowRecord)
                        {
                            string url = null;
                            // A failure building the URL is only logged, so the Show action is
                            // still offered, with a null URL.
                            try
                            {
                                url = GetPopUrl(record);
                            }
                            catch (Exception x)
                            {
                                Logger.Warning("Could not get pop url for record with id '" + record?.Id + "': " + x.Message);
                            }

                            // The action name "ShowRecord" is the one DoAction dispatches on; the
                            // icon is looked up by the record type's display name.
                            list.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, url)
                            {
                                DisplayText = "Show " + abr.Type.Name,
                                ImageSet = GetImage(abr.Type.Name)
                            });
                        }
                        if (entityType.SupportsCreatePhoneActivity)
                        {
                            list.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null)
                            {
                                DisplayText = "Create phone activity",
                                ImageSet = GetImage("Call")
                            });
                        }
                        if (entityType.SupportsCreatePhoneActivityAndShow)
                        {
                            list.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, null)
                            {
                                DisplayText = "Create and show phone activity",
                                ImageSet = GetImage("Call")
                            });
                        }
                        if (entityType.SupportsCreatePhoneActivityAndEdit)
                        {
                            list.Add(new AddinAction(record, "CreatePhoneActivityAndEdit", AddinActionKind.CallAction, null)
                            {
                                DisplayText = "Create and edit phone activity",
                                ImageSet = GetImage("Call")
                            });
                        }
                        break;
                    }
                case RelatedDataRecord rdr:
                    {
                        // Related records only get a Show action when their type is a Bitrix24
                        // related type that allows it. Here GetPopUrl errors are not caught.
                        if (rdr.Type is Bitrix24RelatedDataType rdrType && rdrType.SupportsShow)
                        {
                            list.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record))
                            {
                                DisplayText = "Show " + rdrType.Name,
                                ImageSet = rdr.Icon
                            });
                        }
                        break;
                    }
            }
            return list.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // ShowRecord is the only dispatched action; a null action or any other name throws
            // NotSupportedException.
            switch (addinAction?.Action)
            {
                case "ShowRecord":
                    return ShowRecord(addinAction.Record);
                default:
                    throw new NotSupportedException();
            }
        }

        public Task<AddinRecord> DoActivityAction(AddinAction activityAction, ActivityObject activity)
        {
            // Activity actions need both a call activity and an address book record; anything else
            // is rejected before the name is checked.
            if (!(activity is CallActivityObject call && activityAction?.Record is AddressBookRecord record))
            {
                throw new NotSupportedException();
            }
            switch (activityAction?.Action)
            {
                case "CreatePhoneActivity":
                    return CreatePhoneActivity(record, call);
                case "CreatePhoneActivityAndShow":
                    return CreatePhoneActivity(record, call, true);
                default:
                    throw new NotSupportedException();
            }
        }

        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false)
        {
            // The part after the colon is the Bitrix24 record id, used for both the activity owner
            // and its communication entry.
            var (_, secondid) = SplitId(record.Id);
            // Contacts map to 3 and companies to 4. Any other record type keeps 0, and the request
            // is still sent with that value.
            var typeName = 0;
            switch (record.Type.Id)
            {
                case "crm.contact.list":
                    typeName = 3;
                    break;
                case "crm.company.list":
                    typeName = 4;
                    break;
            }

            var json = new
            {
                OWNER_TYPE_ID = typeName,
                OWNER_ID = secondid,
                TYPE_ID = 2,
                COMMUNICATIONS = new object[] { new
                {
                    // The logged number is the other party's: the caller's number for incoming
                    // calls, otherwise the called number.
                    VALUE = call.Direction == CallDirection.Incoming ? call.Caller.DisplayTel : call.Called.DisplayTel,
                    ENTITY_ID = secondid,
                    ENTITY_TYPE_ID = typeName,
                }},
                SUBJECT = call.Subject,
                START_TIME = "",
                END_TIME = "",
                COMPLETED = "Y",
                PRIORITY = 3,// Priority:{1:Low;2:Medium;3:High}
                RESPONSIBLE_ID = 1,
                DESCRIPTION = call.Description,
                DESCRIPTION_TYPE = 1,
                DIRECTION = call.Direction == CallDirection.Incoming ? 1 : 2,
            };
            // The REST call expects the activity under a "fields" property, so the anonymous
            // object is wrapped before conversion.
            var data = new { fields = json };
            await Client.CreateActivity(JObject.FromObject(data)).ConfigureAwait(false);

            if (showAfterCreate)
                await ShowRecord(record)
                    .ConfigureAwait(false);
            // The same record is returned unchanged; the new activity's id is not kept.
            return record;
        }

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // A typeId that matches no enabled type leaves entityType null, and the next line then
            // throws NullReferenceException.
            var entityType = EnabledEntityTypes.FirstOrDefault(et => et.ApiResource == typeId);
            var entity = entityType.CreateEmptyEntity();
            return entityType.CreateAbrFromEntity(this, entity);
        }

        static (string typePart, string idPart) SplitId(string id)
        {
            // A count of 2 keeps any later colons inside the id part, e.g. "a:b:c" gives ("a",
            // "b:c").
            var split = id.Split(separator: new[] { ':' }, count: 2);
            return (split[0], split[1]);
        }

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord is null)
            {
                throw new ArgumentNullException(nameof(addressBookRecord));
            }
            // Only new records, which have no Id yet, can be saved; updating existing records is
            // not supported.
            if (!String.IsNullOrEmpty(addressBookRecord.Id))
            {
                throw new NotSupportedException();
            }
            var entityType = GetCrmEntityTypeFromAbr(addressBookRecord);
            var entity = new { fields = entityType.CreateEntityFromAbr(addressBookRecord) };

            if (addressBookRecord.Type.Id == "crm.contact.list")
            {
                var id = await Client.CreateContact(JObject.FromObject(entity)).ConfigureAwait(false);

                // The stored Id becomes "crm.contact.list:" plus the returned id. That is the same
                // form SplitId parses, and ApiResource equals Type.Id here because
                // GetCrmEntityTypeFromAbr matched on it.
                return addressBookRecord.AssignId(entityType.ApiResource + ":" + id);
            }
            else if (addressBookRecord.Type.Id == "crm.company.list")
            {
                var id = await Client.CreateCompany(JObject.FromObject(entity)).ConfigureAwait(false);

                return addressBookRecord.AssignId(entityType.ApiResource + ":" + id);
            }
            else
            {
                throw new NotSupportedException("Cannot create records of type " + addressBookRecord.Type?.Id);
            }
        }

        public async Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        public bool SupportsDelta => false;

        public ICursor GetCursor(CursorParameters p)
        {
            // A cursor is created per call and gets the add-in itself, so it can reach Client and
            // the enabled types.
            return new Bitrix24Cursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }


        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            // Expects an address book record with an Id of the form "resource:id"; other record
            // kinds make abr null, and the next switch then throws.
            var (_, id) = SplitId(record.Id);
            var abr = record as AddressBookRecord;
            var ownerId = "";
            switch (abr.Type.Id)
            {
                case "crm.contact.list":
                    ownerId = "3";
                    break;
                case "crm.company.list":
                    ownerId = "4";
                    break;
            }

            var list = new List<RelatedDataRecord>();
            // Every requested type is queried in turn, and all results go into one list, so
            // earlier types fill the window first.
            foreach (Bitrix24RelatedDataType rdrType in relatedDataTypes.Cast<Bitrix24RelatedDataType>())
            {
                // Paging starts at offset 0. The response's "next" value gives the start of the
                // following page.
                string current = "0";
                do
                {
                    var json =
                        await Client.GetRelatedAsync(
                            rdrType.Id +
                            $"?filter[OWNER_ID]={id}" +
                            $"&filter[OWNER_TYPE_ID]={ownerId}" +
                            $"&start={current}")
                            .ConfigureAwait(false);
                    var items = (JArray)json["result"];
                    var next = (string)json["next"];

                    // Rows are added only up to offset + limit in total. For example, with offset
                    // 5 and limit 10, at most 15 rows are kept, and a later type gets only what is
                    // left.
                    list.AddRange(items.Take(offset + limit - list.Count).Select(item => rdrType.GetRelatedDataRecordFromJson((JObject)item)));
                    current = next;
                    // Paging stops when there is no next page, when next is "0", or once the
                    // window is full. A type that starts with a full list still makes one request
                    // but adds nothing.
                    if (!(current != null && !current.Equals("0") && list.Count < (offset + limit)))
                    {
                        current = null;
                    }
                } while (current != null);
            }

            // The window is cut from the combined list, so the offset applies across all related
            // types together, not per type.
            return list
                .Skip(offset)
                .Take(limit)
                .ToArray();
        }

        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            // Searching related data by parameters always yields an empty result.
            return Task.FromResult(Array.Empty<AddinRecord>());
        }
    }
}
