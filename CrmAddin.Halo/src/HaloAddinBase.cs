using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.Halo.Api;
using CrmAddin.Halo.Api.RecordTypes;
using CrmAddin.Halo.Api.RelatedRecordTypes;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Halo
{
    // The add-in shared by HaloITSM, HaloPSA and HaloCRM: OAuth sign-in against the tenant's authorization server, the
    // enabled entities searched and cached through the resource server's API, related lists shown in the web portal.
    [CrmAddinActionFeatureParameters(CanShowRecord = true)]
    public abstract class HaloAddinBase : CrmAddinBase, ISearchFeature, ICursorFeature, IRelatedDataFeature, IActionFeature
    {
        protected static readonly ConcurrentDictionary<string, ImageSet> CachedImages = new ConcurrentDictionary<string, ImageSet>();

        internal static string[] SupportedRecordTypeNames { get; } = { UserRecordType.PluralName, "Clients", SiteRecordType.PluralName, SupplierRecordType.PluralName };

        protected HaloAddinBase(string id, IWebServerExtensibility webServer) : base(id)
        {
            WebServer = webServer;
        }

        internal IWebServerExtensibility WebServer { get; }
        internal HaloSettings Settings { get; private set; }
        internal OAuthClient OAuth { get; private set; }
        internal HaloApiClient Client { get; private set; }

        internal abstract ImageSet GetImage(string type);

        public bool SupportsDelta => false;

        public override ICrmConfiguration CreateConfiguration() => new HaloConfigBase(this);

        internal static OAuthClient CreateOAuthClient(string description, ImageSet image, string authUrl, string clientId, string tenant, IWebServerExtensibility webServer, OAuthResult tokens)
        {
            return new OAuthClient(description, image)
            {
                AuthorizationEndpoint = new Uri(authUrl.TrimEnd('/') + "/authorize"),
                TokenEndpoint = new Uri(authUrl.TrimEnd('/') + "/token"),
                RedirectEndpoint = new Uri("/haloauth", UriKind.Relative),
                WebServer = webServer,
                ClientId = clientId,
                Scope = "all",
                ExtraParameters = string.IsNullOrEmpty(tenant) ? null : new[] { new KeyValuePair<string, string>("tenant", tenant) },
                Tokens = tokens
            };
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            Settings = storage == null ? new HaloSettings() : await HaloSettings.LoadAsync(storage).ConfigureAwait(false);
            var tokens = string.IsNullOrEmpty(Settings.Tokens) ? null : new OAuthResult(null, JObject.Parse(Settings.Tokens));
            OAuth = CreateOAuthClient(Description, GetImage("Addin"), Settings.AuthServer, Settings.ClientId, Settings.Tenant, WebServer, tokens);
            OAuth.TokensChanged += async (sender, e) =>
            {
                Settings.Tokens = OAuth.Tokens.Json.ToString(Newtonsoft.Json.Formatting.None);
                await Settings.Save().ConfigureAwait(false);
            };
            var http = HttpClientFactory.Default.CreateHttpClient(hch => new AuthorizingHandler(CreateLoggingHttpHandler(hch), OAuth.RetryRequired, OAuth.GetAccessTokenAsync, tokens?.TokenType ?? "Bearer"));
            http.BaseAddress = new Uri(Settings.ResourceServer.TrimEnd('/') + "/");
            Client = new HaloApiClient(http);
            // The signed-in agent proves that the tokens work.
            await Client.GetSingle("Agent/me").ConfigureAwait(false);

            var enabled = Settings.EnabledRecordTypeNames ?? SupportedRecordTypeNames;
            RecordTypes = new HaloRecordType[] { new UserRecordType(this), new ClientRecordType(this), new SiteRecordType(this), new SupplierRecordType(this) }
                .Where((rt, i) => enabled.Contains(SupportedRecordTypeNames[i], StringComparer.OrdinalIgnoreCase)).ToArray();
        }

        public override Task Unload()
        {
            OAuth?.Dispose();
            return Task.CompletedTask;
        }

        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            foreach (var field in abr.Fields.Where(f => f.Value is Task<RawImage>))
                field.Value = await ((Task<RawImage>)field.Value).ConfigureAwait(false);
        }

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null)
                return Array.Empty<AddressBookRecord>();
            var found = (await Task.WhenAll(RecordTypes.Cast<CrmRecordType>().Select(rt => rt.SearchAsync(searchParameters))).ConfigureAwait(false))
                .SelectMany(r => r).Skip(searchParameters.Offset).Take(searchParameters.Count).ToArray();
            await Task.WhenAll(found.Select(AwaitPhotosAsync)).ConfigureAwait(false);
            return found;
        }

        public ICursor GetCursor(CursorParameters p) => new HaloCursor(this, p ?? throw new ArgumentNullException(nameof(p)));

        // Related lists are read page by page until offset plus limit rows are in, then paged together.
        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            var results = new List<AddinRecord>();
            foreach (var type in relatedDataTypes.OfType<HaloRelatedRecordType>())
            {
                var json = await Client.GetRelatedListAsync(type.BuildPathAndQuery(record.Id, offset + limit, 1)).ConfigureAwait(false);
                results.AddRange((json?[type.Selector] as JArray ?? new JArray()).OfType<JObject>().Select(type.GetRelatedDataRecordFromJson));
            }
            return results.Skip(offset).Take(limit).ToArray();
        }

        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            return Task.FromResult(Array.Empty<AddinRecord>());
        }

        // A related record's id is its page in the web portal, e.g. "/ticket?id=42" on the resource server's host.
        public AddinAction[] GetActions(AddinRecord record)
        {
            if (!(record is RelatedDataRecord rdr) || !(rdr.Type is CrmRelatedRecordType type) || !type.SupportsShow || string.IsNullOrEmpty(rdr.Id))
                return Array.Empty<AddinAction>();
            return new[] { new AddinAction(record, "ShowRecord", AddinActionKind.Default, new Uri(new Uri(Settings.ResourceServer), rdr.Id).ToString()) { DisplayText = "Show " + type.Name, ImageSet = rdr.Icon } };
        }

        public Task DoAction(AddinAction addinAction)
        {
            if (addinAction?.Action != "ShowRecord")
                throw new NotSupportedException();
            Platform.Current.OpenUrlInBrowser(addinAction.Url);
            return Task.CompletedTask;
        }
    }
}
