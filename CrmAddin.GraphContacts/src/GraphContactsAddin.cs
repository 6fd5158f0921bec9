/*
 * Connects a CRM add-in host to contact folders, calendars and mail folders reached through an
 * HTTP client. Load must run first: it reads or defaults the settings, upgrades them, builds the
 * API client, makes one test call, and then builds the related-data types before the contact
 * record types, because each contact type is given that related array. Search, Save, cursors and
 * related-data queries all go through the shared Client and the per-folder record types. Picture
 * fields start out holding a photo id string, which is later replaced by a fetched image or by
 * null.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.GraphContacts.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.GraphContacts
{
  [CrmAddinModifyFeatureParameters(CanEditContact = true, CanAddContact = true)]
  [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = false)]
  [CrmAddinDescription(Author = "J. Doe", Description = AddinDescription)]
  public sealed class GraphContactsAddin : CrmAddinBase, IActionFeature, ICursorFeature, IModifyFeature, ISearchFeature, IRelatedDataFeature
  {
    private const string AddinDescription = "Microsoft Outlook People";

    /// <summary>
    /// Static, so every add-in instance shares one image cache keyed by type name, and each image
    /// set is looked up at most once per key.
    /// </summary>
    private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
    private CrmRelatedRecordType[] _relatedRecordTypes;

    internal static ImageSet GetImage(string type)
    {
      // For the key "Event" this first tries resources named "GraphContactsEvent". If that set is
      // null or empty, it falls back to the generic "GraphContactsAddin" set, and the fallback is
      // cached under "Event" too.
      return _cachedImages.GetOrAdd(type, key =>
      {
        var rslt = ImageSet.FromResourcesOfCallingAssembly("GraphContacts" + key);
        if (rslt?.Images?.Any() != true)
          rslt = ImageSet.FromResourcesOfCallingAssembly("GraphContactsAddin");
        return rslt;
      });
    }

    public override string Description => AddinDescription;

    internal GraphContactsSettings Settings { get; private set; }

    internal GraphContactsClient Client { get; private set; }

    public GraphContactsAddin(string id)
      : base(id)
    {
    }

    public override ICrmConfiguration CreateConfiguration()
    {
      return new GraphContactsConfig(this);
    }
    public override async Task Load(IKeyValueStorage storage)
    {
      await InitializeSettingsAsync(storage).ConfigureAwait(false);
      await UpgradeSettingsAsync().ConfigureAwait(false);
      Client = CreateApiClient(Settings);
      // Give it a go for debugging so we know whether the users credentials work (may do a log in pass)
      await Client.GetMyNameAsync().ConfigureAwait(false);
      // Calendar types come first, then mail-folder types, in one array that every contact record
      // type below shares.
      _relatedRecordTypes = Settings.RelatedCalendars.Select(cal => new GraphEventRelatedRecordType(this, cal.Id, cal.Name))
        .Concat<CrmRelatedRecordType>(Settings.RelatedMailFolders.Select(fol => new GraphMessageRelatedRecordType(this, fol.Id, fol.DisplayName))).ToArray();
      RecordTypes = Settings.Folders.Select(folder => new GraphContactRecordType(this, folder.Id, folder.DisplayName, _relatedRecordTypes));
    }
    internal GraphContactsClient CreateApiClient(GraphContactsSettings settings)
    {
      // The logging handler is passed to the factory so that the client's requests go through it;
      // relative request paths resolve against the base address set next.
      var httpClient = HttpClientFactory.Default.CreateHttpClient(CreateLoggingHttpHandler);      
      httpClient.BaseAddress = new Uri("https://graph.microsoft.com/v1.0/");
      return new GraphContactsClient(httpClient, settings);
    }

    private async Task InitializeSettingsAsync(IKeyValueStorage storage)
    {
      // With no storage, defaults are used and nothing is loaded; in either case a null folder
      // list becomes the single default contacts folder.
      if (storage == null)
        Settings = new GraphContactsSettings();
      else
        Settings = await GraphContactsSettings.LoadAsync(storage).ConfigureAwait(false);
      if (Settings.Folders == null)
        Settings.Folders = new[] { new Folder { Id = "contacts", DisplayName = "Contacts" } };
    }

    private async Task UpgradeSettingsAsync()
    {
      const int latestVersion = 1;
      // For example, stored version 0 is raised to 1 and saved once; settings already at version 1
      // are left as they are and not saved.
      if (Settings.Version < latestVersion)
      {
        Logger.Info("Settings need to be upgraded, this may take a few seconds...");
        Settings.Version = latestVersion;
        await Settings.Save().ConfigureAwait(false);
      }
    }

    public override Task Unload()
    {
      return Task.CompletedTask;
    }

    /// <summary>
    /// Replaces each image field that holds a pending photo task with the photo it produces; an
    /// exception from any task ends the loop for this record.
    /// </summary>
    private static async Task AwaitPhotosAsync(AddressBookRecord abr)
    {
      // Grab the images and complete the full record
      foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
      {
        if (field.Value is Task<RawImage> photoTask)
        {
          var photo = await photoTask.ConfigureAwait(false);
          field.Value = photo;
        }
      }
    }

    /// <summary>
    /// Searches the addin for address book records that match the given criteria.
    /// </summary>
    /// <param name="searchParameters">Search criteria</param>
    /// <returns>Array of matching records</returns>
    public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
    {
      if (searchParameters == null)
        return Array.Empty<AddressBookRecord>();
      // Every record type is searched in parallel, and paging is applied only after merging. For
      // example, Offset 10 and Count 5 over two folders of 8 hits gives 16 records sorted by Id,
      // of which the 11th to 15th are returned.
      var searches = await Task.WhenAll(RecordTypes.Select(rt => ((GraphContactRecordType)rt).SearchAsync(searchParameters))).ConfigureAwait(false);
      var records = searches.SelectMany(rec => rec).OrderBy(rec => rec.Id).Skip(searchParameters.Offset).Take(searchParameters.Count).ToArray();
      // Request images
      foreach (var abr in records)
      {
        var idField = abr.GetFields(FieldWellKnownName.Picture).FirstOrDefault();
        if (idField != null)
          idField.Value = searchParameters.WithPictures && idField.Value is string id ? Client.GetPhotoAsync(id) : null;
      }
      if (searchParameters.WithPictures)
        await Task.WhenAll(records.Select(async abr =>
        {
          // Photo failures are logged per record so that one bad photo does not fail the whole
          // search.
          try
          {
            await AwaitPhotosAsync(abr).ConfigureAwait(false);
          }
          catch (Exception ex)
          {
            Logger.Exception(ex);
          }
        })).ConfigureAwait(false);
      return records.ToArray();
    }

    public AddinAction[] GetActions(AddinRecord record)
    {
      var actions = new List<AddinAction>();
      // A null record or an unknown record kind yields an empty array.
      if (record != null)
      {
        if (record is AddressBookRecord)
          actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.ApplicationToPerform) { DisplayText = "Show Contact", ImageSet = GetImage("Addin") });
        else if (record is RelatedDataRecord related)
        {
          // Related record ids must contain a '|' with the URL as the second segment; an id
          // without one throws here.
          var url = related.Id.Split('|')[1];
          actions.Add(new AddinAction(record, "ShowRecord", default(AddinActionKind), url) { DisplayText = $"Show {(related.Type is GraphEventRelatedRecordType ? "Event" : "Message")}", ImageSet = related.Icon });
        }
      }
      return actions.ToArray();
    }

    public Task DoAction(AddinAction addinAction)
    {
      // Only related records with an id can be acted on; every other action throws
      // NotSupportedException.
      if (addinAction.Record is RelatedDataRecord rdr && !string.IsNullOrEmpty(rdr.Id))
      {
        var url = rdr.Id.Split('|')[1];
        Platform.Current.OpenUrlInBrowser(url);
        return Task.CompletedTask;
      }
      throw new NotSupportedException();
    }

    public AddressBookRecord CreateEmptyRecord(string typeId)
    {
      // Builds the record by parsing an empty JSON object through the record type found by id, so
      // field defaults come from that type's mapping.
      return ((CrmRecordType)FindAddressBookRecordTypeById(typeId)).GetAddressBookRecordFromJson(new JObject());
    }
    public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
    {
      if (addressBookRecord == null)
        throw new ArgumentNullException(nameof(addressBookRecord));
      // Only new records can be saved; a record that already has an id is rejected, as updates are
      // not handled.
      if (!string.IsNullOrEmpty(addressBookRecord.Id))
        throw new NotSupportedException();
      var folder = (GraphContactRecordType)addressBookRecord.Type;
      folder.EnsureRequiredFieldsAreSet(addressBookRecord);
      var json = folder.GetJsonFromAddressBookRecord(addressBookRecord);
      // The record is rebuilt from the JSON the server returns, so the result carries
      // server-assigned values such as the id.
      json = await Client.CreateContactAsync(folder.Id, json).ConfigureAwait(false);
      addressBookRecord = folder.GetAddressBookRecordFromJson(json);
      var img = addressBookRecord.GetFields(FieldWellKnownName.Picture)?.FirstOrDefault();
      // The returned picture value is cleared so the saved record holds no raw photo id.
      if (img != null)
        img.Value = null;
      return addressBookRecord;
    }

    public Task Delete(AddressBookRecord addressBookRecord)
    {
      throw new NotSupportedException();
    }

    public bool SupportsDelta => true;

    public ICursor GetCursor(CursorParameters p)
    {
      return new GraphContactsCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
    }

    /// <summary>
    /// Fetches the photo for one record synchronously in place of its id string; non-string values
    /// become null, and errors are logged as warnings rather than thrown.
    /// </summary>
    internal async Task GetPhotoAsync(AddressBookRecord abr)
    {
      try
      {
        var image = abr.GetFields(FieldWellKnownName.Picture).FirstOrDefault();
        if (image != null)
          image.Value = image.Value is string id ?
            await Client.GetPhotoAsync(id).ConfigureAwait(false) : null;
      }
      catch (Exception ex)
      {
        Logger.Warning(ex.ToString());
      }
    }

    public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
    {
      // The search window covers one month either side of the current UTC time.
      var now = DateTime.UtcNow;
      var param = new RelatedSearchParameters
      {
        Count = limit,
        Offset = offset,
        StartDate = now.AddMonths(-1),
        EndDate = now.AddMonths(1)
      };
      var results = new ConcurrentBag<RelatedDataRecord>();
      // The contact id is itself JSON that carries the contact's email addresses.
      var id = JsonConvert.DeserializeObject<GraphContactId>(record.Id);
      // Backslashes are doubled first and single quotes escaped after, so the escapes added for
      // quotes are not doubled again.
      var contactEmailAddresses = id.EmailAddresses.Select(a => a.Replace("\\", "\\\\").Replace("'", "\\'")).ToArray();

      // Each data type writes its hits into the shared concurrent bag, so the parallel searches
      // need no further locking; types that are neither events nor messages are ignored.
      await Task.WhenAll(relatedDataTypes.Select(async dt =>
      {
        if (dt is GraphEventRelatedRecordType ert)
        {
          await ert.SearchAsync(results, param, contactEmailAddresses).ConfigureAwait(false);
        }
        else if (dt is GraphMessageRelatedRecordType mrt)
        {
          await mrt.SearchAsync(results, param, contactEmailAddresses);
        }
      })).ConfigureAwait(false);

      // Merged results are returned newest first.
      return results.OrderByDescending(r => r.DateTimeUtc).Skip(offset).Take(limit).ToArray();
    }

    public async Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
    {
      var results = new ConcurrentBag<RelatedDataRecord>();
      // Every type is cast to the shared activity base, so a type of any other kind throws here;
      // the single search address is used as the contact address list.
      await Task.WhenAll(relatedDataTypes.Select(dt => ((GraphRelatedActivityRecordType)dt).SearchAsync(results, search, new[] { search.EmailAddress }))).ConfigureAwait(false);
      return results.OrderBy(r => r.Id).Skip(search.Offset).Take(search.Count).ToArray();
    }
  }
}
