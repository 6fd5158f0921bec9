/*
 * Exposes an ActiveCampaign account to the host as a CRM add-in that searches contacts, streams
 * all contacts through a cursor and opens a contact in the browser. Load reads and upgrades the
 * stored settings, then builds the API client and the contact record type that later calls reach
 * through Client and ContactRecordType. Search delegates to the record type, GetActions and
 * DoAction both build the contact page address with GetPopUrl, and GetCursor hands the add-in to a
 * cursor that fetches contacts in the background.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;
using CrmAddin.ActiveCampaign.Api;
using IXRIRIX.Common.Core;

namespace CrmAddin.ActiveCampaign
{
  [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = true)]
  [CrmAddinDescription(Author = "Example Author", Description = AddinDescription)]
  public sealed class ActiveCampaignAddin : CrmAddinBase, 
    IActionFeature,
    ICursorFeature,
    ISearchFeature
  {
    private const string AddinDescription = "ActiveCampaign";

    public override string Description => AddinDescription;

      public ActiveCampaignAddin(string id) :
      base(id)
    {

    }

    /// <summary>
    /// Shared by every instance and keyed by record type name, so each image set is loaded from
    /// resources once per process.
    /// </summary>
    private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
    internal static ImageSet GetImage(string type)
    {
      return _cachedImages.GetOrAdd(type, key =>
      {
        var value = ImageSet.FromResourcesOfCallingAssembly($"{AddinDescription}{key}");
        // Only a set whose Images is empty falls back to the generic image; a null set or null
        // Images compares unequal to false and is returned and cached as is.
        if (value?.Images?.Any() == false)
        {
          return ImageSet.FromResourcesOfCallingAssembly(@"ActiveCampaignAddin");
        }
        else
        {
          return value;
        }
      });
    }

    internal ActiveCampaignSettings Settings { get; private set; }

    public override ICrmConfiguration CreateConfiguration() => new ActiveCampaignConfig(this);


    public override async Task Load(IKeyValueStorage storage)
    {
      // Settings must exist before the client is built, since CreateLoggingHttpClient reads the
      // API URL and key from them.
      await InitializeSettingsAsync(storage).ConfigureAwait(false);
      await UpgradeSettingsAsync().ConfigureAwait(false);
      Client = new ActiveCampaignApiClient(this);
      // Created after Client because its constructor copies addin.Client; swapping these two lines
      // would leave it holding null.
      ContactRecordType = new ActiveCampaignContactRecordType(this);
      RecordTypes = new[] { ContactRecordType };
    }

    private async Task InitializeSettingsAsync(IKeyValueStorage storage)
    {
      if (storage == null)
      {
        Settings = new ActiveCampaignSettings();
      }
      else
      {
        Settings = await ActiveCampaignSettings.LoadAsync(storage).ConfigureAwait(false);
      }
    }


    private async Task UpgradeSettingsAsync()
    {
      // Upgrading only stamps the current version and saves. With null storage the defaults
      // already carry CurrentVersion, so this branch, which needs the settings' Storage to save,
      // is skipped.
      if(ActiveCampaignSettings.CurrentVersion > Settings.Version)
      {
        Logger.Info($"Settings need to be upgraded, this may take a few seconds...");
        Settings.Version = ActiveCampaignSettings.CurrentVersion;
        await Settings.Save().ConfigureAwait(false);
      }
    }


    public override Task Unload() =>  Task.CompletedTask;


    internal ActiveCampaignContactRecordType ContactRecordType { get; private set; }
    internal ActiveCampaignApiClient Client { get; private set; }
    public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
    {
      if (searchParameters == null)
      {
        // Answering here keeps a null query away from the record type, which reads its properties
        // without a null check.
        return Array.Empty<AddressBookRecord>();
      }
      var results = await ContactRecordType.SearchAsync(searchParameters).ConfigureAwait(false);
      return results.ToArray();
    }

    public AddinAction[] GetActions(AddinRecord record)
    {
      var actions = new List<AddinAction>();
      if(record != null)
      {
        if (record is AddressBookRecord abr)
        {
          if (!(abr.Type is CrmRecordType crt))
          {
            return actions.ToArray();
          }
          if (crt.SupportsShowRecord)
          {
            // The page address is computed here as well as in ShowRecord, and is null when the
            // record has no Id.
            actions.Add(new AddinAction(record, @"ShowRecord", AddinActionKind.Default, GetPopUrl(record))
            {
              DisplayText = $@"Show {crt.Name}",
              ImageSet = GetImage(crt.Name)
            });
          }
        }
      }
      return actions.ToArray();
    }

    public Task DoAction(AddinAction addinAction)
    {
      if (@"ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
      {
        return ShowRecord(addinAction.Record);
      }
      throw new NotImplementedException();
    }

    private Task ShowRecord(AddinRecord addinRecord)
    {
      if (addinRecord == null)
      {
        throw new ArgumentNullException(nameof(addinRecord));
      }
      var popUrl = GetPopUrl(addinRecord);
      if (popUrl == null)
      {
        throw new NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");
      }
      Platform.Current.OpenUrlInBrowser(popUrl);
      return Task.CompletedTask;
    }

    private string GetPopUrl(AddinRecord addinRecord)
    {
      // A null record or empty Id gives null, which ShowRecord turns into NotSupportedException.
      if(string.IsNullOrEmpty(addinRecord?.Id))
      {
        return null;
      }
      // UriBuilder accepts a bare account name as the host, so a name without a dot gets the
      // hosted-domain suffix while a full address keeps its own host.
      var hostname = new UriBuilder(Settings.AccountName).Host;
      if (hostname.IndexOf('.') == -1)
      {
        hostname += @".activehosted.com";
      }
      return $"https://{hostname}/app/contacts/{addinRecord.Id}";
    }

    public bool SupportsDelta => true;

    public ICursor GetCursor(CursorParameters p) => new ActiveCampaignCursor(this, p ?? throw new ArgumentNullException(nameof(p)));

    internal HttpClient CreateLoggingHttpClient()
    {
      var client = HttpClientFactory.Default.CreateHttpClient(handler => base.CreateLoggingHttpHandler(handler));
      // Trailing slashes are trimmed so the base has exactly one slash before the versioned path,
      // and ending in a slash lets relative paths such as the contacts query resolve beneath it.
      client.BaseAddress = new Uri(Settings.ApiUrl.TrimEnd(new[] { '/' }) + @"/api/3/");
      client.DefaultRequestHeaders.Add(@"Api-Token", Settings.ApiKey);
      return client;
    }
  }
}
