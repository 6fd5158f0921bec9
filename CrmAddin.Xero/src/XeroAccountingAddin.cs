using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Xero.Accounting.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Xero.Accounting
{
    [CrmAddinDescription(Author = "JD", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = false, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class XeroAccountingAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, IModifyFeature, ISearchFeature
    {
        private const string AddinDescription = "Xero Accounting";

        public override string Description => AddinDescription;

        internal XeroApiClient Client { get; private set; }

        private ContactRecordType _contacts;
        private OAuthClient _oauth;

        public XeroAccountingAddin(string id) : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration() => new XeroConfig(this);

        public override async Task Load(IKeyValueStorage storage)
        {
            var settings = storage == null ? new XeroSettings() : await XeroSettings.LoadAsync(storage).ConfigureAwait(false);

            // A Xero custom connection signs in with its client credentials and reaches its one organisation.
            _oauth = new OAuthClient(AddinDescription, this.GetIcons(), (r, c) => Task.FromResult(r.StatusCode == HttpStatusCode.Unauthorized))
            {
                ClientId = settings.ClientId,
                ClientSecret = settings.ClientSecret,
                GrantType = "client_credentials",
                Scope = "accounting.contacts",
                IncludeScopeInAccessTokenRequest = true,
                TokenEndpoint = new Uri("https://identity.xero.com/connect/token"),
            };
            var httpClient = HttpClientFactory.Default.CreateHttpClient(inner => new AuthorizingHandler(CreateLoggingHttpHandler(inner), _oauth.RetryRequired, _oauth.GetAccessTokenAsync));
            httpClient.BaseAddress = new Uri("https://api.xero.com/api.xro/2.0/");
            httpClient.DefaultRequestHeaders.Accept.ParseAdd("application/json");
            Client = new XeroApiClient(httpClient);
            await _oauth.GetAccessTokenAsync(CancellationToken.None).ConfigureAwait(false);

            _contacts = new ContactRecordType(this);
            RecordTypes = new[] { _contacts };
        }

        public override Task Unload()
        {
            _oauth?.Dispose();
            return Task.CompletedTask;
        }

        // Numbers as Xero keeps them ("+44 20 7946000") are read in the form the host uses.
        internal PhoneNumber ParseNumber(string dialString) => AreaProvider.Default.CreateNumber(dialString);

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters) =>
            searchParameters == null ? Array.Empty<AddressBookRecord>() : (await _contacts.SearchAsync(searchParameters).ConfigureAwait(false)).ToArray();

        private static string GetPopUrl(AddinRecord record) => string.IsNullOrEmpty(record?.Id) ? null : "https://go.xero.com/Contacts/View/" + record.Id;

        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            if (record is AddressBookRecord abr && abr.Type is ContactRecordType type)
            {
                actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record)) { DisplayText = "Show " + type.Name, ImageSet = ImageSet.FromResourcesOfCallingAssembly("XeroContact") });
                actions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null) { DisplayText = "Add call to history", ImageSet = ImageSet.FromResourcesOfCallingAssembly("XeroCall") });
            }
            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            if (addinAction?.Action != "ShowRecord")
                throw new NotSupportedException();
            Platform.Current.OpenUrlInBrowser(GetPopUrl(addinAction.Record) ?? throw new ArgumentException("The record has no id."));
            return Task.CompletedTask;
        }

        // The call goes into the contact's history and notes.
        public async Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject activity)
        {
            if (!(activity is CallActivityObject call) || !(addinAction?.Record is AddressBookRecord record) || addinAction.Action != "CreatePhoneActivity")
                throw new NotSupportedException();
            await Client.AddHistoryAsync(record.Id, call.Subject + ": " + call.Description).ConfigureAwait(false);
            return record;
        }

        public AddressBookRecord CreateEmptyRecord(string typeId) => _contacts.GetAddressBookRecordFromJson(new JObject());

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
                throw new ArgumentNullException(nameof(addressBookRecord));
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException();
            _contacts.EnsureRequiredFieldsAreSet(addressBookRecord);
            ContactRecordType.EnsureFieldsAreShortEnough(addressBookRecord);
            var created = await Client.CreateContactAsync(_contacts.GetJsonFromAddressBookRecord(addressBookRecord)).ConfigureAwait(false);
            return _contacts.GetAddressBookRecordFromJson(created);
        }

        public Task Delete(AddressBookRecord addressBookRecord) => throw new NotSupportedException();
    }
}
