/*
 * Connects the host's address book to a CRM reached over JSON-RPC. Loading the settings decides
 * which record types exist and builds the client; the feature methods then search, list actions,
 * open records in the browser, log calls as phone activities and create new records. Load must
 * finish before the other members run, because Search, Save, GetPopUrl and the cursor read the
 * Settings, RecordTypes or Client that it sets. Each action carries a string name that DoAction or
 * DoActivityAction later matches back to a method. OtysConfig edits the same settings on the
 * host's configuration screen.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.Otys.Api;
using CrmAddin.Otys.JsonRpc;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Otys
{
  [CrmAddinDescription(Author = "XY", Description = AddinDescription)]
  [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
  [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
  public sealed class OtysAddin : CrmAddinBase, IActionFeature, IModifyFeature, ISearchFeature, ICursorFeature, IActivityActionFeature
  {
    /// <summary>
    /// Both the class attribute and the Description property use this value, so it has to be a
    /// const.
    /// </summary>
    private const string AddinDescription = "OTYS";

    internal JsonRpcClient Client { get; private set; }

    /// <summary>
    /// The cache is static, so every add-in instance shares it. Its keys are the type strings
    /// passed to GetImage.
    /// </summary>
    private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

    public override string Description => AddinDescription;

    internal OtysSettings Settings { get; private set; }

    /// <summary>
    /// Looks up an embedded image named by the prefix plus the type, so "Call" becomes a lookup of
    /// "OtysCall". If that lookup finds nothing, the add-in's default image is used. Under
    /// concurrent first calls GetOrAdd may run the factory more than once, but only one result is
    /// stored.
    /// </summary>
    internal static ImageSet GetImage(string type)
    {
      return _cachedImages.GetOrAdd(type, key =>
      {
        var image = ImageSet.FromResourcesOfCallingAssembly("Otys" + key);
        // The test "?.Any() != true" covers a null set, null Images and an empty image list at
        // once.
        if (image?.Images?.Any() != true)
        {
          image = ImageSet.FromResourcesOfCallingAssembly("OtysAddin");
        }
        return image;
      });
    }

    public OtysAddin(string id)
        : base(id)
    {

    }

    public override ICrmConfiguration CreateConfiguration()
    {
      return new OtysConfig(this);
    }

    /// <summary>
    /// The order matters. Settings must be loaded and upgraded before RecordTypes reads
    /// EnabledRecordTypeNames and before the client reads ApiKey.
    /// </summary>
    public override async Task Load(IKeyValueStorage storage)
    {
      await InitializeSettingsAsync(storage).ConfigureAwait(false);
      await UpgradeSettingsAsync().ConfigureAwait(false);
      // Stored names are compared case-insensitively with each type's plural name. An unknown name
      // maps to null and is filtered out, so it is ignored rather than failing the load.
      this.RecordTypes = Settings.EnabledRecordTypeNames.Select(etn =>
              {
                if (etn.Equals(CandidateRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                  return new CandidateRecordType(this);
                if (etn.Equals(RelationContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                  return new RelationContactRecordType(this);
                if (etn.Equals(RelationRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                  return new RelationRecordType(this);
                return (CrmRecordType)null;
              }).Where(rt => rt != null);
      Client = await JsonRpcClient.CreateClientAsync(CreateLoggingHttpClient(@"https://ows.otys.nl/jservice.php"), Settings.ApiKey).ConfigureAwait(false);
    }

    /// <summary>
    /// The factory's inner handler is wrapped by the logging handler from CreateLoggingHttpHandler.
    /// The url becomes the client's base address.
    /// </summary>
    internal HttpClient CreateLoggingHttpClient(string url)
    {
      var http = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
      http.BaseAddress = new Uri(url);
      return http;
    }

    /// <summary>
    /// A null storage gives default settings instead of throwing.
    /// </summary>
    private async Task InitializeSettingsAsync(IKeyValueStorage storage)
    {
      if (storage == null)
      {
        this.Settings = new OtysSettings();
      }
      else
      {
        this.Settings = await OtysSettings.LoadAsync(storage).ConfigureAwait(false);
      }
    }

    private async Task UpgradeSettingsAsync()
    {
      // Version works as a marker. Settings below 1 are raised to 1 and saved once, so later loads
      // skip this branch.
      if (1 > this.Settings.Version)
      {
        Logger.Info("Settings need to be upgraded, this may take a few seconds...");
        this.Settings.Version = 1;
        await this.Settings.Save().ConfigureAwait(false);
      }
    }

    public override Task Unload()
    {
      return Task.CompletedTask;
    }

    /// <summary>
    /// An image field may hold a pending Task&lt;RawImage&gt; instead of an image. Each such field
    /// is replaced by its result, one field at a time. A faulted task throws out of this method and
    /// leaves the later fields unresolved; callers catch that.
    /// </summary>
    internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
    {
      foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
      {
        if (field.Value is Task<RawImage> imgTask)
        {
          var img = await imgTask.ConfigureAwait(false);
          field.Value = img;
        }
      }
    }

    /// <summary>
    /// A null parameters object gives an empty result. All record types are searched in parallel,
    /// their results are joined in record-type order, and Offset and Count then apply to the joined
    /// list. For example, if two types return 30 and 20 records, Offset 25 with Count 10 yields the
    /// last 5 of the first type and the first 5 of the second.
    /// </summary>
    public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
    {
      if (searchParameters == null)
      {
        return Array.Empty<AddressBookRecord>();
      }

      var results = await Task.WhenAll(this.RecordTypes.Select(rt => (rt as CrmRecordType).SearchAsync(searchParameters))).ConfigureAwait(false);
      // This is a lazy query over the already materialized result arrays. Enumerating it again at
      // the end therefore returns the same record objects whose photo fields were resolved below.
      var records = results.SelectMany(rec => rec).Skip(searchParameters.Offset).Take(searchParameters.Count);
      if (searchParameters.WithPictures)
      {
        // Photos are resolved only after paging, so images are awaited just for the records that
        // are returned. All of those records are handled concurrently.
        await Task.WhenAll(records.Select(async abr => {
          // This catch also sees a failure while awaiting an image, so one failed photo does not
          // fail the search.
          try
          {
            await AwaitPhotosAsync(abr).ConfigureAwait(false);
          }
          catch (Exception exc)
          {
            Logger.Exception(exc, nameof(Search));
            // The failed photo is left out, not kept as its faulted task.
            foreach (var field in abr.Fields.Where(f => f.Value is Task<RawImage>))
              field.Value = null;
          }
        })).ConfigureAwait(false);
      }
      return records.ToArray();
    }

    /// <summary>
    /// Builds the list from the record type's Supports flags. The action names set here are the
    /// ones DoAction and DoActivityAction compare against, so both sides must stay in step. A null
    /// record, a record of another kind, or an address book record whose type is not a
    /// CrmRecordType gives an empty array.
    /// </summary>
    public AddinAction[] GetActions(AddinRecord addinRecord)
    {
      var actions = new List<AddinAction>();
      if (addinRecord != null)
      {
        if (addinRecord is AddressBookRecord record)
        {
          if (record.Type is not CrmRecordType recordType)
          {
            return actions.ToArray();
          }

          if (recordType.SupportsShowRecord)
          {
            // The pop URL is computed now for the action, and ShowRecord computes it again when
            // the action runs.
            actions.Add(new AddinAction(addinRecord, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(addinRecord))
            {
              DisplayText = "Show " + recordType.Name,
              ImageSet = GetImage(recordType.Name),
            });
          }
          if (recordType.SupportsShowRecordInEditMode)
          {
            actions.Add(new AddinAction(addinRecord, "ShowRecordInEditMode", AddinActionKind.Default)
            {
              DisplayText = "Show " + recordType.Name + " in edit mode",
              ImageSet = GetImage(recordType.Name),
            });
          }
          // The three phone-activity names are handled by DoActivityAction. DoAction throws for
          // them.
          if (recordType.SupportsCreatePhoneActivity)
          {
            actions.Add(new AddinAction(addinRecord, nameof(CreatePhoneActivity), AddinActionKind.CallAction)
            {
              DisplayText = "Create phone activity",
              ImageSet = GetImage("Call")
            });
          }
          if (recordType.SupportsCreatePhoneActivityAndShow)
          {
            actions.Add(new AddinAction(addinRecord, "CreatePhoneActivityAndShow", AddinActionKind.CallAction)
            {
              DisplayText = "Create and show phone activity",
              ImageSet = GetImage("Call")
            });
          }
          if (recordType.SupportsCreatePhoneActivityAndEdit)
          {
            actions.Add(new AddinAction(addinRecord, "CreatePhoneActivityAndEdit", AddinActionKind.CallAction)
            {
              DisplayText = "Create and edit phone activity",
              ImageSet = GetImage("Call")
            });
          }
        }
        else
        {
          if (addinRecord is ActivityRecord)
          {
            // An activity record gets only a show action.
            return new AddinAction[] { new AddinAction(addinRecord, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(addinRecord))
            {
              DisplayText = "Show Call Activity",
              ImageSet = GetImage("Call"),
            } };
          }
        }
      }
      return actions.ToArray();
    }

    /// <summary>
    /// Only the two show actions are handled. Any other name, or a null action, throws
    /// NotImplementedException.
    /// </summary>
    public Task DoAction(AddinAction addinAction)
    {
      if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
      {
        return ShowRecord(addinAction.Record);
      }
      else if ("ShowRecordInEditMode".Equals(addinAction?.Action, StringComparison.Ordinal))
      {
        return ShowRecord(addinAction.Record, true);
      }
      else
      {
        throw new NotImplementedException();
      }
    }

    /// <summary>
    /// Opens the record's web page through the platform and completes at once. If GetPopUrl returns
    /// null, that null is passed on unchanged.
    /// </summary>
    private Task ShowRecord(AddinRecord addinRecord, bool showInEditMode = false)
    {
      if (addinRecord is null)
        throw new ArgumentNullException(nameof(addinRecord));

      var url = GetPopUrl(addinRecord);

      Platform.Current.OpenUrlInBrowser(url);
      return Task.CompletedTask;
    }

    /// <summary>
    /// Everything up to and including the first '/' of the id is dropped. For "Candidate/123",
    /// IndexOf gives 9 and the id becomes "123". An id without '/' gives -1 + 1 = 0 and stays
    /// whole. The page path comes from the record type id for address book records, or is the
    /// activities page for activity records. Any other kind of record gives null.
    /// </summary>
    private string GetPopUrl(AddinRecord addinRecord)
    {
      if (addinRecord is null)
      {
        Logger.Warning("Cannot build pop url for null record.");
        return null;
      }

      if (addinRecord?.Id == null)
        return null;

      var id = addinRecord.Id.Substring(addinRecord.Id.IndexOf('/') + 1);
      if (addinRecord is AddressBookRecord record)
      {
        // Type ids are compared exactly, so a differently cased id falls through to the warning
        // branch.
        if (record.Type.Id == "Candidate")
        {
          return "https://" + Settings.Subdomain + ".otysapp.com/nl/modular.html#/candidates/" + id;
        }
        else if (record.Type.Id == "Relation")
        {
          return "https://" + Settings.Subdomain + ".otysapp.com/nl/modular.html#/crm/customers/" + id;
        }
        else if (record.Type.Id == "CustomerContact")
        {
          return "https://" + Settings.Subdomain + ".otysapp.com/nl/modular.html#/crm/contacts/" + id;
        }
        else
        {
          Logger.Warning("Cannot build pop url for unsupported record type '" + addinRecord.GetType().Name + "'.");
          return null;
        }
      }

      if (addinRecord is ActivityRecord)
      {
        return "https://" + Settings.Subdomain + ".otysapp.com/nl/modular.html#/activities/" + id;
      }
      return null;
    }

    /// <summary>
    /// The call must be a CallActivityObject and the action's record an AddressBookRecord, or
    /// NotSupportedException is thrown. The action name then decides whether the new activity is
    /// also opened. The returned record is the created activity.
    /// </summary>
    public async Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
    {
      if (!(call is CallActivityObject actualCall))
      {
        throw new NotSupportedException();
      }
      if (!(addinAction?.Record is AddressBookRecord crmrecord))
      {
        throw new NotSupportedException();
      }

      if (nameof(CreatePhoneActivity).Equals(addinAction?.Action, StringComparison.Ordinal))
      {
        return await CreatePhoneActivity(crmrecord, actualCall).ConfigureAwait(false);
      }

      if ("CreatePhoneActivityAndShow".Equals(addinAction?.Action, StringComparison.Ordinal))
      {
        return await CreatePhoneActivity(crmrecord, actualCall, true, false).ConfigureAwait(false);
      }

      if ("CreatePhoneActivityAndEdit".Equals(addinAction?.Action, StringComparison.Ordinal))
      {
        return await CreatePhoneActivity(crmrecord, actualCall, true, true).ConfigureAwait(false);
      }

      throw new NotSupportedException();
    }

    /// <summary>
    /// Date and time use the invariant culture with a 24-hour clock, so an afternoon start is sent
    /// as "14:05:09" whatever the machine's locale. The record's full Id, prefix included, goes out
    /// as relationId. The service's reply is read as a string and becomes the new activity's id.
    /// </summary>
    internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false, bool showInEditMode = false)
    {
      var parameters = new {
          name = call.Subject,
          date = call.Start.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture),
          time = call.Start.ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
          note = "",
          activityType = "",
          reminder = false,
          relationId = record.Id,
      };
      var jvalue = await Client.CreateObject("Otys.Services.ActivitiesService.add", JObject.FromObject(parameters)).ConfigureAwait(false);
      var newRecord = new ActivityRecord(this, (string)jvalue);
      if (showAfterCreate)
      {
        await ShowRecord(newRecord).ConfigureAwait(false);
      }
      return newRecord;
    }

    /// <summary>
    /// Builds a blank record by passing an empty JSON object through the type's usual JSON mapping.
    /// The fields therefore start as that mapping leaves them. An unknown typeId makes crmtype
    /// null.
    /// </summary>
    public AddressBookRecord CreateEmptyRecord(string typeId)
    {
      var crmtype = FindAddressBookRecordTypeById(typeId) as CrmRecordType;
      return crmtype.GetAddressBookRecordFromJson(new JObject());
    }

    /// <summary>
    /// Only new records are saved, matching CanEditContact = false: a record that already has an Id
    /// throws NotSupportedException. Required fields are checked first. The record is then turned
    /// into JSON and sent to the type's add method, and the returned value becomes the record's Id
    /// through AssignId.
    /// </summary>
    public async System.Threading.Tasks.Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
    {
      if (addressBookRecord is null)
        throw new ArgumentNullException(nameof(addressBookRecord));

      if (!String.IsNullOrEmpty(addressBookRecord.Id))
        throw new NotSupportedException();

      var recType = addressBookRecord.Type as OtysRecordType;
      recType.EnsureRequiredFieldsAreSet(addressBookRecord);
      // A contact takes two calls. The first creates a company that holds only the contact's
      // company name. The second creates the contact with relationId set to the new company's id.
      // If the second call fails, the company from the first call stays created.
      if (recType is RelationContactRecordType)
      {
        // There is not real API linked to contact, the only way to create one is to
        // create a brand new company and then add the contact (weired !?).
        // So the addressBookRecord must have a company name to be saved.
#pragma warning disable CS8604 // Possible null reference argument: EnsureRequiredFieldsAreSet checks for null already
        var emptyCompany = CreateEmptyRecord(RelationRecordType.SingularName);
#pragma warning restore CS8604 // Possible null reference argument.
        emptyCompany.CompanyName = addressBookRecord.CompanyName;
        var compRecType = emptyCompany.Type as OtysRecordType;
        var compRequest = compRecType.GetJsonFromAddressBookRecord(emptyCompany);
        var compResult = await Client.CreateObject(compRecType.modelNameAdd, compRequest).ConfigureAwait(false);

        var peopleRequest = recType.GetJsonFromAddressBookRecord(addressBookRecord);
        peopleRequest["relationId"] = (string)compResult; // create a people inside the newly created company.
        peopleRequest.Remove("relation"); // Remove the prorerty used for company
        var peopleResult = await Client.CreateObject(recType.modelNameAdd, peopleRequest).ConfigureAwait(false);
        return addressBookRecord.AssignId((string)peopleResult);
      }
      else
      {
        var request = recType.GetJsonFromAddressBookRecord(addressBookRecord);
        var result = await Client.CreateObject(recType.modelNameAdd, request).ConfigureAwait(false);
        return addressBookRecord.AssignId((string)result);
      }
    }

    public Task Delete(AddressBookRecord addressBookRecord)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// The cursor reports only Added operations from a full listing, never changes since an earlier
    /// run.
    /// </summary>
    public bool SupportsDelta => false;

    /// <summary>
    /// These names are offered in configuration and are the default selection when none was saved.
    /// They must match the names Load compares against.
    /// </summary>
    internal static string[] SupportedRecordTypeNames { get; } = new[] { CandidateRecordType.PluralName, RelationContactRecordType.PluralName, RelationRecordType.PluralName };

    /// <summary>
    /// Each call starts a new background listing of every enabled type.
    /// </summary>
    public ICursor GetCursor(CursorParameters p)
    {
      return new OtysCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
    }
  }

  /// <summary>
  /// Keeps its own settings object, created in LoadConfig and written in SaveConfig. The controls
  /// are built in the constructor before any settings are loaded, so they show empty text and all
  /// types selected until LoadConfig fills them.
  /// </summary>
  public class OtysConfig : CrmConfiguration
  {
    private readonly List<BaseControl> _controls = new List<BaseControl>();
    /// <summary>
    /// A copy is returned, so callers cannot change the stored list.
    /// </summary>
    public override BaseControl[] Controls => _controls.ToArray();

    public OtysConfig(OtysAddin addin)
      : base(addin)
    {
      this.CreateControls();
    }

    private TextBox _Subdomain;
    private TextBox _ApiKey;

    private OptionList _enabledEntityNames;
    private OtysSettings _currentSettings;

    /// <summary>
    /// LoadConfig must run first, because this writes into the settings object that LoadConfig
    /// creates. A selected value that is not a string becomes a null entry.
    /// </summary>
    public override Task SaveConfig(IKeyValueStorage storage)
    {
      _currentSettings.Subdomain = _Subdomain.Value;
      _currentSettings.ApiKey = _ApiKey.Value;
      _currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();

      return _currentSettings.SaveTo(storage);
    }

    public override async Task LoadConfig(IKeyValueStorage storage)
    {
      this._currentSettings = storage == null
        ? new OtysSettings()
        : await OtysSettings.LoadAsync(storage).ConfigureAwait(false);

      // Null settings become empty strings, so the text boxes never hold null.
      _Subdomain.Value = _currentSettings.Subdomain ?? "";
      _ApiKey.Value = _currentSettings.ApiKey ?? "";
      // When no choice was saved, every supported type is selected.
      _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? OtysAddin.SupportedRecordTypeNames;
    }

    private void CreateControls()
    {
      this._Subdomain = new TextBox
      {
        Label = "Subdomain",
        Value = _currentSettings?.Subdomain ?? "",
      };

      this._ApiKey = new TextBox
      {
        Label = "API Key",
        Value = _currentSettings?.ApiKey ?? "",
      };

      this._enabledEntityNames = new OptionList(OtysAddin.SupportedRecordTypeNames)
      {
        Label = "Entities",
        ListType = OptionList.OptionListType.Grid,
        SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? OtysAddin.SupportedRecordTypeNames,
      };

      // The list is cleared first so that a second call does not add the controls twice.
      this._controls.Clear();
      this._controls.AddRange(new BaseControl[] { this._Subdomain, this._ApiKey, this._enabledEntityNames });
    }
  }
}
