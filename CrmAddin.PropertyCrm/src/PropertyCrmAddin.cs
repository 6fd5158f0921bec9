/*
 * Connects the host's address book to the CRM. Loading reads the settings, updates their version,
 * logs in through the API client and then publishes the single client record type. Search, record
 * display and contact creation all go through that record type and client, which share one
 * settings object. Records can be shown in the browser or added, but editing an existing id and
 * deleting are rejected.
 */
#nullable enable
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.PropertyCrm.Api;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.PropertyCrm
{
  /// <summary>
  /// The attributes offer record display and contact creation, and declare activity actions and
  /// contact editing unavailable to the host.
  /// </summary>
  [CrmAddinDescription(Author = "JD", Description = AddinDescription)]
  [CrmAddinActionFeatureParameters(CanCreateActivity = false,
                                   CanShowActivity = false,
                                   CanShowRecord = true)]
  [CrmAddinModifyFeatureParameters(CanAddContact = true,
                                   CanEditContact = false)]
  public sealed class PropertyCrmAddin : CrmAddinBase, IActionFeature, IModifyFeature, ISearchFeature
  {
    private const string AddinDescription = "Property CRM";

    /// <summary>
    /// Static and keyed by image type, so every addin instance shares it, and each resource lookup,
    /// fallback included, is cached once per type.
    /// </summary>
    private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new();

    internal static ImageSet? GetImage(string type)
    {
      // Under concurrent first calls GetOrAdd may run the factory more than once, but only one
      // result is stored. For type "Call" it looks for resource "PropertyCrmCall" and falls back
      // to the generic addin image when that is missing or empty.
      return _cachedImages.GetOrAdd(type, key =>
      {
        var image = ImageSet.FromResourcesOfCallingAssembly($"PropertyCrm{key}");
        if (image == null || !image.Images.Any())
        {
          image = ImageSet.FromResourcesOfCallingAssembly("PropertyCrmAddin");
        }

        return image;
      });
    }

    public override string Description => AddinDescription;

    internal PropertyCrmSettings? Settings { get; private set; }

    internal PropertyCrmClientRecordType? Clients { get; private set; }

    internal PropertyCrmApiClient? Client { get; private set; }

    public PropertyCrmAddin(string id) : base(id) { }

    public override ICrmConfiguration CreateConfiguration() => new PropertyCrmConfig(this);

    public override async Task Load(IKeyValueStorage? storage)
    {
      // Order matters: the upgrade and the client both read Settings. The login in
      // InitializeClientAsync throws before RecordTypes is assigned, so a failed login leaves this
      // load without record types.
      await InitializeSettingsAsync(storage).ConfigureAwait(false);
      await UpgradeSettingsAsync().ConfigureAwait(false);
      await InitializeClientAsync().ConfigureAwait(false);

      Clients = new PropertyCrmClientRecordType(this);
      RecordTypes = new[] { Clients };
    }

    private async Task InitializeSettingsAsync(IKeyValueStorage? storage)
    {
      // Defaults built here carry no Storage, so GetTokenAsync skips persisting the token.
      if (storage == null)
      {
        Settings = new PropertyCrmSettings();
      }
      else
      {
        Settings = await PropertyCrmSettings.LoadAsync(storage).ConfigureAwait(false);
      }
    }

    private async Task UpgradeSettingsAsync()
    {
      // A stored config without a Version keeps the initializer's CurrentVersion, so only an older
      // explicit number triggers this rewrite.
      if (PropertyCrmSettings.CurrentVersion > Settings!.Version)
      {
        Logger.Info("Settings need to be upgraded, this may take a few seconds...");
        Settings.Version = PropertyCrmSettings.CurrentVersion;
        await Settings.Save().ConfigureAwait(false);
      }
    }

    private async Task InitializeClientAsync()
    {
      // The client shares Settings, so tokens it refreshes later are written into this same
      // object.
      var httpClient = HttpClientFactory.Default.CreateHttpClient(handler => CreateLoggingHttpHandler(handler));

      Client = new PropertyCrmApiClient(httpClient, Settings!);
      if (!await Client.GetTokenAsync().ConfigureAwait(false))
      {
        throw new UserFriendlyException("Failed to log in.");
      }
    }

    public override Task Unload() => Task.CompletedTask;

    public async Task<AddressBookRecord[]?> Search(SearchParameters? searchParameters)
    {
      if (searchParameters == null)
      {
        return Array.Empty<AddressBookRecord>();
      }

      // Queries that carry an id or any non-blank place or other term get no results and are not
      // sent to the CRM.
      if (!string.IsNullOrEmpty(searchParameters.Id) ||
          searchParameters.Places.SelectNonEmptyAndTrim().Count() > 0 ||
          searchParameters.Others.SelectNonEmptyAndTrim().Count() > 0)
      {
        return Array.Empty<AddressBookRecord>();
      }

      return (await Clients!.SearchAsync(searchParameters).ConfigureAwait(false)).ToArray();
    }

    public AddinAction[]? GetActions(AddinRecord? record)
    {
      var addinActions = new List<AddinAction>();
      if (record != null)
      {
        if (record is AddressBookRecord addressBookRecord)
        {
          // Records of any other record type get no actions.
          if (addressBookRecord.Type is not PropertyCrmClientRecordType clientType)
          {
            return addinActions.ToArray();
          }

          if (clientType.SupportsShowRecord)
          {
            // The URL is null when the record has no id.
            addinActions.Add(new AddinAction(record, nameof(ShowRecord), default, GetPopUrl(record, false))
            {
              DisplayText = $"Show {clientType.Name}",
              ImageSet = GetImage(clientType.Name)
            });
          }

          if (clientType.SupportsShowRecordInEditMode)
          {
            addinActions.Add(new AddinAction(record, "ShowRecordInEditMode", default, GetPopUrl(record, editMode: true))
            {
              DisplayText = $"Show {clientType.Name} in edit mode",
              ImageSet = GetImage(clientType.Name)
            });
          }

          if (clientType.SupportsCreatePhoneActivity)
          {
            addinActions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null)
            {
              DisplayText = "Create phone activity",
              ImageSet = GetImage("Call")
            });
          }

          if (clientType.SupportsCreatePhoneActivityAndShow)
          {
            addinActions.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, null)
            {
              DisplayText = "Create and show phone activity",
              ImageSet = GetImage("Call")
            });
          }
        }
      }

      return addinActions.ToArray();
    }

    public Task DoAction(AddinAction? addinAction)
    {
      // Dispatch matches the exact action name by ordinal comparison; any other name, or a null
      // action, ends in NotImplementedException.
      if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
      {
        return ShowRecord(addinAction?.Record, false);
      }

      if ("ShowRecordInEditMode".Equals(addinAction?.Action, StringComparison.Ordinal))
      {
        return ShowRecord(addinAction?.Record, true);
      }

      throw new NotImplementedException();
    }

    private Task ShowRecord(AddinRecord? addinRecord, bool editMode)
    {
      if (addinRecord == null)
      {
        throw new ArgumentNullException(nameof(addinRecord));
      }

      var url = GetPopUrl(addinRecord, editMode);
      if (url == null)
      {
        throw new NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");
      }

      Platform.Current.OpenUrlInBrowser(url);
      return Task.CompletedTask;
    }

    private string? GetPopUrl(AddinRecord? addinRecord, bool editMode)
    {
      // Builds a link into the CRM web UI from Settings.Url, not ApiUrl, and inserts the id
      // unescaped. With Url "X" and id "42" it returns "X?r=clients/view&id=42", or
      // "X?r=clients/update&id=42&t=c" in edit mode.
      if (string.IsNullOrEmpty(addinRecord?.Id))
      {
        return null;
      }

      if (!editMode)
      {
        return $"{Settings!.Url}?r=clients/view&id={addinRecord?.Id}";
      }

      return $"{Settings!.Url}?r=clients/update&id={addinRecord?.Id}&t=c";
    }

    public AddressBookRecord CreateEmptyRecord(string? typeId)
    {
      // Assumes typeId resolves to a CrmRecordType; otherwise the null result is dereferenced and
      // throws.
      return (FindAddressBookRecordTypeById(typeId) as CrmRecordType)!.GetAddressBookRecordFromJson(new JObject())!;
    }

    public async Task<AddressBookRecord?> Save(AddressBookRecord? addressBookRecord)
    {
      if (addressBookRecord == null)
      {
        throw new ArgumentNullException(nameof(addressBookRecord));
      }

      // Only new records are accepted, since a record with an id would be an edit.
      if (!string.IsNullOrEmpty(addressBookRecord.Id))
      {
        throw new NotSupportedException();
      }

      var type = addressBookRecord.Type as CrmRecordType;
      type!.EnsureRequiredFieldsAreSet(addressBookRecord);
      var json = type.GetJsonFromAddressBookRecord(addressBookRecord);

      await Client!.AddClientAsync(json).ConfigureAwait(false);

      // The add reply is not read, so the new contact is found again by a one-hit search on its
      // first phone number, email and names. First throws InvalidOperationException when that
      // search finds nothing.
      var clients = await Client.SearchAsync(new SearchObject()
      {
        E164PhoneNumber = addressBookRecord.TelephoneNumbers.FirstOrDefault(),
        EmailAddress = addressBookRecord.Email,
        Names = addressBookRecord.Names?.ToArray(),
        Limit = 1
      })
        .ConfigureAwait(false);

      return Clients!.GetAddressBookRecordFromJson(clients.First());
    }

    public Task Delete(AddressBookRecord? addressBookRecord) => throw new NotSupportedException();
  }
}
