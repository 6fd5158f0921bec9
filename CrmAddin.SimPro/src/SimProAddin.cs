/*
 * Connects the host's address-book features to a simPRO account. Load reads and upgrades the
 * stored settings, turns the enabled type names into record-type objects and builds the REST
 * client. The search, action, save and cursor members then work through those record types and
 * that client. Search queries every enabled record type and merges the results, and GetActions
 * offers show and call-logging actions that DoAction and DoActivityAction carry out. Record ids
 * take the form endpoint/id, with an extra segment for customers, and both the browser link and
 * the note-creation path split them apart.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using CrmAddin.SimPro.Api;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.SimPro
{
    /// <summary>
    /// A UC Addin for SimPro.
    /// </summary>
    [CrmAddinDescription(
        Author = "J. Doe",
        Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(
        CanCreateActivity = true,
        CanShowActivity = true,
        CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(
        CanAddContact = true,
        CanEditContact = false)]
    public sealed class SimProAddin : CrmAddinBase, IActionFeature, IActivityActionFeature,
        ICursorFeature, IModifyFeature, ISearchFeature
    {
        /// <summary>
        /// Null until InitializeClient runs, which Load and the configuration screen both call;
        /// each call replaces it with a new client built from the settings passed in.
        /// </summary>
        internal SimProRestClient Client { get; private set; }
        /// <summary>
        /// Every record type name Load can turn into a record type; also the default selection on
        /// the configuration screen when no names were saved.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } = new[]
        {
            ContactRecordType.PluralName,
            ContractorRecordType.PluralName,
            CustomerCompanyRecordType.PluralName,
            CustomerIndividualRecordType.PluralName,
            EmployeeRecordType.PluralName,
            SiteRecordType.PluralName,
            StaffRecordType.PluralName,
            VendorRecordType.PluralName
        };
        private const string AddinDescription = "simPRO";

        /// <summary>
        /// Shared by all addin instances and never cleared; keys are type names such as a record
        /// type's Name or "Call".
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
        internal static ImageSet GetImage(string type)
        {
            // GetOrAdd may run the factory more than once under contention, but only one result is
            // kept per key.
            return _cachedImages.GetOrAdd(type, (key) =>
            {
                var imageSet = ImageSet.FromResourcesOfCallingAssembly("SimPro" + key);
                // A set with no images falls back to the generic addin icon, while a null set is
                // cached and returned as null.
                if (imageSet?.Images != null && !imageSet.Images.Any())
                    imageSet = ImageSet.FromResourcesOfCallingAssembly("SimProAddin");
                return imageSet;
            });
        }

        /// <inheritdoc />
        public override string Description => AddinDescription;

        internal SimProSettings Settings { get; private set; }

        /// <inheritdoc />
        public SimProAddin(string id) : base(id)
        {
        }

        /// <inheritdoc />
        public override ICrmConfiguration CreateConfiguration() => new SimProConfig(this);

        /// <inheritdoc />
        public override async Task Load(IKeyValueStorage storage)
        {
            // Settings must exist before the upgrade, the record-type list and the client, all of
            // which read them.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);

            await UpgradeSettingsAsync().ConfigureAwait(false);

            // Names are matched case-insensitively; a name that matches no known type yields null
            // and is filtered out below, so unknown saved names are dropped without error.
            RecordTypes = Settings.EnabledRecordTypeNames
                                  .Select(etn =>
                                  {
                                      if (etn.Equals(ContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                                          return new ContactRecordType(this) as CrmRecordType;
                                      if (etn.Equals(ContractorRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                                          return new ContractorRecordType(this) as CrmRecordType;
                                      if (etn.Equals(CustomerCompanyRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                                          return new CustomerCompanyRecordType(this) as CrmRecordType;
                                      if (etn.Equals(CustomerIndividualRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                                          return new CustomerIndividualRecordType(this) as CrmRecordType;
                                      if (etn.Equals(EmployeeRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                                          return new EmployeeRecordType(this) as CrmRecordType;
                                      if (etn.Equals(SiteRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                                          return new SiteRecordType(this) as CrmRecordType;
                                      if (etn.Equals(StaffRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                                          return new StaffRecordType(this) as CrmRecordType;
                                      if (etn.Equals(VendorRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                                          return new VendorRecordType(this) as CrmRecordType;

                                      return null;
                                  })
                                  .Where(rt => rt != null);

            // Built last so it uses the settings as they are after any upgrade.
            InitializeClient(Settings);
        }

        internal void InitializeClient(SimProSettings _Settings)
        {
            // The HTTP client is wrapped in the base class's logging handler; URL, subdomain and
            // token come straight from the settings argument, which need not be the addin's own
            // Settings.
            Client = new SimProRestClient(
                HttpClientFactory.Default.CreateHttpClient(
                    (hch) => CreateLoggingHttpHandler(hch)),
                    _Settings.APIBaseUrl,
                    _Settings.Subdomain,
                    _Settings.AccessToken);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // Without storage, defaults are used and nothing is read.
            Settings = storage != null
                ? await SimProSettings.LoadAsync(storage).ConfigureAwait(false)
                : new SimProSettings();
        }

        private async Task UpgradeSettingsAsync()
        {
            // Target schema version: a stored version below it, such as 0 against 1, is raised to
            // 1 and saved, while 1 or higher is left alone.
            var settingsVersionCurrent = 1;

            if (settingsVersionCurrent > Settings.Version)
            {
                Logger.Info(
                    "Settings need to be upgraded, this may take a few seconds...");

                Settings.Version = settingsVersionCurrent;
                // Saving here keeps the upgrade from running again on the next load.
                await Settings.Save().ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Image fields may hold a pending Task&lt;RawImage&gt; instead of an image; each one is
        /// awaited in turn and its result written back, and fields that already hold a value are
        /// left alone.
        /// </summary>
        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            foreach (var f in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
            {
                if (f.Value is Task<RawImage> fieldTask)
                {
                    var rawImage = await fieldTask.ConfigureAwait(false);
                    f.Value = rawImage; // resolved
                }
            }
        }

        /// <inheritdoc />
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            // A null request yields no records rather than an error.
            if (searchParameters == null)
                return Array.Empty<AddressBookRecord>();

            // Every enabled record type is searched concurrently; WhenAll keeps the results in
            // RecordTypes order, and one failing search fails the whole call.
            var allResults = await Task.WhenAll(RecordTypes.Select(
                rt => (rt as CrmRecordType).SearchAsync(searchParameters))).ConfigureAwait(false);

            // Paging runs over the merged list, not per type: with Offset 10 and Count 5, and two
            // types returning 8 and 12 records, the result is the 3rd to 7th records of the second
            // type.
            var records =
                allResults.SelectMany(rec => rec)
                          .Skip(searchParameters.Offset)
                          .Take(searchParameters.Count);

            if (searchParameters.WithPictures)
            {
                await Task.WhenAll(records.Select(
                    async (abr) =>
                    {
                        // A failed photo is only logged, so one bad image does not lose the search
                        // results.
                        try
                        {
                            await AwaitPhotosAsync(abr);
                        }
                        catch (Exception ex)
                        {
                            Logger.Exception(ex);
                        }
                    })).ConfigureAwait(false);
            }

            // allResults is already an array, so this enumeration yields the same record objects
            // whose photos were resolved above.
            return records.ToArray();
        }

        /// <inheritdoc />
        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            if (record != null)
            {
                if (record is AddressBookRecord abr)
                {
                    // Records without an id get no link.
                    var url = string.IsNullOrEmpty(record.Id)
                        ? null
                        : GetPopUrl(record);
                    var type = abr.Type as CrmRecordType;

                    // Record types that are not CrmRecordType produce no actions.
                    if (type == null)
                        return actions.ToArray(); // not supported

                    // Each action is offered only when the record type reports support for it; the
                    // call actions carry no URL and are carried out by DoActivityAction.
                    if (type.SupportsShowRecord)
                        actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, url)
                        {
                            DisplayText = "Show " + type.Name,
                            ImageSet = GetImage(type.Name)
                        });

                    if (type.SupportsCreatePhoneActivity)
                        actions.Add(new AddinAction(
                            record,
                            "CreatePhoneActivity",
                            AddinActionKind.CallAction)
                        {
                            DisplayText = "Create phone activity",
                            ImageSet = GetImage("Call")
                        });

                    if (type.SupportsCreatePhoneActivityAndShow)
                        actions.Add(new AddinAction(
                            record,
                            "CreatePhoneActivityAndShow",
                            AddinActionKind.CallAction)
                        {
                            DisplayText = "Create and show phone activity",
                            ImageSet = GetImage("Call")
                        });
                }
            }

            return actions.ToArray();
        }

        /// <inheritdoc />
        public Task DoAction(AddinAction addinAction)
        {
            // Only ShowRecord is handled here; any other action name, or a null action, throws.
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }

            throw new NotImplementedException();
        }

        private Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
                throw new ArgumentNullException(nameof(addinRecord));

            // GetPopUrl returns null for ids whose endpoint is not customers, sites or contacts.
            var url = GetPopUrl(addinRecord);

            IXRIRIX.Common.Platform.Platform.Current.OpenUrlInBrowser(url);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds the browser link for a record from its id of the form endpoint/id, using the
        /// configured subdomain.
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord)
        {
            if (addinRecord?.Id == null)
                return null;

            // Example: "sites/42" gives endpoint "sites" and id "42"; "customers/companies/17"
            // first gives id "companies/17", which the customers branch below trims to "17".
            var id = addinRecord.Id.Substring(addinRecord.Id.IndexOf('/')+1);
            var endpoint = addinRecord.Id.Substring(0, addinRecord.Id.IndexOf('/'));

            if (endpoint == "customers")
                id = id.Substring(id.IndexOf('/') + 1);

            var url = "";
            // Only customers, sites and contacts have pages; every other endpoint yields null.
            switch (endpoint)
            {
                case "customers":
                    url = $"https://{Settings.Subdomain}.simprosuite.com/staff/customer.php?uID={id}";
                    break;
                case "sites":
                    url = $"https://{Settings.Subdomain}.simprosuite.com/staff/location.php?locationID={id}";
                    break;
                case "contacts":
                    url = $"https://{Settings.Subdomain}.simprosuite.com/staff/contact.php?contactID={id}";
                    break;
                default:
                    return null;

            }


            return url;
        }

        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // A call activity and an address-book record are both required; the pattern variables
            // bound here are used by the branches below.
            if (!(call is CallActivityObject phoneCall && addinAction?.Record is AddressBookRecord abr))
            {
                throw new NotSupportedException();
            }

            if ("CreatePhoneActivity".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivity(abr, phoneCall);
            }

            if ("CreatePhoneActivityAndShow".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivity(abr, phoneCall, true);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Posts the call's subject and description as a Phone note on the record's endpoint under
        /// the configured company, splitting the id as GetPopUrl does, and returns the record it
        /// was given.
        /// </summary>
        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false)
        {
            // The anonymous object's property names become the JSON keys sent to the API.
            var noteJson = new { Note = call.Subject, call.Description, Type = new { Type = "Phone", ID = 0 } };
            var id = record.Id.Substring(record.Id.IndexOf('/') + 1);
            var endpoint = record.Id.Substring(0, record.Id.IndexOf('/'));

            if(endpoint == "customers")
                id = id.Substring(id.IndexOf('/') + 1);

            JObject noteResponse = await this.Client.CreateObject(
                Settings.CompanyId,
                $"{endpoint}/{id}/notes/",
                JObject.FromObject(noteJson)).ConfigureAwait(false);

            var noteId = (string)noteResponse["ID"];

            // The record is shown only after the note request has completed.
            if (showAfterCreate)
            {
                await this.ShowRecord(record).ConfigureAwait(false);
            }

            return record;
        }

        /// <inheritdoc />
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // The record is built from an empty JSON object, so every field starts unset.
            return (FindAddressBookRecordTypeById(typeId) as CrmRecordType)
                .GetAddressBookRecordFromJson(new JObject());
        }

        /// <inheritdoc />
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
                throw new ArgumentNullException(nameof(addressBookRecord));

            // Only new records, which have no id, can be saved; a record with an id throws.
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException(); // Not yet supported

            var recType = addressBookRecord.Type as SimProRecordType;

            // Required fields are checked before any request is made.
            recType.EnsureRequiredFieldsAreSet(addressBookRecord);
            JObject abrJson = recType.GetJsonFromAddressBookRecord(addressBookRecord);

            JObject created = await Client.CreateObject(
                Settings.CompanyId,
                recType.EntityApiEndPoint + "/",
                abrJson).ConfigureAwait(false);

            // The returned record is rebuilt from the server's response, so it carries the id and
            // values the server assigned.
            addressBookRecord = recType.GetAddressBookRecordFromJson(created);

            return addressBookRecord;
        }

        /// <inheritdoc />
        public Task Delete(AddressBookRecord addressBookRecord)
        {
            // Deleting is not offered for any record type.
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public bool SupportsDelta => false;

        /// <inheritdoc />
        public ICursor GetCursor(CursorParameters p)
        {
            if (p is null)
                throw new ArgumentNullException(nameof(p));

            return new SimProCursor(this, p);
        }
    }
}
