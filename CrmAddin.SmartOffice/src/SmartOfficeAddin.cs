/*
 * Implements a CRM add-in that loads stored settings, builds record-type objects from the enabled
 * type names, and sets up an HTTP client whose default headers carry the API credentials. Load
 * must finish before any other member is used, because Settings, RecordTypes and Client are only
 * assigned there. Search runs every record type's search at once and pages the merged results.
 * Record ids are strings of the form "Type/id", which GetPopUrl and CreatePhoneActivity split
 * apart and Save builds. New contacts and phone activities are written by posting an XML request
 * that wraps the record in an insert element, then reading the new id attribute from the matching
 * element of the response.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;
using CrmAddin.SmartOffice.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.SmartOffice
{
    [CrmAddinDescription(Author = "AB", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = false, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class SmartOfficeAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature
    {
        /// <summary>
        /// The description also serves as the prefix of image resource names in GetImage.
        /// </summary>
        private const string AddinDescription = "SmartOffice";

        /// <summary>
        /// Static, so one cache is shared by every add-in instance and lives for the whole process;
        /// entries are keyed by the type name passed to GetImage.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        /// <summary>
        /// Stays null until Load has run.
        /// </summary>
        internal SmartOfficeApiClient Client { get; private set; }

        /// <summary>
        /// Looks up resources named after the description plus the type, so "Call" becomes
        /// "SmartOfficeCall". If that yields nothing, it falls back to the "SmartOfficeAddin"
        /// resources. The result, fallback included, is cached under the original key.
        /// </summary>
        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(type, key =>
            {
                var imageSet = ImageSet.FromResourcesOfCallingAssembly($"{AddinDescription}{key}");
                // A null set, null Images and an empty Images collection all count as missing.
                if (!(imageSet?.Images?.Any() ?? false))
                {
                    imageSet = ImageSet.FromResourcesOfCallingAssembly("SmartOfficeAddin");
                }

                return imageSet;
            });
        }

        public override string Description => AddinDescription;

        /// <summary>
        /// Stays null until InitializeSettingsAsync runs during Load.
        /// </summary>
        internal SmartOfficeSettings Settings { get; private set; }

        public SmartOfficeAddin(string id) : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration() => new SmartOfficeConfig(this);

        /// <summary>
        /// The order matters: settings must exist before they are upgraded, and record types and
        /// the client are both built from them. The final request then runs with everything in
        /// place.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            // Names are matched case-insensitively. Unknown names map to null and are filtered out
            // below. The query is lazy, so it is assigned unevaluated.
            var supportedRecordTypes = Settings.EnabledRecordTypeNames
                .Select<string, SmartOfficeRecordType>(etn =>
                {
                    if (etn.Equals(AgentContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                        return new AgentContactRecordType(this);

                    if (etn.Equals(ContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                        return new ContactRecordType(this);

                    if (etn.Equals(ContactVendorRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                        return new ContactVendorRecordType(this);

                    if (etn.Equals(DoctorContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                        return new DoctorContactRecordType(this);

                    if (etn.Equals(HospitalContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                        return new HospitalContactRecordType(this);

                    if (etn.Equals(RelatedContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                        return new RelatedContactRecordType(this);

                    if (etn.Equals(RepContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                        return new RepContactRecordType(this);

                    if (etn.Equals(ServiceProviderRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                        return new ServiceProviderRecordType(this);

                    return null;
                })
                .Where(rt => rt != null);

            RecordTypes = supportedRecordTypes;

            // Requests pass through a logging handler wrapped around the factory's inner handler.
            var client = HttpClientFactory.Default.CreateHttpClient(
                handler => CreateLoggingHttpHandler(handler));
            // BaseApiUrl must be an absolute URI string, or the Uri constructor throws and Load
            // fails.
            client.BaseAddress = new Uri(Settings.BaseApiUrl);

            // These four headers go out on every request the client sends.
            client.DefaultRequestHeaders.Add("sitename", Settings.ApiSiteName);
            client.DefaultRequestHeaders.Add("username", Settings.ApiUserName);
            client.DefaultRequestHeaders.Add("api-key", Settings.ApiKey);
            client.DefaultRequestHeaders.Add("api-secret", Settings.ApiSecret);
            Client = new SmartOfficeApiClient(client);

            // Lists the first enabled type with an empty filter and a count of 1. Any failed
            // request therefore surfaces as an exception from Load. With no enabled types, no
            // request is made.
            if (RecordTypes.Any())
            {
                await (RecordTypes.First() as SmartOfficeRecordType).ListAsync(string.Empty, 1, default).ConfigureAwait(false);
            }
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // Without storage, default settings are used and nothing is read.
            if (storage == null)
            {
                Settings = new SmartOfficeSettings();
                return;
            }

            Settings = await SmartOfficeSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        private async Task UpgradeSettingsAsync()
        {
            // Settings below Version 1, for example 0, are raised to 1 and saved. Version 1 or
            // above leaves the settings untouched and skips the save.
            if (1 > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");

                Settings.Version = 1;

                /*
                 * Save settings
                 */

                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        #region Search

        /// <summary>
        /// A null parameter gives an empty array rather than an exception.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null)
            {
                return Array.Empty<AddressBookRecord>();
            }

            // All record-type searches run concurrently. WhenAll keeps their results in
            // RecordTypes order.
            var searchResults = await Task
              .WhenAll(RecordTypes.Select(rt => (rt as SmartOfficeRecordType).SearchAsync(searchParameters)))
              .ConfigureAwait(false);

            // Offset and Count are applied after merging, so each type returns its full result
            // set. For example, with lists of 5 and 3 items, Offset 4 and Count 2 yield the fifth
            // item of the first list and the first item of the second.
            return searchResults
              .SelectMany(rec => rec)
              .Skip(searchParameters.Offset)
              .Take(searchParameters.Count)
              .ToArray();
        }

        #endregion Search

        #region IActionFeature

        /// <summary>
        /// Records that are not address-book records, or whose type is not a SmartOfficeRecordType,
        /// get no actions at all. Every other record gets a ShowRecord action.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            if (record is AddressBookRecord addressBookRecord)
            {
                if (!(addressBookRecord.Type is SmartOfficeRecordType recType))
                {
                    return actions.ToArray();
                }

                if (recType.SupportsShowRecord)
                {
                    actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record))
                    {
                        DisplayText = $"Show {recType.Name}",
                        ImageSet = GetImage(recType.Name),
                    });
                }
                else
                {
                    // The action is offered here with no URL.
                    actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, null)
                    {
                        DisplayText = $"Show {addressBookRecord.Type.Name}",
                        ImageSet = GetImage(addressBookRecord.Type.Name),
                    });
                }

                if (recType.SupportsCreatePhoneActivity)
                {
                    actions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null)
                    {
                        DisplayText = "Create phone activity",
                        ImageSet = GetImage("Call"),
                    });
                }
            }

            return actions.ToArray();
        }

        /// <summary>
        /// Only "ShowRecord" is handled, compared case-sensitively. A null action or any other
        /// action name throws.
        /// </summary>
        public Task DoAction(AddinAction addinAction)
        {
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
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

            // The URL is rebuilt from the record id rather than taken from the action.
            var url = GetPopUrl(addinRecord);
            if (url == null)
            {
                throw new NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");
            }

            Platform.Current.OpenUrlInBrowser(url);

            return Task.CompletedTask;
        }

        /// <summary>
        /// For an id of "Contact/123", the type part is "Contact" and the id part is "123", giving
        /// a deep link ending in Data=123. Anything after a second slash is dropped, so
        /// "Contact/1/2" links to 1.
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord)
        {
            if (string.IsNullOrEmpty(addinRecord?.Id))
            {
                return null;
            }

            var addinRecordTypeId = addinRecord.Id.Split('/')[0];
            var id = addinRecord.Id.Split('/')[1];

            switch (addinRecordTypeId)
            {
                case "AgentContact":
                case "Contact":
                case "RelatedContact":
                case "RepContact":
                case "ContactVendor":
                    return $"{Settings.BaseAppUrl}/cdsApp?Module=DeepLink&destinationApp=SOPRO&Object=Contact&Operation=View&Data={id}";
                // These types, and any unknown type, produce no URL, so ShowRecord on them throws
                // NotSupportedException.
                case "DoctorContact":
                case "Hospital":
                case "ServiceProvider":
                    return null;
                default:
                    return null;
            }
        }

        #endregion IActionFeature

        #region IActivityActionFeature

        /// <summary>
        /// Requires both a call activity and an address-book record; anything else throws
        /// NotSupportedException.
        /// </summary>
        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            if (!(call is CallActivityObject callActivityObject) || !(addinAction?.Record is AddressBookRecord addressBookRecord))
            {
                throw new NotSupportedException();
            }

            if ("CreatePhoneActivity".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivity(addressBookRecord, callActivityObject);
            }

            throw new NotSupportedException();
        }

        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call)
        {
            var contactId = record.Id.Split('/')[1];

            var xRequest = SmartOfficeXmlHelpers.CreateXRequest(Settings);
            var xInsert = new XElement("insert");
            xRequest.Add(xInsert);

            var xActivity = new XElement("Activity");
            xInsert.Add(xActivity);
            // Both timestamps are converted to local time and formatted with the invariant
            // culture. The end is start plus duration, so a 14:00 start with a 15-minute duration
            // gives an EndDate ending 14:15:00.
            xActivity.Add(
                new XElement("ContactID", contactId),
                new XElement("Subject", call.Subject),
                new XElement("ActivityType", "2"),
                new XElement("Date", call.Start.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)),
                new XElement("EndDate", call.Start.Add(call.Duration).ToLocalTime().ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)),
                new XElement("ToDo", "0"),
                new XElement("ActivityStatus", "2"));

            // If the response has no insert/Activity element, XPathSelectElement returns null and
            // reading its id attribute throws NullReferenceException.
            XElement xInsertResponse = await this.Client.PostAsync("send", xRequest.ToString());
            // The id attribute of the created Activity is handed to ActivityRecordType together
            // with this add-in.
            return new ActivityRecordType(
                this,
                xInsertResponse.XPathSelectElement("insert/Activity")
                    .Attribute("id")
                    .Value);
        }

        #endregion IActivityActionFeature

        #region IModifyFeature

        /// <summary>
        /// Builds the record from an empty Contact element.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            return (FindAddressBookRecordTypeById(typeId) as SmartOfficeRecordType)
                .GetAddressBookRecordFromXml(new XElement("Contact"));
        }

        /// <summary>
        /// Only inserts are supported. A record that already has an id is rejected with
        /// NotSupportedException.
        /// </summary>
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
            {
                throw new ArgumentNullException(nameof(addressBookRecord));
            }

            if (!string.IsNullOrEmpty(addressBookRecord.Id))
            {
                throw new NotSupportedException();
            }

            var recType = addressBookRecord.Type as SmartOfficeRecordType;
            // Required fields are checked before any XML is built or any request is sent.
            recType.EnsureRequiredFieldsAreSet(addressBookRecord);

            XElement xML = recType.GetXmlFromAddressBookRecord(addressBookRecord);

            var xRequest = SmartOfficeXmlHelpers.CreateXRequest(Settings);
            var xInsert = new XElement("insert");
            xRequest.Add(xInsert);
            xInsert.Add(xML);

            var xResponse = await this.Client.PostAsync("send", xRequest.ToString()).ConfigureAwait(false);

            // The response is searched under an element named after the type id. For type
            // "Contact" and an id attribute of "456", the new id is "Contact/456", the same format
            // GetPopUrl splits.
            string resultId = xResponse
                .XPathSelectElement("insert/" + recType.Id)
                .Attribute("id")
                .Value;
            var newId = $"{recType.Id}/{resultId}";

            // A new record is returned with the same type and fields; the record passed in is not
            // changed.
            return new AddressBookRecord(addressBookRecord.Type, newId, addressBookRecord.Fields);
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        #endregion IModifyFeature

        #region ICursorFeature

        public bool SupportsDelta => true;

        /// <summary>
        /// A null parameter throws. Otherwise the cursor is given this add-in along with the
        /// parameters.
        /// </summary>
        public ICursor GetCursor(CursorParameters p)
        {
            return new SmartOfficeCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }

        #endregion ICursorFeature

        /// <summary>
        /// Lists the same eight plural names that Load recognises, though in a different order.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } = new string[] {
            ContactRecordType.PluralName,
            RelatedContactRecordType.PluralName,
            AgentContactRecordType.PluralName,
            RepContactRecordType.PluralName,
            ContactVendorRecordType.PluralName,
            DoctorContactRecordType.PluralName,
            HospitalContactRecordType.PluralName,
            ServiceProviderRecordType.PluralName};
    }
}
