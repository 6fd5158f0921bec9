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
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Vtiger
{
    [CrmAddinDescription(Author = "J. Doe", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanShowRecord = true, CanCreateActivity = true, CanShowActivity = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class VtigerAddin : CrmAddinBase, ISearchFeature, ICursorFeature, IActivityActionFeature, IModifyFeature, IRelatedDataFeature
    {
        private const string AddinDescription = "Vtiger";

        // The modules offered on the settings page, with the fields that hold their names.
        internal static readonly (string Name, string[] NameFields)[] SupportedModules =
        {
            ("Contacts", new[] { "firstname", "lastname" }),
            ("Accounts", new[] { "accountname" }),
            ("Leads", new[] { "firstname", "lastname", "company" }),
        };

        // Vtiger field names that mean a well-known address-book field; other phone and email fields keep their label.
        private static readonly Dictionary<string, AddressBookFieldDescriptor> KnownFields = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "firstname", AddressBookFieldDescriptor.FirstName }, { "lastname", AddressBookFieldDescriptor.LastName },
            { "accountname", AddressBookFieldDescriptor.CompanyName }, { "company", AddressBookFieldDescriptor.CompanyName },
            { "account_id", AddressBookFieldDescriptor.CompanyName }, { "title", AddressBookFieldDescriptor.JobTitle },
            { "designation", AddressBookFieldDescriptor.JobTitle }, { "department", AddressBookFieldDescriptor.Department },
            { "phone", AddressBookFieldDescriptor.Phone }, { "fax", AddressBookFieldDescriptor.Fax },
            { "email", AddressBookFieldDescriptor.Email }, { "email1", AddressBookFieldDescriptor.Email },
            { "website", AddressBookFieldDescriptor.Website }, { "description", AddressBookFieldDescriptor.Notes },
            { "mailingstreet", AddressBookFieldDescriptor.Street }, { "bill_street", AddressBookFieldDescriptor.Street }, { "lane", AddressBookFieldDescriptor.Street },
            { "mailingcity", AddressBookFieldDescriptor.City }, { "bill_city", AddressBookFieldDescriptor.City }, { "city", AddressBookFieldDescriptor.City },
            { "mailingstate", AddressBookFieldDescriptor.State }, { "bill_state", AddressBookFieldDescriptor.State }, { "state", AddressBookFieldDescriptor.State },
            { "mailingzip", AddressBookFieldDescriptor.PostalCode }, { "bill_code", AddressBookFieldDescriptor.PostalCode }, { "code", AddressBookFieldDescriptor.PostalCode },
            { "mailingcountry", AddressBookFieldDescriptor.Country }, { "bill_country", AddressBookFieldDescriptor.Country }, { "country", AddressBookFieldDescriptor.Country },
        };

        private static readonly ConcurrentDictionary<string, ImageSet> Images = new ConcurrentDictionary<string, ImageSet>();
        private readonly ConcurrentDictionary<string, string> _accountNames = new ConcurrentDictionary<string, string>();

        public VtigerAddin(string id) : base(id)
        {
        }

        public override string Description => AddinDescription;

        public bool SupportsDelta => true;

        internal VtigerSettings Settings { get; private set; }

        internal VtigerApiClient Client { get; private set; }

        internal IEnumerable<VtigerRecordType> Modules => RecordTypes.Cast<VtigerRecordType>();

        internal static ImageSet GetImage(string name, string fallback) =>
            Images.GetOrAdd(name, key =>
            {
                var set = ImageSet.FromResourcesOfCallingAssembly("Vtiger" + key);
                return set?.Images?.Any() == true ? set : ImageSet.FromResourcesOfCallingAssembly("Vtiger" + fallback);
            });

        public override ICrmConfiguration CreateConfiguration() => new VtigerConfig(this);

        // Logs in, then describes each enabled module (fields, labels, related lists) and keeps them in the settings.
        public override async Task Load(IKeyValueStorage storage)
        {
            Settings = await VtigerSettings.LoadAsync(storage).ConfigureAwait(false);
            if (string.IsNullOrEmpty(Settings.Url) || string.IsNullOrEmpty(Settings.Username) || string.IsNullOrEmpty(Settings.AccessKey))
                throw new UserFriendlyException("Enter the Vtiger URL, user name and access key.");
            Client = new VtigerApiClient(HttpClientFactory.Default.CreateHttpClient(CreateLoggingHttpHandler), Settings.Url, Settings.Username, Settings.AccessKey);
            await Client.LoginAsync().ConfigureAwait(false);

            var types = await Client.ListTypesAsync().ConfigureAwait(false);
            var modules = new List<ConfiguredModule>();
            foreach (var name in Settings.EnabledModuleNames.Where(types.ContainsKey))
            {
                var related = await Client.GetRelatedTypesAsync(name).ConfigureAwait(false);
                modules.Add(new ConfiguredModule
                {
                    Name = name,
                    Labels = types[name],
                    Description = await Client.DescribeAsync(name).ConfigureAwait(false),
                    LastSyncTime = Settings.EnabledModules?.FirstOrDefault(m => m.Name == name)?.LastSyncTime ?? 0,
                    DefaultRelatedItems = related?["types"]?.ToObject<string[]>() ?? new string[0],
                });
            }
            Settings.EnabledModules = modules.ToArray();
            await Settings.Save().ConfigureAwait(false);

            var relatedTypes = new VtigerRelatedDataType[]
            {
                new VtigerRelatedHelpDeskRecordType(this), new VtigerRelatedPotentialsRecordType(this), new VtigerRelatedQuoteRecordType(this),
                new VtigerSalesOrderRecordType(this), new VtigerPurchaseOrderRecordType(this), new VtigerRelatedEmailsRecordType(this),
                new VtigerCalendarRecordType(this), new VtigerProductsRecordType(this), new VtigerDocumentsRecordType(this),
                new VtigerCampaignsRecordType(this), new VtigerInvoiceRecordType(this), new VtigerServiceContractsRecordType(this),
                new VtigerServicesRecordType(this), new VtigerPbxManagerRecordType(this), new VtigerProjectRecordType(this),
                new VtigerCommentsRecordType(this), new VtigerAssetsRecordType(this), new VtigerVendorsRecordType(this),
            };
            // A reference field is kept only for a contact's account, whose name is shown as the company.
            foreach (var m in modules)
                foreach (var field in m.Description.Fields)
                    field.Descriptor = field.Type.Name == "reference" && !(m.Name == "Contacts" && field.Name == "account_id") ? null
                    : KnownFields.TryGetValue(field.Name, out var d) ? d
                    : field.Type.Name == "phone" ? AddressBookFieldDescriptor.Phone.ButWithName(field.Label)
                    : field.Type.Name == "email" ? AddressBookFieldDescriptor.Email.ButWithName(field.Label) : null;
            RecordTypes = modules.Select(m => new VtigerRecordType(this, m, relatedTypes.Where(rt => m.DefaultRelatedItems.Contains(rt.Id)).ToArray())).ToArray();
        }

        public override Task Unload() => Task.CompletedTask;

        private static string Quote(string value) => "'" + value.Replace("\\", "\\\\").Replace("'", "\\'") + "'";

        private static IEnumerable<FieldDef> Fields(VtigerRecordType type) => type.Module.Description.Fields.Where(f => f.Descriptor != null);

        // One query per module in Vtiger's query language: the conditions are joined with OR, and the records that come back
        // are checked against the search parameters.
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            var results = new List<AddressBookRecord>();
            foreach (var type in Modules)
            {
                var conditions = new List<string>();
                if (!string.IsNullOrEmpty(searchParameters.Id) && searchParameters.Id.StartsWith(type.Module.Description.IdPrefix + "x"))
                    conditions.Add("id = " + Quote(searchParameters.Id));
                var digits = searchParameters.TelephoneNumber?.SearchDigits;
                if (!string.IsNullOrEmpty(digits))
                {
                    // Numbers are stored as typed: the last seven digits may have any separators between them.
                    var pattern = "%" + string.Join("%", digits.Skip(Math.Max(0, digits.Length - 7)));
                    conditions.AddRange(Fields(type).Where(f => f.Descriptor.FieldType == IXRIRIX.Common.CrmAddin.FieldType.Phone).Select(f => $"{f.Name} LIKE {Quote(pattern)}"));
                }
                if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
                    conditions.AddRange(Fields(type).Where(f => f.Descriptor.FieldType == IXRIRIX.Common.CrmAddin.FieldType.Email).Select(f => $"{f.Name} = {Quote(searchParameters.EmailAddress)}"));
                var nameFields = SupportedModules.FirstOrDefault(m => m.Name == type.Id).NameFields ?? new string[0];
                foreach (var word in (searchParameters.Names ?? new string[0]).Concat(searchParameters.Others ?? new string[0]).Where(w => !string.IsNullOrWhiteSpace(w)))
                    conditions.AddRange(nameFields.Select(f => $"{f} LIKE {Quote("%" + word.Trim() + "%")}"));
                if (conditions.Count == 0)
                    continue;
                var found = await Client.QueryAsync($"SELECT * FROM {type.Id} WHERE {string.Join(" OR ", conditions)} LIMIT 100;").ConfigureAwait(false);
                foreach (var json in found)
                {
                    var record = await ToRecord(type, json).ConfigureAwait(false);
                    if (record.MatchesSearchParameters(searchParameters))
                        results.Add(record);
                }
            }
            return results.Skip(searchParameters.Offset).Take(searchParameters.Count).ToArray();
        }

        internal async Task<AddressBookRecord> ToRecord(VtigerRecordType type, JObject json)
        {
            var fields = new List<AddressBookField>();
            foreach (var field in Fields(type))
            {
                var value = (string)json[field.Name];
                if (string.IsNullOrWhiteSpace(value))
                    continue;
                // A contact's company is a reference to its account: its name is looked up once.
                if (field.Type.Name == "reference" && field.Descriptor == AddressBookFieldDescriptor.CompanyName)
                {
                    if (!_accountNames.TryGetValue(value, out var name))
                        _accountNames[value] = name = (string)(await Client.RetrieveAsync(value).ConfigureAwait(false))?["accountname"];
                    value = name;
                }
                if (!string.IsNullOrEmpty(value))
                    fields.Add(new AddressBookField(field.Descriptor, value));
            }
            return new AddressBookRecord(type, (string)json["id"], fields.ToArray());
        }

        public ICursor GetCursor(CursorParameters p) => new VtigerCursor(this, p);

        private string GetUrl(string module, string id) =>
            new Uri(Client.Url, $"index.php?module={module}&view=Detail&record={id.Substring(id.IndexOf('x') + 1)}").ToString();

        private string GetUrl(AddinRecord record)
        {
            switch (record)
            {
                case AddressBookRecord abr:
                    return GetUrl(abr.Type.Id, abr.Id);
                case RelatedDataRecord rdr:
                    return GetUrl(rdr.Type.Id, rdr.Id.Substring(rdr.Id.LastIndexOf('/') + 1));
                default:
                    return GetUrl("Calendar", record.Id);
            }
        }

        public AddinAction[] GetActions(AddinRecord addinRecord)
        {
            var actions = new List<AddinAction>();
            if (addinRecord is RelatedDataRecord rdr && !((rdr.Type as CrmRelatedRecordType)?.SupportsShow ?? false) || addinRecord == null)
                return actions.ToArray();
            actions.Add(new AddinAction(addinRecord, "ShowRecord", AddinActionKind.Default, GetUrl(addinRecord)) { DisplayText = "Show in Vtiger", ImageSet = GetImage("Addin", "Addin") });
            if (addinRecord is AddressBookRecord)
            {
                actions.Add(new AddinAction(addinRecord, "CreatePhoneActivity", AddinActionKind.CallAction) { DisplayText = "Log call", ImageSet = GetImage("Call", "Addin") });
                actions.Add(new AddinAction(addinRecord, "CreatePhoneActivityAndShow", AddinActionKind.CallAction) { DisplayText = "Log and show call", ImageSet = GetImage("Call", "Addin") });
            }
            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            if (addinAction?.Action != "ShowRecord")
                throw new NotSupportedException($"Action not supported: {addinAction?.Action}");
            Platform.Current.OpenUrlInBrowser(addinAction.Url ?? GetUrl(addinAction.Record));
            return Task.CompletedTask;
        }

        // Logs the call as a held "Call" event linked to the contact (or, for other modules, as its parent).
        public async Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject activity)
        {
            var call = activity as CallActivityObject ?? throw new ArgumentException("Expected a call activity.", nameof(activity));
            var abr = addinAction?.Record as AddressBookRecord ?? throw new ArgumentException("Expected an address book record.", nameof(addinAction));
            var start = call.Start.ToLocalTime();
            var end = start + call.Duration;
            var json = new JObject
            {
                ["subject"] = call.Subject.Truncate(255),
                ["description"] = call.Description,
                ["activitytype"] = "Call",
                ["eventstatus"] = call.Completed ? "Held" : "Planned",
                ["visibility"] = "Public",
                ["date_start"] = start.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture),
                ["time_start"] = start.ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                ["due_date"] = end.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture),
                ["time_end"] = end.ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                ["duration_hours"] = (int)call.Duration.TotalHours,
                ["duration_minutes"] = call.Duration.Minutes,
                ["assigned_user_id"] = Client.LoggedInUserId,
                [abr.Type.Id == "Contacts" ? "contact_id" : "parent_id"] = abr.Id,
            };
            var created = await Client.CreateAsync("Events", json).ConfigureAwait(false);
            var record = new EventRecord(this, (string)created["id"]);
            if (addinAction.Action == "CreatePhoneActivityAndShow")
                Platform.Current.OpenUrlInBrowser(GetUrl(record));
            return record;
        }

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            var type = (VtigerRecordType)FindAddressBookRecordTypeById(typeId);
            return new AddressBookRecord(type, null, Fields(type).Select(f => f.Descriptor).Distinct().Select(d => new AddressBookField(d)).ToArray());
        }

        // Creates the record; a contact's company is linked to the account of that name, which is created when missing.
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException("Updating records is not supported");
            var type = (VtigerRecordType)addressBookRecord.Type;
            var json = new JObject { ["assigned_user_id"] = Client.LoggedInUserId };
            foreach (var field in Fields(type))
            {
                var value = addressBookRecord.Fields.FirstOrDefault(f => f.Descriptor == field.Descriptor)?.Value as string;
                if (string.IsNullOrEmpty(value))
                    continue;
                if (field.Type.Name == "reference")
                {
                    var account = (await Client.QueryAsync($"SELECT id FROM Accounts WHERE accountname = {Quote(value)};").ConfigureAwait(false)).FirstOrDefault()
                        ?? await Client.CreateAsync("Accounts", new JObject { ["accountname"] = value, ["assigned_user_id"] = Client.LoggedInUserId }).ConfigureAwait(false);
                    value = (string)account["id"];
                }
                json[field.Name] = value;
            }
            var missing = type.Module.Description.Fields.FirstOrDefault(f => f.Mandatory && json[f.Name] == null);
            if (missing != null)
                throw new ArgumentException($"{missing.Label} is required");
            return await ToRecord(type, await Client.CreateAsync(type.Id, json).ConfigureAwait(false)).ConfigureAwait(false);
        }

        public Task Delete(AddressBookRecord addressBookRecord) => throw new NotSupportedException("Deleting records is not supported");

        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            var result = new List<AddinRecord>();
            foreach (var type in relatedDataTypes.OfType<VtigerRelatedDataType>())
            {
                if (result.Count >= offset + limit)
                    break;
                var related = await Client.RetrieveRelatedAsync(type.Id, type.ModuleLabel, record.Id).ConfigureAwait(false);
                result.AddRange(related.Select(type.GetRelatedDataRecordFromJson));
            }
            return result.Skip(offset).Take(limit).ToArray();
        }

        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes) =>
            Task.FromResult(new AddinRecord[0]);
    }
}
