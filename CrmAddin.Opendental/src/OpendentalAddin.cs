/*
 * Connects a CRM add-in host to Open Dental. Load reads the stored settings, stamps their version,
 * builds an authenticated HTTP client and turns the enabled names into record types. The search,
 * action, cursor, modify and related-data members then work through that client and those types.
 * Record ids are "type/number" strings, split on '/' to pick a REST collection or a command-line
 * argument for the local executable. Load must run before any member that uses Settings, Client or
 * RecordTypes, since they are set there. Images are cached in a static dictionary that every
 * instance shares.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.Opendental.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Opendental
{
    /// <summary>
    /// Tells the host that activities can be created and records shown, but activities cannot be
    /// shown; contacts can be added but not edited, which matches Save rejecting records that
    /// already have an Id.
    /// </summary>
    [CrmAddinDescription(Author = "Example Vendor", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(
        CanCreateActivity = true,
        CanShowActivity = false,
        CanShowRecord = true
        )]
    [CrmAddinModifyFeatureParameters(
        CanAddContact = true,
        CanEditContact = false
        )]
    public sealed class OpendentalAddin :
        CrmAddinBase,
        IActionFeature,
        IActivityActionFeature,
        ICursorFeature,
        IModifyFeature,
        ISearchFeature,
        IRelatedDataFeature
    {
        private const string AddinDescription = "Opendental";
        /// <summary>
        /// Keyed by image name and shared across instances, so each name is resolved once; under
        /// contention GetOrAdd may run the factory more than once, but only one result is stored.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        internal OpendentalApiClient Client { get; private set; }

        /// <summary>
        /// Plural names of the record types this add-in can offer; the config uses them as its
        /// option list and as the default selection when nothing is stored.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } = {
            ClinicRecordType.PluralName,
            PatientRecordType.PluralName
        };
        /// <summary>
        /// Looks up an embedded image set named with the description as prefix, so "Call" becomes
        /// "OpendentalCall". If that set exists but holds no images, the generic "OpendentalAddin"
        /// set replaces it; a null set is cached and returned as is.
        /// </summary>
        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(type, key =>
            {
                var imageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
                if (imageSet?.Images != null && !imageSet.Images.Any())
                {
                    imageSet = ImageSet.FromResourcesOfCallingAssembly("OpendentalAddin");
                }
                return imageSet;
            });
        }

        public override string Description => AddinDescription;

        internal OpendentalSettings Settings { get; private set; }

        public OpendentalAddin(string id) : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new OpendentalConfig(this);
        }

        /// <summary>
        /// Order matters: settings must exist before the upgrade saves them, and the client reads
        /// its keys from those settings.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);
            InitializeClient();

            // Each enabled plural name is matched case-insensitively to a record type; unknown
            // names map to null and are filtered out.
            RecordTypes = Settings.EnabledRecordTypeNames.Select<string, CrmRecordType>(etn =>
            {
                if (etn.Equals(ClinicRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    return new ClinicRecordType(this);
                if (etn.Equals(PatientRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    return new PatientRecordType(this);
                return null;
            }).Where(rt => rt is not null);

            // The task is discarded, so Load returns without waiting for this one-item request.
            _ = Client.ListCursorAsync("patients/Simple", 1, 1, DateTime.MinValue);
        }

        private void InitializeClient()
        {
            // Keys are read only here and InitializeClient runs only from Load, so changed keys
            // take effect on the next Load.
            var httpClient = HttpClientFactory.Default.CreateHttpClient(CreateLoggingHttpHandler);
            httpClient.BaseAddress = new Uri("https://api.opendental.com/api/v1/");
            // The header carries both keys joined by '/' after the ODFHIR scheme.
            httpClient.DefaultRequestHeaders.Add("Authorization", "ODFHIR " + Settings.DeveloperKey + "/" + Settings.CustomerApiKey);
            this.Client = new OpendentalApiClient(httpClient);
        }

        /// <summary>
        /// Without storage, default settings are used and nothing is read.
        /// </summary>
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                Settings = new OpendentalSettings();
            }
            else
            {
                Settings = await OpendentalSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        private async Task UpgradeSettingsAsync()
        {
            // A version below 1 counts as not yet upgraded; stamping 1 and saving makes later
            // loads skip this block.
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

        #region ISearchFeature implementation

        /// <summary>
        /// Queries every record type in parallel, then flattens the results in RecordTypes order,
        /// because Task.WhenAll keeps input order. Offset and Count then apply across the combined
        /// list: with types returning 5 and 3 records, Offset 4 and Count 3 give the fifth record
        /// of the first type and the first two of the second.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters is null)
            {
                return Array.Empty<AddressBookRecord>();
            }

            var recordCollections = await Task.WhenAll(RecordTypes.Select(rt =>
                (rt as CrmRecordType).SearchAsync(searchParameters)
            )).ConfigureAwait(false);

            var records = recordCollections.SelectMany(rec => rec);
            return records.Skip(searchParameters.Offset).Take(searchParameters.Count).ToArray();
        }

        #endregion

        #region IActionFeature implementation

        /// <summary>
        /// Returns an empty array for a null record, a record that is not an AddressBookRecord, or
        /// one whose Type is not a CrmRecordType. Otherwise it adds a ShowRecord action labelled
        /// with the type name, plus a call action when the type supports phone activities.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var addinActions = new List<AddinAction>();

            if (record is not null)
            {
                if (record is AddressBookRecord rec)
                {
                    if (rec.Type is not CrmRecordType type)
                        return addinActions.ToArray();

                    if (type.SupportsShowRecord)
                    {
                        addinActions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default)
                        {
                            DisplayText = "Show " + type.Name,
                            ImageSet = GetImage(type.Name),
                        });
                    }
                    else
                    {
                        addinActions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default)
                        {
                            DisplayText = "Show " + rec.Type.Name,
                            ImageSet = GetImage(rec.Type.Name),
                        });
                    }

                    if (type.SupportsCreatePhoneActivity)
                    {
                        addinActions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction)
                        {
                            DisplayText = "Create phone activity",
                            ImageSet = GetImage("Call"),
                        });
                    }
                }
            }

            return addinActions.ToArray();
        }

        /// <summary>
        /// Only ShowRecord is handled here; CreatePhoneActivity arrives through DoActivityAction,
        /// and any other or null action throws.
        /// </summary>
        public Task DoAction(AddinAction addinAction)
        {
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }
            throw new NotImplementedException();
        }

        #endregion

        #region IActivityActionFeature implementation
        
        private Task ShowRecord(AddinRecord addinRecord, bool showInEditMode = false)
        {
            if (addinRecord is null)
                throw new ArgumentNullException(nameof(addinRecord));
            
            // Ids look like "patients/123": the part before '/' chooses the argument name and the
            // part after is the number, so "clinics/7" gives "ClinicNum=7". An Id without '/'
            // throws IndexOutOfRangeException.
            string strNum = addinRecord.Id.Split('/')[1];
            string recordType = addinRecord.Id.Split('/')[0];

            string Parm = "";
            switch(recordType)
            {
                case "patients":
                    Parm = "PatNum=" + strNum;
                    break;
                case "clinics":
                    Parm = "ClinicNum=" + strNum;
                    break;
                default:
                    throw new NotSupportedException("This record type cannot be popped");
            }
            // Credentials are appended only when a username is set.
            if (!string.IsNullOrEmpty(Settings.Username))
            {
                Parm += " UserName=" + Settings.Username;
                Parm += " OdPassword=" + Settings.Password;
            }
            // The password is masked by replacing the exact text appended above.
            Logger.Debug("ActionShowContact  Exe : " + Settings.EXEPath + " Parameters : " + Parm.Replace(" OdPassword=" + Settings.Password, " OdPassword=***"));
            // Launches the configured executable with space-separated arguments and does not wait
            // for it to exit, so the returned task is already complete.
            Process.Start(Settings.EXEPath, Parm);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Requires both a call activity and an address book record; otherwise, or for any action
        /// other than CreatePhoneActivity, it throws NotSupportedException.
        /// </summary>
        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            if (call is not CallActivityObject callActivityObject ||
                (addinAction?.Record as AddressBookRecord) is not AddressBookRecord rec)
            {
                throw new NotSupportedException();
            }
            if ("CreatePhoneActivity".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivity(rec, callActivityObject);
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only patient records can get a comm log. The call start is formatted with the invariant
        /// culture as 24-hour time, so 2:05:09 PM is sent as 14:05:09. Outgoing maps to "Sent" and
        /// every other direction to "Received"; the subject becomes the note.
        /// </summary>
        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call)
        {
            var recordId = record.Id.Split('/')[1];
            if (record.Id.Split('/')[0] != "patients")
            {
                throw new NotSupportedException("This record type cannot create comm logs");
            }
            var callObj = new
            {
                PatNum = recordId,
                DateTimeEntry = call.Start.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                CommType = "Phone",
                SentOrReceived = call.Direction == CallDirection.Outgoing ? "Sent" : "Received",
                Note = call.Subject,
            };
            // The CommlogNum in the returned JSON becomes the new record's id, paired with the
            // patient number.
            var commLog = await Client.CreateEntity("commlogs", JObject.FromObject(callObj)).ConfigureAwait(false);
            return new CommLogRecordType(this, (string)commLog["CommlogNum"], recordId)
            {
            };
        }

        #endregion

        #region IModifyFeature implementation

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // Builds a blank record by feeding an empty JSON object through the record type's
            // mapper.
            return (FindAddressBookRecordTypeById(typeId) as CrmRecordType).GetAddressBookRecordFromJson(new JObject());
        }

        /// <summary>
        /// Only creation is supported, so a record with an Id is rejected. Required fields are
        /// checked first. The record is then converted to JSON and sent through CreateEntity to the
        /// collection named by the type's Id. The reply is mapped back into a new record, which
        /// carries whatever the server returned.
        /// </summary>
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
                throw new ArgumentNullException(nameof(addressBookRecord));

            if (!string.IsNullOrEmpty(addressBookRecord.Id))
            {
                throw new NotSupportedException(); // Updating records not supported
            }

            var recType = addressBookRecord.Type as CrmRecordType;
            recType.EnsureRequiredFieldsAreSet(addressBookRecord);

            var json = recType.GetJsonFromAddressBookRecord(addressBookRecord);
            json = await Client.CreateEntity(recType.Id, json).ConfigureAwait(false);
            addressBookRecord = recType.GetAddressBookRecordFromJson(json);
            return addressBookRecord;
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ICursorFeature implementation
        public bool SupportsDelta => true;
        /// <summary>
        /// A null parameter throws here rather than inside the cursor.
        /// </summary>
        public ICursor GetCursor(CursorParameters p) => new OpendentalCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        
        #endregion

        #region IRelatedDataFeature implementation

        /// <summary>
        /// Pages every related type in parallel into a shared bag until that type has yielded
        /// offset+limit records or returns a short page. Results are sorted by type id and then
        /// record id before offset and limit apply, so the final order does not depend on which
        /// request finished first. For example, offset 40 and limit 20 ask each type for 60 records
        /// in pages of 50, which takes two requests.
        /// </summary>
        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            var records = new ConcurrentBag<RelatedDataRecord>();

            var maxRecords = offset + limit;
            // Page size is capped at 50, so small requests fetch only what they need.
            var pageLimit = Math.Min(maxRecords, 50);
            string recordId = record.Id.Split('/')[1];

            await Task.WhenAll(relatedDataTypes.Cast<OpendentalRelatedDataType>().Select(async rdt =>
            {
                int pageNum = 0;
                int recordsGot = 0;
                while (recordsGot < maxRecords)
                {
                    // Each type id is a URL template whose ":id" placeholder is replaced with the
                    // URL-encoded record number.
                    string url = rdt.Id.Replace(":id", System.Web.HttpUtility.UrlEncode(recordId));
                    // pageNum is incremented before use, so the first request asks for page 1; the
                    // date argument is set six months before the local current time.
                    var records_request = await Client.ListCursorAsync(url, ++pageNum, pageLimit, DateTime.Now.AddMonths(-6)).ConfigureAwait(false);
                    foreach (JObject json in records_request)
                    {
                        records.Add(rdt.GetRelatedDataRecordFromJson(json));
                    }

                    recordsGot += records_request.Count;
                    // A page shorter than pageLimit means nothing more is available, which ends
                    // the loop before maxRecords is reached.
                    if (records_request.Count < pageLimit)
                        break;
                }
            })).ConfigureAwait(false);

            return records.OrderBy(rdr => rdr.Type.Id).ThenBy(rdr => rdr.Id).Skip(offset).Take(limit).ToArray();
        }

        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            // Searching related data by parameters always yields an empty array.
            return Task.FromResult(Array.Empty<AddinRecord>());
        }

        #endregion

    }
}
