using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.LorraVio.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;

namespace CrmAddin.LorraVio
{
    [CrmAddinDescription(Author = "TM", Description = AddinDescription)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class LorraVioAddin : CrmAddinBase, ISearchFeature, ICursorFeature, IModifyFeature
    {
        private const string AddinDescription = "LorraVio";

        private OAuthClient _oAuth;

        public LorraVioAddin(string id) : base(id)
        {
        }

        public override string Description => AddinDescription;

        internal static string[] SupportedRecordTypeNames { get; } = { ContactRecordType.PluralName, AccountRecordType.PluralName };

        internal LorraVioSettings Settings { get; private set; }

        internal LorraVioRestClient Client { get; private set; }

        public override ICrmConfiguration CreateConfiguration() => new LorraVioConfig(this);

        public override async Task Load(IKeyValueStorage storage)
        {
            Settings = storage == null ? new LorraVioSettings() : await LorraVioSettings.LoadAsync(storage).ConfigureAwait(false);

            _oAuth = CreateOAuthClient(Settings, string.IsNullOrEmpty(Settings.Tokens) ? null : new OAuthResult(null, JObject.Parse(Settings.Tokens), null));
            // Tokens are kept with the settings, so a restart reuses them.
            _oAuth.TokensChanged += async (sender, e) =>
            {
                if (Settings.Storage != null && _oAuth.Tokens?.AccessToken != null)
                {
                    Settings.Tokens = _oAuth.Tokens.Json.ToString();
                    await Settings.Save().ConfigureAwait(false);
                }
            };
            Client = new LorraVioRestClient(HttpClientFactory.Default.CreateHttpClient(inner =>
                new AuthorizingHandler(CreateLoggingHttpHandler(inner), _oAuth.RetryRequired, ParseToken, "Bearer")), Settings.BaseApiUrl);

            RecordTypes = (Settings.EnabledRecordTypeNames ?? SupportedRecordTypeNames).Select<string, LorraVioRecordType>(etn =>
            {
                if (ContactRecordType.PluralName.Equals(etn, StringComparison.OrdinalIgnoreCase))
                    return new ContactRecordType(this);
                if (AccountRecordType.PluralName.Equals(etn, StringComparison.OrdinalIgnoreCase))
                    return new AccountRecordType(this);
                return null;
            }).Where(rt => rt != null).ToArray();

            // Signs in now, so wrong credentials show at load.
            await ParseToken(CancellationToken.None).ConfigureAwait(false);
        }

        public override Task Unload()
        {
            _oAuth?.Dispose();
            return Task.CompletedTask;
        }

        internal OAuthClient CreateOAuthClient(LorraVioSettings settings, OAuthResult tokens)
        {
            return new OAuthClient(AddinDescription, null, (hrm, t) => Task.FromResult(hrm.StatusCode == HttpStatusCode.Unauthorized))
            {
                GrantType = "password",
                TokenEndpoint = new Uri(settings.AuthUrl),
                Username = settings.username,
                Password = settings.password,
                ExtraParameters = new[] { new KeyValuePair<string, string>("tenant", settings.tenant) },
                Tokens = tokens,
            };
        }

        // As LorraVioConfig.ParseToken: the password grant answers with its tokens under "result".
        private async Task<string> ParseToken(CancellationToken cancel)
        {
            await _oAuth.GetAccessTokenAsync(cancel).ConfigureAwait(false);
            if (_oAuth.Tokens.AccessToken == null)
            {
                var result = (JObject)_oAuth.Tokens.Json["result"];
                _oAuth.Tokens = new OAuthResult(null, (string)result["accessToken"], "",
                                                (long)(Convert.ToDateTime(result["accessTokenExpireOn"]).ToUniversalTime() - DateTime.UtcNow).TotalSeconds, (string)result["refreshToken"], null);
            }
            return _oAuth.Tokens.AccessToken;
        }

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            var results = await Task.WhenAll(RecordTypes.Cast<LorraVioRecordType>().Select(rt => rt.SearchAsync(searchParameters))).ConfigureAwait(false);
            return results.SelectMany(r => r).Skip(searchParameters.Offset).Take(searchParameters.Count).ToArray();
        }

        public bool SupportsDelta => true;

        public ICursor GetCursor(CursorParameters p) => new LorraVioCursor(this, p ?? throw new ArgumentNullException(nameof(p)));

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            return (FindAddressBookRecordTypeById(typeId) as CrmRecordType).GetAddressBookRecordFromJson(new JObject());
        }

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
                throw new ArgumentNullException(nameof(addressBookRecord));
            // Records are only created here; the add-in does not edit them.
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException();

            var recType = (LorraVioRecordType)addressBookRecord.Type;
            recType.EnsureRequiredFieldsAreSet(addressBookRecord);
            var json = recType.GetJsonFromAddressBookRecord(addressBookRecord);
            var response = await Client.CreateEntity(recType.CreateEntityApiEndPoint, json).ConfigureAwait(false);
            Logger.Info($"Created {recType.Name} {response["result"]?["id"]}");
            return recType.GetAddressBookRecordFromJson((JObject)response["result"]);
        }

        public Task Delete(AddressBookRecord addressBookRecord) => throw new NotSupportedException();
    }
}
