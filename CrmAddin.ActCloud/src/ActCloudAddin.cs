/*
 * Connects a CRM add-in host to a cloud CRM web API, exposing its contacts and companies for
 * search, display, creation and related-data lookup. Load must run first: it reads settings from
 * key-value storage, stamps them with the current version, builds the address-book and related
 * record types, then creates the HTTP client and fetches the registration. Search and related-data
 * calls fan out concurrently per record type and merge the results before paging. Show actions
 * open a browser page whose URL is built from the configured URL, and call actions post a history
 * record. ActCloudConfig maps the same settings onto five UI controls.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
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
using CrmAddin.ActCloud.Api;

namespace CrmAddin.ActCloud
{
    [CrmAddinDescription(Author = "QRS", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = false, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class ActCloudAddin : CrmAddinBase,
        IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature, IRelatedDataFeature
    {
        private const string AddinDescription = "Act! Premium Cloud";
        private const string ActionShowRecord = "ShowRecord";
        private const string ActionCreateActivity = "CreatePhoneActivity";
        private const int CurrentSettingVersion = 1;

        /// <summary>
        /// Plural names of the two address-book record types; the config list offers them and
        /// selects all of them when settings hold no selection.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } = new[]
        {
            ActContactRecordType.PluralName,
            ActCompanyRecordType.PluralName
        };

        /// <summary>
        /// Static, so one image cache is shared by every add-in instance; each key is resolved once
        /// and the result kept.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new();

        /// <summary>
        /// Loads the resource set named "ActCloud" plus the key (for example "History" gives
        /// "ActCloudHistory"); when that set exists but has no images, the "ActCloudAddin" set is
        /// used instead. Because GetOrAdd stores the result, that fallback choice is made only once
        /// per key.
        /// </summary>
        internal static ImageSet GetImage(string type) =>
            _cachedImages.GetOrAdd(type,
                key =>
                {
                    var imageSet = ImageSet.FromResourcesOfCallingAssembly($"ActCloud{key}");
                    if (imageSet?.Images?.Any() == false)
                        imageSet = ImageSet.FromResourcesOfCallingAssembly("ActCloudAddin");
                    return imageSet;
                });

        public override string Description => AddinDescription;

        /// <summary>
        /// Settings, Client and RelatedRecordTypes are assigned during Load and are null before it.
        /// </summary>
        internal ActCloudSettings Settings { get; private set; }
        internal ActWebApiClient Client { get; private set; }
        internal ActCloudRelatedRecordType[] RelatedRecordTypes { get; private set; }
        /// <summary>
        /// Kept in its own field because CreatePhoneActivity uses it to turn the server's reply
        /// into a record.
        /// </summary>
        private ActCloudHistoryRrt _actCloudHistoryRecordType;

        public ActCloudAddin(string id) : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration() => new ActCloudConfig(this);

        /// <summary>
        /// The order matters: the upgrade and the record types both read Settings, and the client
        /// is built from Settings. An exception from the registration request propagates out of
        /// Load.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);
            InitializeRecordTypes();
            await InitializeClientAsync().ConfigureAwait(false);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // With no storage the add-in runs on default settings.
            Settings = storage == null
                ? new ActCloudSettings()
                : await ActCloudSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        private async Task UpgradeSettingsAsync()
        {
            // Only an older stored version triggers this; the new version number is saved, and no
            // other setting is changed here.
            if (CurrentSettingVersion > Settings.Version)
            {
                Logger.Info($"Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = CurrentSettingVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        private void InitializeRecordTypes()
        {
            _actCloudHistoryRecordType = new ActCloudHistoryRrt(this);

            RelatedRecordTypes = new ActCloudRelatedRecordType[]
            {
                _actCloudHistoryRecordType,
                new ActCloudNotesRrt(this),
                new ActCloudGroupsRrt(this),
                new ActCloudDivisionsRrt(this),
                new ActCloudContactsRrt(this),
                new ActCloudCompaniesRrt(this),
                new ActCloudTasksRrt(this),
                new ActCloudOpportunitiesRrt(this)
            };

            // Enabled names are matched case-insensitively against the two supported plural names;
            // any other name maps to null and is filtered out.
            RecordTypes = Settings.EnabledRecordTypeNames
                .Select(etn => etn switch
                {
                    _ when etn.Equals(ActContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase) =>
                        new ActContactRecordType(this),
                    _ when etn.Equals(ActCompanyRecordType.PluralName, StringComparison.OrdinalIgnoreCase) =>
                        new ActCompanyRecordType(this),
                    _ => default(CrmRecordType)
                })
                .Where(rt => rt != null);
        }

        private async Task InitializeClientAsync()
        {
            // The HTTP client is wrapped in the logging handler supplied by the base class.
            var httpClient =
                HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));

            Client = new ActWebApiClient(httpClient, Settings);
            await Client.GetRegistrationAsync().ConfigureAwait(false);
        }

        public override Task Unload() => Task.CompletedTask;

        /// <summary>
        /// A null parameter set yields an empty array. Every enabled record type is searched
        /// concurrently, results are concatenated in record-type order, and Offset/Count are
        /// applied to the merged list: with two types returning 10 records each, offset 5 and count
        /// 10 give items 5 to 14 of the combined 20.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null)
                return Array.Empty<AddressBookRecord>();
            return (await Task.WhenAll(RecordTypes.Select(rt => (rt as CrmRecordType)!.SearchAsync(searchParameters)))
                    .ConfigureAwait(false))
                .SelectMany(rec => rec)
                .Skip(searchParameters.Offset)
                .Take(searchParameters.Count)
                .ToArray();
        }

        /// <summary>
        /// An address-book record whose type is a CrmRecordType always gets a Show action, whose
        /// URL is null unless the type supports showing, plus a call-history action when the type
        /// supports it. A related-data record gets Show only when its type supports it. Null or
        /// other records get an empty array.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var ret = new List<AddinAction>();
            if (record != null)
            {
                switch (record)
                {
                    case AddressBookRecord abr:
                    {
                        if (abr.Type is not CrmRecordType crmRecordType)
                            return ret.ToArray();

                        ret.Add(new AddinAction(record, ActionShowRecord,
                            AddinActionKind.Default,
                            crmRecordType.SupportsShowRecord ? GetPopUrl(record) : null)
                        {
                            DisplayText = $"Show {crmRecordType.Name}",
                            ImageSet = GetImage(crmRecordType.Name)
                        });

                        if (crmRecordType.SupportsCreatePhoneActivity)
                        {
                            ret.Add(new AddinAction(record, ActionCreateActivity, AddinActionKind.CallAction, null)
                            {
                                DisplayText = "Create call history",
                                ImageSet = GetImage("History")
                            });
                        }

                        break;
                    }
                    case RelatedDataRecord rdr:
                    {
                        if (rdr.Type is not ActCloudRelatedRecordType actCloudRelatedRecordType)
                            return ret.ToArray();

                        if (actCloudRelatedRecordType.SupportsShow)
                        {
                            ret.Add(new AddinAction(record, ActionShowRecord, AddinActionKind.Default, GetPopUrl(record))
                            {
                                DisplayText = $"Show {actCloudRelatedRecordType.Name}",
                                ImageSet = rdr.Icon
                            });
                        }

                        break;
                    }
                }
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Only the show action is handled; a null action falls through to the default arm and
        /// throws NotImplementedException.
        /// </summary>
        public Task DoAction(AddinAction addinAction) => addinAction?.Action switch
        {
            ActionShowRecord => ShowRecord(addinAction.Record),
            _ => throw new NotImplementedException()
        };

        private Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
                throw new ArgumentNullException(nameof(addinRecord));

            // A null URL means the record's type has no page to open, which is reported as
            // NotSupportedException.
            var url = GetPopUrl(addinRecord);
            if (url == null)
                throw new NotSupportedException(
                    $"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");
            Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds the page URL from Settings.Url: a path such as "/app/Default.aspx" loses its last
        /// segment to give "/app", then gets a "/" suffix. Records without an id give null.
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord)
        {
            if (addinRecord == null || string.IsNullOrEmpty(addinRecord.Id))
                return null;

            var uriBuilder = new UriBuilder(Settings.Url);
            if (uriBuilder.Path.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase))
                uriBuilder.Path = uriBuilder.Path.Substring(0, uriBuilder.Path.LastIndexOf('/'));
            uriBuilder.Path = uriBuilder.Path.AddSuffix("/", StringComparison.OrdinalIgnoreCase);
            switch (addinRecord)
            {
                case AddressBookRecord abr when abr.Type is ActCloudRecordType actCloudRecordType:
                    // Appends the type id, a slash and the type name followed by "Detail.aspx".
                    // The id query uses the part of the record id after the first '/', so
                    // "contacts/abc" gives "abc"; an id with no slash is used whole, since IndexOf
                    // returns -1.
                    uriBuilder.Path += actCloudRecordType.Id + "/" + actCloudRecordType.Name + "Detail.aspx";
                    uriBuilder.Query = $"id={abr.Id.Substring(abr.Id.IndexOf('/') + 1)}";
                    return uriBuilder.Uri.ToString();
                // Related records need a non-null PopPath; their id is passed unchanged.
                case RelatedDataRecord
                    {
                        Type: ActCloudRelatedRecordType { PopPath: not null } actCloudRelatedRecordType
                    } relatedRecord:
                    uriBuilder.Path += actCloudRelatedRecordType.PopPath;
                    uriBuilder.Query = $"id={relatedRecord.Id}";
                    return uriBuilder.Uri.ToString();
            }

            return null;
        }

        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // Both a call activity and an address-book record are required; anything else throws
            // NotSupportedException.
            if (call is not CallActivityObject callActivity || addinAction?.Record is not AddressBookRecord record)
                throw new NotSupportedException();

            return addinAction?.Action switch
            {
                ActionCreateActivity => CreatePhoneActivity(record, callActivity),
                _ => throw new NotSupportedException()
            };
        }

        /// <summary>
        /// Posts to the "history" resource. CRLF line breaks become &lt;br/&gt; tags, the duration
        /// is sent as a string, and the end time is start plus duration. Type is 2 for outgoing
        /// calls and 1 otherwise. Only one of contact or company is filled, matching the record's
        /// type, with the id part after the first '/'.
        /// </summary>
        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call)
        {
            var responseRecord = await Client.CreateRecordAsync("history"
                    , new
                    {
                        description = call.Description.Replace("\r\n", "<br/>"),
                        regarding = call.Subject,
                        callDuration = "" + call.Duration,
                        startDateTime = call.Start,
                        endDateTime = call.Start + call.Duration,
                        type = call.Direction == CallDirection.Outgoing ? 2 : 1,
                        contact = record.Type is not ActContactRecordType
                            ? null
                            : new[] {new {id = record.Id.Substring(record.Id.IndexOf('/') + 1)}},
                        company = record.Type is not ActCompanyRecordType
                            ? null
                            : new[] {new {id = record.Id.Substring(record.Id.IndexOf("/", StringComparison.Ordinal) + 1)}}
                    })
                .ConfigureAwait(false);
            // The reply is parsed by the history related type, so the caller receives a history
            // record rather than the contact.
            return _actCloudHistoryRecordType.GetRelatedDataRecordFromJson(responseRecord);
        }


        /// <summary>
        /// Builds a blank record by parsing an empty JSON object with the record type found by id.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId) =>
            (FindAddressBookRecordTypeById(typeId) as CrmRecordType)!.GetAddressBookRecordFromJson(
                new Newtonsoft.Json.Linq.JObject());

        /// <summary>
        /// Only creates records: a record that already has an id throws NotSupportedException.
        /// Required fields are checked before the record is serialized.
        /// </summary>
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
                throw new ArgumentNullException(nameof(addressBookRecord));

            if (!string.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException();

            var recType = addressBookRecord.Type as CrmRecordType;
            recType!.EnsureRequiredFieldsAreSet(addressBookRecord);
            var json = recType.GetJsonFromAddressBookRecord(addressBookRecord);

            if (!string.IsNullOrEmpty(addressBookRecord.CompanyName))
            {
                // Looks up at most one company whose name matches exactly, doubling single quotes
                // for the filter, so O'Neil becomes 'O''Neil'. With no match, companyID stays
                // unset.
                var companies = await Client.GetListAsync("companies", select:"id", expand: "", 0, 1,
                    $"name eq '{addressBookRecord.CompanyName.Replace("'", "''")}'"
                ).ConfigureAwait(false);
                if (companies.Length > 0)
                    json["companyID"] = (string)companies[0]["id"];
            }

            json = await Client.CreateRecordAsync(recType.Id, json).ConfigureAwait(false);
            // Re-parsing the server's reply means the returned record carries the id the server
            // assigned.
            addressBookRecord = recType.GetAddressBookRecordFromJson(json);
            return addressBookRecord;
        }

        public Task Delete(AddressBookRecord addressBookRecord) => throw new NotSupportedException();

        public bool SupportsDelta => false;

        /// <summary>
        /// A cursor cannot be created without parameters.
        /// </summary>
        public ICursor GetCursor(CursorParameters p) => new ActCloudCursor(this, p ?? throw new ArgumentNullException(nameof(p)));

        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset,
            int limit)
        {
            // A concurrent bag is used because every related type adds records from its own task.
            var records = new ConcurrentBag<RelatedDataRecord>();
            var maxRecords = offset + limit;
            // The page size is offset plus limit, capped at 1500.
            var top = Math.Min(maxRecords, 1500);

            await Task.WhenAll(relatedDataTypes.Cast<ActCloudRelatedRecordType>().Select(async rdt =>
            {
                var resource = record.Id + "/" + rdt.Id;
                // Types with a date field are limited to records from 30 days before to 30 days
                // after now, written in round-trip ISO format.
                var filter = !string.IsNullOrEmpty(rdt.DateField)
                    ? $"{rdt.DateField} ge {DateTime.UtcNow.AddDays(-30.0):O} and {rdt.DateField} le {DateTime.UtcNow.AddDays(30.0):O}"
                    : null;
                var skip = 0;
                // Pages until maxRecords have been requested or a short page arrives. With offset
                // 0 and limit 2000, top is 1500; a full first page leaves skip at 1500, below
                // 2000, so a second page of up to 1500 is fetched, and up to 3000 records per type
                // may be read.
                while (skip < maxRecords)
                {
                    var page = await Client.GetListAsync(resource, rdt.Select, rdt.Expand, skip, top, filter)
                        .ConfigureAwait(false);
                    foreach (var r in page)
                        records.Add(rdt.GetRelatedDataRecordFromJson(r));

                    if (page.Length < top)
                        break;
                    skip += page.Length;
                }
            })).ConfigureAwait(false);

            // Records from all types are merged, ordered by type id and then record id, and only
            // then is the offset/limit window applied.
            return records.OrderBy(rdr => rdr.Type.Id).ThenBy(rdr => rdr.Id).Skip(offset).Take(limit).ToArray();
        }

        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search,
            RelatedDataRecordType[] relatedDataTypes)
        {
            // Always returns an empty array.
            return Task.FromResult(Array.Empty<AddinRecord>());
        }
    }

    /// <summary>
    /// Controls are created in the constructor while _currentSettings is still null, so LoadConfig
    /// has to run before SaveConfig, which reads _currentSettings.
    /// </summary>
    public class ActCloudConfig : CrmConfiguration
    {
        public override BaseControl[] Controls => _controls.ToArray();
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private TextBox _url;
        private TextBox _username;
        private TextBox _password;
        private TextBox _database;
        private OptionList _enabledEntityNames;
        private ActCloudSettings _currentSettings;

        public ActCloudConfig(ActCloudAddin addin) : base(addin) => CreateControls();

        /// <summary>
        /// Any change to the URL, username, password or database clears the stored token, so a
        /// token obtained for the old connection values is not kept.
        /// </summary>
        public override Task SaveConfig(IKeyValueStorage storage)
        {
            if (_currentSettings.Url != _url.Value || _currentSettings.Username != _username.Value ||
                _currentSettings.Password != _password.Value ||
                _currentSettings.Database != _database.Value)
                _currentSettings.Token = null;

            _currentSettings.Url = _url.Value;
            _currentSettings.Username = _username.Value;
            _currentSettings.Password = _password.Value;
            _currentSettings.Database = _database.Value;
            // Selected values are cast with "as", so any non-string value is stored as null.
            _currentSettings.EnabledRecordTypeNames =
                _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();

            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // With no storage, the form shows default settings.
            _currentSettings = storage == null
                ? new ActCloudSettings()
                : await ActCloudSettings.LoadAsync(storage).ConfigureAwait(false);

            _url.Value = _currentSettings.Url;
            _username.Value = _currentSettings.Username;
            _password.Value = _currentSettings.Password;
            _database.Value = _currentSettings.Database;
            // A missing selection falls back to all supported record types.
            _enabledEntityNames.SelectedValues =
                _currentSettings.EnabledRecordTypeNames ?? ActCloudAddin.SupportedRecordTypeNames;
        }

        private void CreateControls()
        {
            _url = new TextBox {Label = "URL"};
            _username = new TextBox {Label = "Username"};
            _password = new TextBox {Label = "Password", IsPassword = true};
            _database = new TextBox {Label = "Database"};
            _enabledEntityNames = new OptionList(ActCloudAddin.SupportedRecordTypeNames)
            {
                Label = "Entities", ListType = OptionList.OptionListType.Grid,
            };
            // At construction _currentSettings is null, so the default selection of all supported
            // types applies.
            _enabledEntityNames.SelectedValues = _currentSettings?.EnabledRecordTypeNames
                                                 ?? ActCloudAddin.SupportedRecordTypeNames;

            // Clearing first keeps repeated calls from adding the controls twice.
            _controls.Clear();
            _controls.AddRange(new BaseControl[] {_url, _username, _password, _database, _enabledEntityNames});
        }
    }
}
