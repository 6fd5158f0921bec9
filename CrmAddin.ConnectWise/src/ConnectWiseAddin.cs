using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ConnectWise
{
    // ConnectWise Manage: contacts and companies searched and cached through the REST API (Basic "company+public:private"),
    // their tickets, projects, opportunities, activities, notes and sites as related data, calls logged as sales activities.
    [CrmAddinDescription(Author = "XYZ", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanShowRecord = true, CanCreateActivity = true, CanShowActivity = true)]
    public sealed class ConnectWiseAddin : CrmAddinBase, ISearchFeature, ICursorFeature, IActionFeature, IActivityActionFeature, IRelatedDataFeature
    {
        private const string AddinDescription = "ConnectWise";
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
        private HttpClient _http;

        internal static string[] SupportedEntityTypes { get; } = { "Contact", "Company" };

        public ConnectWiseAddin(string id) : base(id)
        {
        }

        public override string Description => AddinDescription;

        public bool SupportsDelta => false;

        internal ConnectWiseSettings Settings { get; private set; }

        internal static ImageSet GetImage(string type) => _cachedImages.GetOrAdd(type, key =>
        {
            var image = ImageSet.FromResourcesOfCallingAssembly("ConnectWise" + key);
            return image?.Images?.Any() == true ? image : ImageSet.FromResourcesOfCallingAssembly("ConnectWiseAddin");
        });

        public override ICrmConfiguration CreateConfiguration() => new ConnectWiseConfig(this);

        public override async Task Load(IKeyValueStorage storage)
        {
            Settings = storage == null ? new ConnectWiseSettings() : await ConnectWiseSettings.LoadAsync(storage).ConfigureAwait(false);
            _http = HttpClientFactory.Default.CreateHttpClient(CreateLoggingHttpHandler);
            _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(Settings.CompanyId + "+" + Settings.PublicKey + ":" + Settings.PrivateKey)));
            _http.DefaultRequestHeaders.Add("clientId", ConnectWiseSettings.ClientId);
            _http.BaseAddress = new Uri(Settings.Url.TrimEnd('/') + "/");
            // The member list doubles as the check that the keys are accepted.
            await GetMembersAsync(_http).ConfigureAwait(false);

            var enabled = Settings.EnabledEntityTypeNames ?? SupportedEntityTypes;
            var types = new List<AddressBookRecordType>();
            if (enabled.Contains("Contact"))
                types.Add(new AddressBookRecordType(this, "contacts", "Contact", false, false, new RelatedDataRecordType[]
                {
                    new ConnectWiseRelatedTicketsRecordType(this), new ConnectWiseRelatedOpportunityRecordType(this), new ConnectWiseRelatedActivityRecordType(this),
                    new ConnectWiseRelatedProjectsRecordType(this), new ConnectWiseRelatedContactNoteRecordType(this)
                }));
            if (enabled.Contains("Company"))
                types.Add(new AddressBookRecordType(this, "companies", "Company", false, false, new RelatedDataRecordType[]
                {
                    new ConnectWiseRelatedTicketsRecordType(this), new ConnectWiseRelatedOpportunityRecordType(this), new ConnectWiseRelatedActivityRecordType(this),
                    new ConnectWiseRelatedCompanySiteRecordType(this), new ConnectWiseRelatedCompanyNoteRecordType(this)
                }));
            RecordTypes = types.ToArray();
        }

        public override Task Unload()
        {
            _http?.Dispose();
            return Task.CompletedTask;
        }

        internal static async Task<JArray> GetMembersAsync(HttpClient http) => JArray.Parse(await http.GetStringAsync(ConnectWiseSettings.SystemUrlPath + "/members?pageSize=1000").ConfigureAwait(false));

        internal static async Task<JArray> GetActivityTypesAsync(HttpClient http) => JArray.Parse(await http.GetStringAsync(ConnectWiseSettings.SalesUrlPath + "/activities/types?pageSize=1000").ConfigureAwait(false));

        internal static async Task<JArray> GetActivityStatusesAsync(HttpClient http) => JArray.Parse(await http.GetStringAsync(ConnectWiseSettings.SalesUrlPath + "/activities/statuses?pageSize=1000").ConfigureAwait(false));

        // Reads every page of a list (1-based pages) that the conditions select.
        private async Task<List<JObject>> ListAsync(string path, string conditions, string childConditions, int pageSize, CancellationToken cancel)
        {
            var all = new List<JObject>();
            for (var page = 1; ; page++)
            {
                var query = HttpUtility.ParseQueryString(string.Empty);
                if (!string.IsNullOrEmpty(conditions))
                    query["conditions"] = conditions;
                if (!string.IsNullOrEmpty(childConditions))
                    query["childConditions"] = childConditions;
                query["page"] = page.ToString(CultureInfo.InvariantCulture);
                query["pageSize"] = pageSize.ToString(CultureInfo.InvariantCulture);
                var response = await _http.GetAsync(path + "?" + query.XamarinSafeQueryToString(), cancel).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                var items = JArray.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false)).Cast<JObject>().ToArray();
                all.AddRange(items);
                if (items.Length < pageSize)
                    return all;
            }
        }

        internal async Task<IEnumerable<AddressBookRecord>> GetContactsAsync(string conditions, string childConditions, int pageSize, CancellationToken cancel) =>
            (await ListAsync(ConnectWiseSettings.CompanyUrlPath + "/contacts", conditions, childConditions, pageSize, cancel).ConfigureAwait(false)).Select(ToContact).ToArray();

        internal async Task<IEnumerable<AddressBookRecord>> GetCompaniesAsync(string conditions, string childConditions, int pageSize, CancellationToken cancel) =>
            (await ListAsync(ConnectWiseSettings.CompanyUrlPath + "/companies", conditions, childConditions, pageSize, cancel).ConfigureAwait(false)).Select(ToCompany).ToArray();

        private AddressBookRecord ToContact(JObject json)
        {
            var contact = json.ToObject<Classes.Contact>();
            var fields = new List<AddressBookField>
            {
                new AddressBookField(AddressBookFieldDescriptor.ContactName, (contact.firstName + " " + contact.lastName).Trim()),
                new AddressBookField(AddressBookFieldDescriptor.FirstName, contact.firstName),
                new AddressBookField(AddressBookFieldDescriptor.LastName, contact.lastName),
                new AddressBookField(AddressBookFieldDescriptor.CompanyName, (string)json.SelectToken("company.name")),
            };
            // Communication items are phone numbers, e-mail addresses or other; each is shown under its type's name.
            foreach (var item in json["communicationItems"]?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
            {
                var kind = (string)item["communicationType"];
                var descriptor = kind == "Email" ? AddressBookFieldDescriptor.Email : kind == "Phone" || kind == "Fax" ? AddressBookFieldDescriptor.Phone : null;
                var name = (string)item.SelectToken("type.name");
                if (descriptor != null)
                    fields.Add(new AddressBookField(string.IsNullOrEmpty(name) ? descriptor : descriptor.CloneWithNewName(name), (string)item["value"]));
            }
            return new AddressBookRecord(FindAddressBookRecordTypeById("contacts"), "contacts/" + contact.id, fields.Concat(Address(contact)).ToArray());
        }

        private AddressBookRecord ToCompany(JObject json)
        {
            var company = json.ToObject<Classes.Company>();
            return new AddressBookRecord(FindAddressBookRecordTypeById("companies"), "companies/" + company.id, new[]
            {
                new AddressBookField(AddressBookFieldDescriptor.CompanyName, company.name),
                new AddressBookField(AddressBookFieldDescriptor.Phone, company.phoneNumber),
                new AddressBookField(AddressBookFieldDescriptor.Fax, company.faxNumber),
                new AddressBookField(AddressBookFieldDescriptor.Website, company.website),
            }.Concat(Address(company)).ToArray());
        }

        private static IEnumerable<AddressBookField> Address(Classes.Entity entity) => new[]
        {
            new AddressBookField(AddressBookFieldDescriptor.Street, string.Join(", ", new[] { entity.addressLine1, entity.addressLine2 }.Where(l => !string.IsNullOrEmpty(l)))),
            new AddressBookField(AddressBookFieldDescriptor.City, entity.city),
            new AddressBookField(AddressBookFieldDescriptor.State, entity.state),
            new AddressBookField(AddressBookFieldDescriptor.Country, entity.country?.name),
        };

        // Conditions use the API's query language: a number by its last digits, names by their start, e-mail exactly.
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null)
                return Array.Empty<AddressBookRecord>();
            var results = new List<AddressBookRecord>();
            var digits = searchParameters.TelephoneNumber?.SearchDigits;
            var tail = digits?.Substring(Math.Max(0, digits.Length - 7));
            var names = searchParameters.Names?.SelectNonEmptyAndTrim().Select(n => n.Replace("\"", "")).ToArray() ?? Array.Empty<string>();
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                var path = ConnectWiseSettings.CompanyUrlPath + "/" + searchParameters.Id;
                var json = JObject.Parse(await _http.GetStringAsync(path).ConfigureAwait(false));
                return new[] { searchParameters.Id.StartsWith("contacts/", StringComparison.Ordinal) ? ToContact(json) : ToCompany(json) };
            }
            if (FindAddressBookRecordTypeById("contacts") != null)
            {
                string conditions = null, childConditions = null;
                if (!string.IsNullOrEmpty(tail))
                    childConditions = $"communicationItems/value like \"%{tail}%\"";
                else if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
                    childConditions = $"communicationItems/value=\"{searchParameters.EmailAddress}\"";
                else if (names.Length > 0)
                    conditions = string.Join(" or ", names.Select(n => $"firstName like \"{n}%\" or lastName like \"{n}%\""));
                if (conditions != null || childConditions != null)
                    results.AddRange(await GetContactsAsync(conditions, childConditions, 100, CancellationToken.None).ConfigureAwait(false));
            }
            if (FindAddressBookRecordTypeById("companies") != null)
            {
                string conditions = null;
                if (!string.IsNullOrEmpty(tail))
                    conditions = $"phoneNumber like \"%{tail}%\" or faxNumber like \"%{tail}%\"";
                else if (names.Length > 0 && string.IsNullOrEmpty(searchParameters.EmailAddress))
                    conditions = string.Join(" or ", names.Select(n => $"name like \"%{n}%\""));
                if (conditions != null)
                    results.AddRange(await GetCompaniesAsync(conditions, null, 100, CancellationToken.None).ConfigureAwait(false));
            }
            return results.Where(r => r.MatchesSearchParameters(searchParameters)).Skip(searchParameters.Offset).Take(searchParameters.Count).ToArray();
        }

        public ICursor GetCursor(CursorParameters p) => new ConnectWiseCursor(this, p ?? throw new ArgumentNullException(nameof(p)));

        // Screens of the web client, opened through its router: "ContactFV", "CompanyFV", "SalesActivityFV"...
        private string GetPopUrl(string id)
        {
            var parts = (id ?? "").Split('/');
            if (parts.Length != 2)
                return null;
            var screen = parts[0] == "contacts" ? "ContactFV" : parts[0] == "companies" ? "CompanyFV" : parts[0] == "Activity" ? "SalesActivityFV"
                : parts[0] == "Ticket" ? "SRDetail" : parts[0] == "Opportunity" ? "OpportunityFV" : parts[0] == "Projects" ? "ProjectHeaderFV" : null;
            return screen == null ? null : $"{Settings.PopUrl}ConnectWise.aspx?routeTo={screen}&recid={parts[1]}";
        }

        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            var url = GetPopUrl(record?.Id);
            if (url != null && !(record is RelatedDataRecord rdr && rdr.Type is CrmRelatedRecordType t && !t.SupportsShow))
                actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, url) { DisplayText = "Show in ConnectWise", ImageSet = GetImage("Addin") });
            if (record is AddressBookRecord)
            {
                actions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction) { DisplayText = "Create activity", ImageSet = GetImage("Activity") });
                actions.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction) { DisplayText = "Create and show activity", ImageSet = GetImage("Activity") });
            }
            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            if (addinAction?.Action != "ShowRecord")
                throw new NotSupportedException();
            Platform.Current.OpenUrlInBrowser(addinAction.Url);
            return Task.CompletedTask;
        }

        // The call becomes a sales activity of the configured type and status, assigned to the configured member.
        public async Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject activity)
        {
            if (!(activity is CallActivityObject call) || !(addinAction?.Record is AddressBookRecord abr) || addinAction.Action?.StartsWith("CreatePhoneActivity", StringComparison.Ordinal) != true)
                throw new NotSupportedException();
            var id = int.Parse(abr.Id.Substring(abr.Id.IndexOf('/') + 1), CultureInfo.InvariantCulture);
            var body = new JObject
            {
                ["name"] = call.Subject,
                ["notes"] = call.Description,
                ["type"] = new JObject { ["id"] = Settings.ActivityTypeId },
                ["status"] = new JObject { ["id"] = Settings.ActivityStatusId },
                ["assignTo"] = new JObject { ["id"] = Settings.ActivityUserId },
                ["dateStart"] = call.Start.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture),
                ["dateEnd"] = (call.Start + call.Duration).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture),
                [abr.Id.StartsWith("contacts/", StringComparison.Ordinal) ? "contact" : "company"] = new JObject { ["id"] = id }
            };
            var created = JObject.Parse(await _http.PostJsonForResultAsString(ConnectWiseSettings.SalesUrlPath + "/activities", body).ConfigureAwait(false));
            var record = new ActivityRecord(this, "Activity/" + (string)created["id"]);
            if (addinAction.Action == "CreatePhoneActivityAndShow")
                Platform.Current.OpenUrlInBrowser(GetPopUrl(record.Id));
            return record;
        }

        // A related list's path names the record: ":contactType/id=:id" becomes e.g. "contact/id=5".
        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            var parts = record.Id.Split('/');
            var results = new List<AddinRecord>();
            foreach (var type in relatedDataTypes.OfType<ConnectWiseRelatedDataType>())
            {
                var path = type.Id.Replace(":contactType", parts[0] == "contacts" ? "contact" : "company").Replace(":id", parts[1]);
                path += (path.Contains("?") ? "&" : "?") + "pageSize=" + (offset + limit).ToString(CultureInfo.InvariantCulture);
                var list = JArray.Parse(await _http.GetStringAsync(path).ConfigureAwait(false));
                results.AddRange(list.OfType<JObject>().Select(type.GetRelatedDataRecordFromJson));
            }
            return results.Skip(offset).Take(limit).ToArray();
        }

        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            return Task.FromResult(Array.Empty<AddinRecord>());
        }
    }
}
