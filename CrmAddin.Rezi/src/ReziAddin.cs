using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Rezi.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Rezi
{
    [CrmAddinDescription(Author = "JD", Description = AddinDescription)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class ReziAddin : CrmAddinBase, ICursorFeature, IModifyFeature, ISearchFeature
    {
        private const string AddinDescription = "Rezi";

        public override string Description => AddinDescription;

        internal ReziApiClient Client { get; private set; }

        internal PersonRecordType People { get; private set; }

        private OAuthClient _oauth;

        public ReziAddin(string id) : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration() => new ReziConfig(this);

        public override async Task Load(IKeyValueStorage storage)
        {
            var settings = storage == null ? new ReziSettings() : await ReziSettings.LoadAsync(storage).ConfigureAwait(false);

            // The agency's API client signs in with its client credentials; every call names the API version.
            _oauth = new OAuthClient(AddinDescription, this.GetIcons(), (r, c) => Task.FromResult(r.StatusCode == HttpStatusCode.Unauthorized))
            {
                ClientId = settings.ClientId,
                ClientSecret = settings.ClientSecret,
                GrantType = "client_credentials",
                TokenEndpoint = new Uri("https://auth.dezrez.com/Dezrez.Core.Api/oauth/token/"),
            };
            var httpClient = HttpClientFactory.Default.CreateHttpClient(inner => new AuthorizingHandler(CreateLoggingHttpHandler(inner), _oauth.RetryRequired, _oauth.GetAccessTokenAsync));
            httpClient.BaseAddress = new Uri("https://api.dezrez.com/api/");
            httpClient.DefaultRequestHeaders.Add("Rezi-Api-Version", "1.0");
            Client = new ReziApiClient(httpClient);
            await _oauth.GetAccessTokenAsync(CancellationToken.None).ConfigureAwait(false);

            People = new PersonRecordType(this);
            RecordTypes = new[] { People };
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
            return (await People.SearchAsync(searchParameters).ConfigureAwait(false)).Skip(searchParameters.Offset).Take(searchParameters.Count).ToArray();
        }

        // A new person also gets the Group field, which names the group to join.
        public AddressBookRecord CreateEmptyRecord(string typeId) =>
            new AddressBookRecord(People, null, People.GetAddressBookRecordFromJson(new JObject()).Fields.Append(new AddressBookField(PersonRecordType.Group, null)).ToArray());

        // A new person joins the group named in its Group field when the agency has one by that name; otherwise a new
        // group is made for the person alone.
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
                throw new ArgumentNullException(nameof(addressBookRecord));
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException();
            People.EnsureRequiredFieldsAreSet(addressBookRecord);
            var person = People.GetJsonFromAddressBookRecord(addressBookRecord);
            var groupName = addressBookRecord.GetValue<string>(PersonRecordType.Group);
            var group = string.IsNullOrWhiteSpace(groupName) ? null
                : ((JArray)(await Client.GlobalSearchGroupsAsync(groupName, 10, 1).ConfigureAwait(false))["Collection"])?.OfType<JObject>()
                    .FirstOrDefault(g => string.Equals((string)g["Name"], groupName.Trim(), StringComparison.OrdinalIgnoreCase));
            var saved = group != null
                ? await Client.AddGroupMemberToGroupAsync((long)group["Id"], person).ConfigureAwait(false)
                : await Client.AddGroupAsync(string.IsNullOrWhiteSpace(groupName) ? addressBookRecord.ContactName : groupName, person, "GroupMember").ConfigureAwait(false);
            // The answer is the group; its newest member is the person just added.
            var member = ((JArray)saved["Members"])?.Last?["Person"] as JObject;
            return member == null ? addressBookRecord : People.GetAddressBookRecordFromJsonCache(member);
        }

        public Task Delete(AddressBookRecord addressBookRecord) => throw new NotSupportedException();

        public bool SupportsDelta => false;

        public ICursor GetCursor(CursorParameters p) => new ReziCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
    }
}
