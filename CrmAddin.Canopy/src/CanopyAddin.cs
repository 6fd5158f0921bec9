/*
 * Wires a CRM add-in to a remote client API over OAuth. Load reads and upgrades the stored
 * settings, registers a single client record type, and builds a refresh-capable OAuth client from
 * the stored token JSON. It then wraps that OAuth client in an authorizing HTTP client and makes a
 * one-item list request. Search, GetActions and GetCursor all depend on the RecordTypes, Settings
 * and Client that Load sets, so Load must finish first. DoAction and Delete always throw
 * NotSupportedException.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;
using CrmAddin.Canopy.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Canopy
{
  [CrmAddinDescription(Author = "RX", Description = AddinDescription)]
  [CrmAddinActionFeatureParameters(
    CanCreateActivity = false,
    CanShowActivity = false,
    CanShowRecord = true)]
  public sealed class CanopyAddin : CrmAddinBase, IActionFeature, ICursorFeature, ISearchFeature
  {
    /// <summary>
    /// Static, so it is shared by every add-in instance; each image type name is resolved from
    /// resources once and then reused.
    /// </summary>
    private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
    /// <summary>
    /// Created in InitializeOAuth and handed to CreateApiClient; it holds the live token pair for
    /// every API request.
    /// </summary>
    private OAuthClient _refreshFlowClient;

    private const string AddinDescription = "Canopy";

    internal CanopyApiClient CreateApiClient(OAuthClient oauth)
    {
      // Each request passes through the logging handler and then the authorizing handler, which
      // gets its token from oauth.GetAccessTokenAsync, sends it with the "Bearer" scheme and
      // consults oauth.RetryRequired.
      var httpClient = HttpClientFactory.Default.CreateHttpClient(
        inner => new AuthorizingHandler(
          CreateLoggingHttpHandler(inner),
           oauth.RetryRequired,
           oauth.GetAccessTokenAsync,
           "Bearer"));
      return new CanopyApiClient(httpClient);
    }

    /// <summary>
    /// The delegate flags a response only when its status is 401 Unauthorized; any other status
    /// counts as authorized.
    /// </summary>
    internal OAuthClient CreateRefreshClient(string clientId, string secret, OAuthResult tokens)
      => new OAuthClient(
        this.GetDescription(),
        this.GetIcons(),
        (hrm, ct) => Task.FromResult(hrm.StatusCode == HttpStatusCode.Unauthorized))
      {
        ClientId = clientId,
        ClientSecret = secret,
        GrantType = "authorization_code",
        ResponseMethod = OAuthResponseMethod.FormPost,
        Tokens = tokens,
        TokenEndpoint = new Uri("https://api.canopytax.com/public/v2/token")
      };

    private void InitializeOAuth()
    {
      // Settings.OAuthTokens must hold token JSON saved by the configuration page; JObject.Parse
      // throws on null or malformed text, and that exception fails Load.
      var tokens = new OAuthResult(null, JObject.Parse(Settings.OAuthTokens), null);
      _refreshFlowClient = CreateRefreshClient(Settings.ClientId, Settings.ClientSecret, tokens);
      // Each refresh writes the new token JSON back into Settings and saves it, so the next Load
      // starts from the latest tokens.
      _refreshFlowClient.TokensChanged += async (sender, e) =>
      {
        Settings.OAuthTokens = _refreshFlowClient.Tokens.Json.ToString();
        await Settings.Save().ConfigureAwait(false);
      };
    }

    #region Layout

    internal static ImageSet GetImage(string type)
    {
      // The resource name is AddinDescription plus the key, so type "Client" looks for
      // "CanopyClient"; if that yields no images, the generic "CanopyAddin" set is used and cached
      // under the same key.
      return _cachedImages.GetOrAdd(type,key =>
        {
          var img = ImageSet.FromResourcesOfCallingAssembly($"{AddinDescription}{key}");
          if(img?.Images?.Any() != true)
          {
            img = ImageSet.FromResourcesOfCallingAssembly("CanopyAddin");
          }
          return img;
        });
    }

    public override string Description
    {
      get
      {
        return AddinDescription;
      }
    }

    internal CanopySettings Settings { get; private set; }
    internal IWebServerExtensibility WebServer { get; private set; }
    internal CanopyApiClient Client { get; private set; }

    #endregion Layout

    #region ICrmAddin implementation

    public CanopyAddin(string id, IWebServerExtensibility webServer)
      : base(id)
    {
      WebServer = webServer;
    }

    public override ICrmConfiguration CreateConfiguration()
    {
      return new CanopyConfig(this);
    }

    /// <summary>
    /// The order matters: settings must exist before the upgrade, and RecordTypes must exist before
    /// Search or a cursor runs. The OAuth client must exist before the API client. The final
    /// one-item list of records changed since yesterday probes the connection, and any failure
    /// there fails Load.
    /// </summary>
    public override async Task Load(IKeyValueStorage storage)
    {
      await InitializeSettingsAsync(storage).ConfigureAwait(false);
      await UpgradeSettingsAsync().ConfigureAwait(false);
      RecordTypes = new[] { new ClientRecordType(this) };
      InitializeOAuth();
      Client = CreateApiClient(_refreshFlowClient);
      await Client.ListAsync(DateTime.Today.AddDays(-1), 1).ConfigureAwait(false);
    }

    private async Task InitializeSettingsAsync(IKeyValueStorage storage)
    {
      if (storage == null)
      {
        Settings = new CanopySettings();
      }
      else
      {
        Settings = await CanopySettings.LoadAsync(storage).ConfigureAwait(false);
      }
    }

    private async Task UpgradeSettingsAsync()
    {
      // Moving from version 0 to 1 only stamps the new version and saves; no stored values are
      // changed.
      if (Settings.Version < 1)
      {
        Logger.Info("Settings need to be upgraded, this may take a few seconds...");
        Settings.Version = 1;
        await Settings.Save().ConfigureAwait(false);
      }
    }

    public override Task Unload()
    {
      return Task.CompletedTask;
    }

    #endregion ICrmAddin implementation

    #region ISearchFeature implementation

    public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
    {
      if (searchParameters == null)
      {
        return Array.Empty<AddressBookRecord>();
      }
      // Paging is applied after merging every type's results. For example, with Offset 10 and
      // Count 5, where two types return 8 and 7 records, the merged 15 are skipped to the 11th and
      // records 11 to 15 are returned.
      return (await Task.WhenAll(RecordTypes.Select(rt => (rt as CrmRecordType).SearchAsync(searchParameters))).ConfigureAwait(false))
        .SelectMany(rec => rec)
        .Skip(searchParameters.Offset).Take(searchParameters.Count)
        .ToArray();
    }

    #endregion ISearchFeature implementation

    #region IActionFeature implementation

    /// <summary>
    /// Returns at most one action; the array is empty for null, for non-address-book records, or
    /// for types that are not CrmRecordType or lack show-record support.
    /// </summary>
    public AddinAction[] GetActions(AddinRecord record)
    {
      List<AddinAction> actions = new List<AddinAction>();
      if (record == null) return actions.ToArray();
      if (record is AddressBookRecord abr)
      {
        if (!(abr.Type is CrmRecordType crt)) return actions.ToArray();
        if (crt.SupportsShowRecord)
          actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default) { DisplayText = "Show " + abr.Type.Name, ImageSet = GetImage(abr.Type.Name) });
      }
      return actions.ToArray();
    }


    public Task DoAction(AddinAction addinAction)
    {
      throw new NotSupportedException();
    }

    #endregion IActionFeature implementation

    #region ICursorFeature implementation

    public Task Delete(AddressBookRecord addressBookRecord)
    {
      throw new NotSupportedException();
    }

    public bool SupportsDelta => true;
    /// <summary>
    /// SupportsDelta is true because the cursor fetches only records modified since
    /// Settings.LastCacheUtc, unless a reset forces a full fetch.
    /// </summary>
    public ICursor GetCursor(CursorParameters cursorParameters)
    {
      return new CanopyCursor(this, cursorParameters ?? throw new ArgumentNullException(nameof(cursorParameters)));
    }

    #endregion ICursorFeature implementation
  }
}
