using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.ServiceTitan.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ServiceTitan
{
    [CrmAddinDescription(Author = "JD", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = false, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class ServiceTitanAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature
    {
        private const string AddinDescription = "ServiceTitan";

        public override string Description => AddinDescription;

        internal ServiceTitanSettings Settings { get; private set; }

        internal ServiceTitanApiClient Client { get; private set; }

        private OAuthClient _oauth;

        public ServiceTitanAddin(string id) : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration() => new ServiceTitanConfig(this);

        public override async Task Load(IKeyValueStorage storage)
        {
            Settings = storage == null ? new ServiceTitanSettings() : await ServiceTitanSettings.LoadAsync(storage).ConfigureAwait(false);

            // The app signs in with its client credentials; every API call also carries the app key.
            _oauth = new OAuthClient(AddinDescription, this.GetIcons(), (r, c) => Task.FromResult(r.StatusCode == HttpStatusCode.Unauthorized))
            {
                ClientId = Settings.ClientId,
                ClientSecret = Settings.ClientSecret,
                GrantType = "client_credentials",
                TokenEndpoint = new Uri("https://auth.servicetitan.io/connect/token"),
            };
            var httpClient = HttpClientFactory.Default.CreateHttpClient(inner => new AuthorizingHandler(CreateLoggingHttpHandler(inner), _oauth.RetryRequired, _oauth.GetAccessTokenAsync));
            httpClient.BaseAddress = new Uri("https://api.servicetitan.io/");
            httpClient.DefaultRequestHeaders.Add("ST-App-Key", Settings.AppKey);
            Client = new ServiceTitanApiClient(Settings.TenantId, httpClient);
            await _oauth.GetAccessTokenAsync(CancellationToken.None).ConfigureAwait(false);

            RecordTypes = new AddressBookRecordType[]
            {
                new ServiceTitanCrmApiRecordType(this, "customers", "Customer", true),
                new ServiceTitanCrmApiRecordType(this, "locations", "Location", true),
                new ServiceTitanSettingsApiRecordType(this, "technicians", "Technician", "home"),
                new ServiceTitanSettingsApiRecordType(this, "employees", "Employee", ""),
                new ServiceTitanSettingsApiRecordType(this, "business-units", "Business Unit", "address"),
                new ServiceTitanVendorRecordType(this),
            };
        }

        public override Task Unload()
        {
            _oauth?.Dispose();
            return Task.CompletedTask;
        }

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null)
                return Array.Empty<AddressBookRecord>();
            var types = RecordTypes.OfType<ServiceTitanCrmApiRecordType>().Where(t => t.SupportsSearch);
            return (await Task.WhenAll(types.Select(t => t.SearchAsync(searchParameters))).ConfigureAwait(false))
                .SelectMany(r => r).Skip(searchParameters.Offset).Take(searchParameters.Count).ToArray();
        }

        // Customers and locations open in the ServiceTitan web app; the other records have no page of their own here.
        private static string GetPopUrl(AddinRecord record)
        {
            var parts = record?.Id?.Split('/');
            return parts?.Length == 2 && (parts[0] == "customers" || parts[0] == "locations")
                ? $"https://go.servicetitan.com/#/{(parts[0] == "customers" ? "Customer" : "Location")}/{parts[1]}"
                : null;
        }

        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            if (record is AddressBookRecord abr && abr.Type is CrmRecordType type)
            {
                var url = GetPopUrl(record);
                if (url != null && type.SupportsShowRecord)
                    actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, url) { DisplayText = $"Show {type.Name}", ImageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + type.Name) });
                if (type.SupportsCreatePhoneActivity)
                    actions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null) { DisplayText = "Add call note", ImageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + "Call") });
            }
            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            if (addinAction?.Action != "ShowRecord")
                throw new NotSupportedException();
            Platform.Current.OpenUrlInBrowser(GetPopUrl(addinAction.Record) ?? throw new NotSupportedException($"Cannot show the record {addinAction.Record?.Id}"));
            return Task.CompletedTask;
        }

        // The call is written as a note on the customer or location ("customers/42" gives customers/42/notes).
        public async Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject activity)
        {
            if (!(activity is CallActivityObject call) || !(addinAction?.Record is AddressBookRecord record) || addinAction.Action != "CreatePhoneActivity")
                throw new NotSupportedException();
            await Client.CreateCrmNoteAsync(record.Id, call.Subject + Environment.NewLine + call.Description).ConfigureAwait(false);
            return record;
        }

        public AddressBookRecord CreateEmptyRecord(string typeId) =>
            ((CrmRecordType)FindAddressBookRecordTypeById(typeId)).GetAddressBookRecordFromJson(new JObject());

        public Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
                throw new ArgumentNullException(nameof(addressBookRecord));
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException();
            ((CrmRecordType)addressBookRecord.Type).EnsureRequiredFieldsAreSet(addressBookRecord);
            switch (addressBookRecord.Type)
            {
                case ServiceTitanCrmApiRecordType crm when crm.Id == "customers":
                    return crm.CreateAsync(addressBookRecord);
                case IServiceTitanCreatable creatable:
                    return creatable.CreateAsync(addressBookRecord);
                default:
                    throw new NotSupportedException($"Records of type {addressBookRecord.Type?.Name} can't be created.");
            }
        }

        public Task Delete(AddressBookRecord addressBookRecord) => throw new NotSupportedException();

        public bool SupportsDelta => true;

        public ICursor GetCursor(CursorParameters p) => new ServiceTitanCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
    }
}
