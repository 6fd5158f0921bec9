using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.ReallySimpleSystems.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ReallySimpleSystems
{
  /// <summary>CRM Add-In for Really Simple Systems.</summary>
  [CrmAddinDescription(Author = "AB", Description = AddinDescription)]
  [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
  [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
  public sealed class ReallySimpleSystemsAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature
  {

    #region CrmAddin

    /// <summary>Creates a new add-in instance.</summary>
    /// <param name="id">The ID of the add-in instance.</param>
    public ReallySimpleSystemsAddin(string id) : base(id)
    {
    }
    /// <summary>
    /// Shared by the attribute and the Description property, so both show the same text.
    /// </summary>
    private const string AddinDescription = "Really Simple Systems";
    /// <summary>Description of the add in.</summary>
    public override string Description => AddinDescription;

    internal ReallySimpleSystemsSettings Settings { get; private set; }

    internal Api.ReallySimpleSystemsRestClient Client { get; private set; }

    internal IEnumerable<CrmEntityType> EnabledEntityTypes
    {
      get;
      private set;
    }

    public override ICrmConfiguration CreateConfiguration() => new ReallySimpleSystemsConfig(this);

    /// <summary>Initializes this instance.</summary>
    /// <param name="storage">The storage with the add-in configuration.</param>
    private async Task InitializeSettingsAsync(IKeyValueStorage storage)
    {
      // With no storage, default settings are used and nothing is read.
      Settings = storage is null ? new ReallySimpleSystemsSettings() : await ReallySimpleSystemsSettings.LoadAsync(storage).ConfigureAwait(false);
    }

    private async Task UpgradeSettingsAsync()
    {
      // Saving after bumping the version means the upgrade runs only once per stored
      // configuration.
      if (ReallySimpleSystemsSettings.CurrentVersion > Settings.Version)
      {
        Logger.Info("Settings need to be upgraded, this may take a few seconds...");
        Settings.Version  = ReallySimpleSystemsSettings.CurrentVersion;
        await Settings.Save().ConfigureAwait(false);
      }
    }

    /// <summary>Loads the configuration for this instance.</summary>
    /// <param name="storage">The storage with the add-in configuration.</param>
    public override async Task Load(IKeyValueStorage storage)
    {
      // Settings must be loaded before the upgrade, entity types and client below, which all read
      // them.
      await InitializeSettingsAsync(storage).ConfigureAwait(false);

      await UpgradeSettingsAsync().ConfigureAwait(false);

      // Only supported types whose plural name is listed in the settings are enabled; an unknown
      // name in the settings is ignored.
      EnabledEntityTypes = SupportedEntityTypes.Where( et => Settings.EnabledEntityTypeNames.Contains(et.PluralName) ).ToArray();

      // The record type id is the API resource name, which later lookups match against.
      RecordTypes = EnabledEntityTypes.Select(et => new AddressBookRecordType(this, et.ApiResource, et.SingularName, et.SupportsCreate)).ToArray();

      CreateClient(Settings);

      // Load fails if the connection test throws, so a bad domain or token surfaces at load time.
      await Client.TestConnection().ConfigureAwait(false);
    }

    /// <summary>
    /// Also called from the configuration page with unsaved settings, so the client can be rebuilt
    /// before Load runs.
    /// </summary>
    internal void CreateClient(ReallySimpleSystemsSettings _Settings)
    {
      var httpClient  = HttpClientFactory.Default.CreateHttpClient(hch => {
        // The token is read on each request through the delegate, so a later change to the
        // settings' token is picked up without rebuilding.
        return new AuthorizingHandler(CreateLoggingHttpHandler(hch), (_, __) => Task.FromResult(false) , _ => Task.FromResult(_Settings.Token), "Bearer");
      });

      Client          = new Api.ReallySimpleSystemsRestClient(httpClient, _Settings.APIBase);
     }
    /// <inheritdoc />
    public async Task<string> GetAccessTokenAsync(CancellationToken cancel)
    {
      // Returns the stored token as is; it is never refreshed here.
      return Settings.Token;
    }
    public override Task Unload()
    {
      return Task.CompletedTask;
    }
    #endregion

    private CrmEntityType GetCrmEntityTypeFromAbr(AddressBookRecord abr)
    {
      // Returns null when the record's type is not among the enabled types.
      var crmEntityType = EnabledEntityTypes.FirstOrDefault(eet => abr.Type.Id == eet.ApiResource);

      // Throws instead of returning null, so callers never see a null entity type.
      return crmEntityType is null ? throw new NotSupportedException("Records of type '" + abr.Type.Name + "' are either disabled or not supported.") : crmEntityType;
    }

    /// <summary>All fields must be complete - wait for pending photos before further processing.</summary>
    internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
    {
      // Image values may still be pending tasks; each is awaited and replaced by its result so
      // later code sees a plain image.
      foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
      {
        if (field.Value is Task<RawImage> imageValue)
        {
          var rawImage  = await imageValue.ConfigureAwait(false);
          field.Value   = rawImage;
        }
      }
    }

    /// <inheritdoc />
    public AddinAction[] GetActions(AddinRecord record)
    {
      var actions = new List<AddinAction>();

      if (record is not null)
        if (record is AddressBookRecord abr)
        {
          // Throws NotSupportedException for disabled types, so the null check below is not
          // reached in that case.
          var entityType = GetCrmEntityTypeFromAbr(abr); // Find CrmEntityType
          if (entityType is null)
            return actions.ToArray()!;

          // Actions are added only for features the entity type reports.
          if (entityType.SupportsShowRecord)
            actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, null!)
            {
              DisplayText = "Show " + abr.Type.Name,
              ImageSet = ImageSet.FromResourcesOfCallingAssembly(nameof(ReallySimpleSystems) + abr.Type.Name)
            });
          
          if (entityType.SupportsCreatePhoneActivity)
            actions.Add(new AddinAction(record, nameof(CreatePhoneActivity), AddinActionKind.CallAction, null!)
            {
              DisplayText = "Create phone activity",
              ImageSet = ImageSet.FromResourcesOfCallingAssembly(nameof(ReallySimpleSystems) + "Call")
            });

          if (entityType.SupportsCreatePhoneActivityAndShow)
            actions.Add(new AddinAction(record, AddinAction.CommonActions.CreatePhoneActivityAndShow, AddinActionKind.CallAction, null!)
            {
              DisplayText = "Create and show phone activity",
              ImageSet = ImageSet.FromResourcesOfCallingAssembly(nameof(ReallySimpleSystems) + "Call")
            });
        }
        else if (record is ActivityRecord act)
        {
          // The activity's URL is passed as the action data, unlike record actions, which pass
          // null.
          actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(record))
          {
            DisplayText = "Show phone activity",
            ImageSet = ImageSet.FromResourcesOfCallingAssembly(nameof(ReallySimpleSystems) + "Call")
          });
        }

      return actions.ToArray()!;
    }

    /// <inheritdoc />
    public Task DoAction(AddinAction addinAction)
    {
      // Only ShowRecord is handled here; the phone activity actions go through DoActivityAction.
      if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
      {
        return ShowRecord(addinAction.Record);
      }

      throw new NotImplementedException();
    }

    /// <inheritdoc />
    public Task ShowRecord(AddinRecord addinRecord)
    {
      if (addinRecord is null)
        throw new ArgumentNullException(nameof(addinRecord));

      var url = GetPopUrl(addinRecord); // correct url
      
      Platform.Current.OpenUrlInBrowser(url);

      return Task.CompletedTask;
    }

    /// <summary>
    /// Builds a browser URL such as domain/page.asp?p=contact&amp;id=42&amp;action=1.
    /// </summary>
    private string GetPopUrl(AddinRecord addinRecord)
    {

      string Type = "";
      string Id = "";

      if (addinRecord is AddressBookRecord ar)
      {
        // Strip trailing 's' from Type.Id for Url (contact, account). Get actual Id from JSON
        Id = (string)JObject.Parse(ar.Id)["Id"];
        // "contacts" becomes "contact" and "accounts" becomes "account"; TrimEnd removes every
        // trailing 's', not just one.
        Type = ar.Type.Id.TrimEnd(new[] { 's' }); 
      }
      else if (addinRecord is ActivityRecord atr)
      {
        Type = "activity";
        Id = addinRecord.Id;
      }

      // Any other record type leaves Type and Id empty, giving a URL with empty parameters.
      var url = Settings.Domain + "/page.asp?p=" + Type + "&id=" + Id + "&action=1";

      return url;
    }

    /// <inheritdoc />
    public Task<AddinRecord> DoActivityAction(AddinAction activityAction, ActivityObject activity)
    {
      // Both the call activity and an address book record are required; anything else is not
      // supported.
      if (!(activity is CallActivityObject call) || !(activityAction?.Record is AddressBookRecord abr))
        throw new NotSupportedException();

      if ("CreatePhoneActivity".Equals(activityAction?.Action, StringComparison.Ordinal))
      {
        return CreatePhoneActivity(abr, call);
      }

      if ("CreatePhoneActivityAndShow".Equals(activityAction?.Action, StringComparison.Ordinal))
      {
        return CreatePhoneActivity(abr, call, true);
      }

      throw new NotSupportedException();
    }

    //
    // Action - Create Phone Activity
    //
    internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false)
    {
      // Get associated accountid from ABR
      string accountid = (string)JObject.Parse(record.Id)["AccountId"];

      // Create anonomous type for json output (Really Simple weirdness)
      var json = new { type = "Phone Call", notes = call.Description, accountId = accountid, date = call.Start.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) };

      // Save record in Really Simple
      var jobj = await Client.Create("activities", JObject.FromObject(json)).ConfigureAwait(false); // Fetch JSON object with result

      // Read here but not used further.
      var result_url = (string)jobj["metadata"]["url"];
      // Throws if the response lacks a record object.
      var result_id = (string)jobj["record"]["id"];

      // The new activity's plain id is kept so GetPopUrl can use it directly.
      var activity = new ActivityRecord(this, result_id);

      if (showAfterCreate)
        await ShowRecord(activity).ConfigureAwait(false);

      return activity!;  // The created record with assigned id from the CRM
    }

    /// <inheritdoc />
    public AddressBookRecord CreateEmptyRecord(string typeId) // Called when making new phone call
    {
      // FirstOrDefault returns null for a disabled or unknown type, and the next line then throws.
      var entityType = EnabledEntityTypes.FirstOrDefault(et => et.ApiResource == typeId);
      var entity = entityType.CreateEmptyEntity();
      return entityType.CreateAbrFromEntity(this, entity);
    }

    /// <inheritdoc />
    public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
    {
      if (addressBookRecord is null)
        throw new ArgumentNullException(nameof(addressBookRecord));

      // Only new records without an id can be saved; existing ones cannot be edited.
      if (!(string.IsNullOrEmpty(addressBookRecord.Id)))
        throw new NotSupportedException();

      var entityType = GetCrmEntityTypeFromAbr(addressBookRecord);
      var entity = entityType.CreateEntityFromAbr(addressBookRecord);

      string new_id = "";
      string new_account_id = "";

      // If Contact
      if (entity is ContactsEntity contact) // if "contact" and not account in addressBookRecord, have to create some account for it.
      {
        // Create new account first. Then add its ID to contact's AccountId.
        var acc = new AccountsEntity() { name = contact.AccountName, ownerID = Settings.UserId}; // Create new account and update AccountId in Contact
        // The account must exist first because the contact is created with its id.
        var jacc = await Client.Create("accounts", JObject.FromObject(acc)).ConfigureAwait(false); // Fetch JSON object with result
        string account_new_id = (string)jacc["record"]["id"]; // Get new Account id

        // update account id to contact.
        contact.accountid = new_account_id = account_new_id;  //Set new accounts ID to contact
        JObject joContactEntity = JObject.FromObject(contact);
        // The API rejects the AccountName field, so it is removed after serializing.
        joContactEntity.Remove("AccountName"); // Must delete "AccountName" from JSON object since REST API will produce errors

        var jcon = await Client.Create("contacts", joContactEntity).ConfigureAwait(false); // Fetch JSON object with result
        new_id = (string)jcon["record"]["id"];
      }
      // If account
      else if (entity is AccountsEntity account)
      {
        // New accounts are always owned by the user chosen in the settings.
        account.ownerID = Settings.UserId;
        var jcon = await Client.Create(entityType.ApiResource, JObject.FromObject(account)).ConfigureAwait(false); // Fetch JSON object with result
        new_id = new_account_id = (string)jcon["record"]["id"];
      }

      // The id has the form of the records read (JSON with the record's and its account's ids), which showing the
      // record and logging a call read.
      return addressBookRecord.AssignId(AccountsEntityType.RecordId(new_id, new_account_id));  // The created ABR with assigned id from the CRM
    }

    /// <inheritdoc />
    public Task Delete(AddressBookRecord addressBookRecord)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Cursors always list all records, not just changes.
    /// </summary>
    public bool SupportsDelta => false;

    /// <inheritdoc />
    public ICursor GetCursor(CursorParameters p)
    {
      return new ReallySimpleSystemsCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
    }
    /// <summary>
    /// These instances are shared by all add-in instances and by the configuration page.
    /// </summary>
    private static readonly Api.AccountsEntityType _Accounts = new Api.AccountsEntityType();
    private static readonly Api.ContactsEntityType _Contacts = new Api.ContactsEntityType();


    /// <inheritdoc />
    internal static IEnumerable<CrmEntityType> SupportedEntityTypes = new CrmEntityType[] { _Accounts, _Contacts };
  }
}
