/*
 * Connects a CRM add-in host to an Itris REST service. Loading reads and upgrades stored settings,
 * picks the enabled record types, builds an HTTP client with Basic authentication and fills an
 * in-memory lookup from company id to company name. Search queries the person duplicates endpoint,
 * adds company names from that lookup and profile-picture attachment ids, then pages the combined
 * applicants and contacts. Saving creates a new applicant, contact or company followed by its
 * address, phones and email, and the phone activity action posts a comment on the record. Load
 * must finish before any other call, because the client, settings and company lookup are all set
 * there.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using CrmAddin.Itris.Api;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Windows.Native;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Itris
{
    /// <summary>
    /// These flags match the code below: records can be shown and given phone activities, and new
    /// contacts can be added, but existing ones cannot be edited, since Save rejects any record
    /// that already has an Id.
    /// </summary>
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = false, CanShowRecord = true)]
    [CrmAddinDescription(Author = "JD", Description = AddinDescription)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class ItrisAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature,
                                        IModifyFeature, ISearchFeature
    {
        #region Constants

        /// <summary>
        /// Serves both as the add-in description and as the prefix of the embedded image resource
        /// names that GetImage looks up.
        /// </summary>
        private const string AddinDescription = "Itris";

        #endregion

        #region Static Properties

        /// <summary>
        /// Shared by all instances and keyed by the type name passed to GetImage, so each image set
        /// is loaded from resources once per process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages =
            new ConcurrentDictionary<string, ImageSet>();

        /// <summary>
        /// For the usage of these record types see CrmConfig.cs:AddressBookRecordTypeCanCreate which comes from the
        /// provider.xml, hence the description attribute on the class
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } =
        {
            ApplicantRecordType.PluralName,
            CompanyRecordType.PluralName,
            CompanyContactRecordType.PluralName
        };

        #endregion

        #region Static Methods

        /// <summary>
        /// Looks up the resource named "Itris" plus the key, for example "ItrisCall" for the key
        /// "Call". When that is missing or holds no images, it falls back to the resource named
        /// after the class. The fallback is then cached under the original key, and the factory may
        /// run more than once when two threads ask for the same key at the same time.
        /// </summary>
        internal static ImageSet GetImage(string type) =>
            _cachedImages.GetOrAdd(type,
                key =>
                {
                    var image = ImageSet.FromResourcesOfCallingAssembly($"{AddinDescription}{key}");
                    if (image?.Images?.Any() != true) // not found or empty
                        image = ImageSet.FromResourcesOfCallingAssembly($"{nameof(ItrisAddin)}");
                    return image;
                });

        #endregion

        #region Properties

        public override string Description => AddinDescription;

        /// <summary>
        /// Assigned in Load, either from storage or as defaults when storage is null. It is read by
        /// the client factory, the company cache, the call categories and the new phone and email
        /// types.
        /// </summary>
        internal ItrisSettings Settings { get; private set; }
        /// <summary>
        /// Null until Load has created it, so every API call depends on Load having completed.
        /// </summary>
        internal Api.ItrisRestClient Client;
        internal bool CachedMode = false;
        //Cache company names
        internal Dictionary<int, string> companyNames = new Dictionary<int, string>();

        #endregion

        #region Constructors

        public ItrisAddin(string id) : base(id)
        {
        }

        #endregion

        #region Methods

        public override ICrmConfiguration CreateConfiguration() => new ItrisConfig(this);

        /// <summary>
        /// Each request carries a Basic Authorization header holding the UTF-8 "username:password"
        /// pair in Base64, and requests go to the configured API base through a handler wrapped by
        /// CreateLoggingHttpHandler.
        /// </summary>
        internal ItrisRestClient CreateClient(ItrisSettings settings)
        {
            var httpClient = HttpClientFactory.Default.CreateHttpClient(handler => CreateLoggingHttpHandler(handler));
            httpClient.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(
                        $"{settings.Username}:{settings.Password}")));
            return new ItrisRestClient(httpClient, settings.APIBase);
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            // Settings must exist and be upgraded before the record types and the client are built
            // from them.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            // Names are matched case-insensitively against the three known plural names. Any other
            // name maps to null and is filtered out, so unknown entries in the settings are
            // ignored and the enabled order is kept.
            RecordTypes = Settings.EnabledRecordTypeNames.Select<string, CrmRecordType>(etn =>
            {
                if (etn.Equals(ApplicantRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    return new ApplicantRecordType(this);
                if (etn.Equals(CompanyRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    return new CompanyRecordType(this);
                if (etn.Equals(CompanyContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    return new CompanyContactRecordType(this);
                return null; // reject others
            }).Where(rt => rt != null);

            // Created before CacheCompanies, which needs it for its requests.
            Client = CreateClient(Settings);

            // An unauthorized response here propagates and fails the whole Load; other HTTP errors
            // only leave the lookup partly filled.
            await CacheCompanies().ConfigureAwait(false);
        }

        //Cache the companies so not necessary to call itris in every search applicant loop and company contact loop
        private async Task CacheCompanies()
        {
            // Captured only for the timing line logged at the end.
            DateTime Now = DateTime.Now;
            companyNames.Clear();

            // Passed to the lastmodified listing as its page argument, starting at 1 and growing
            // by one after each full page.
            int skip = 1;
            while (true)
                try
                {
                    var data = await Client.ListAsyncModified("company/lastmodified", Settings.MinApiDateTime, skip).ConfigureAwait(false);
                    // A missing "result" is treated as an empty page, which then ends the loop
                    // through the size check below.
                    JArray items = (JArray)data["result"] ?? new JArray();
                    var totalItemsCount = data["total"];

                    foreach (var json in items.Cast<JObject>())
                    {
                        var name = Convert.ToString(json["name"]);
                        var knownAs = Convert.ToString(json["knownAs"]);
                        // Dictionary.Add throws on a repeated id, and that exception is not an
                        // HttpResponseException, so it leaves Load.
                        companyNames.Add(
                            key: Convert.ToInt32(json["id"]),
                            value: knownAs == "" ? name : $"{name} ({knownAs})");
                    }

                    // A page with fewer than 100 items is taken as the last one. With 250
                    // companies the pages hold 100, 100 and 50, and the third ends the loop. A
                    // total that is an exact multiple of 100 costs one more request, which returns
                    // an empty page.
                    if (items.Count < 100) break; // all done
                    skip++;
                    continue;
                }
                catch (HttpResponseException hre)
                {
                    // Rethrown so a credentials problem reaches the caller of Load instead of
                    // leaving an empty lookup.
                    if (hre.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        throw; // We do not have permission, do not continue
                    Logger.Exception(hre);
                    // Keeps whatever pages were read before the failure.
                    break; // whatever exception happened, we are done now
                }
            Logger.Debug($"Populated lookup list of {companyNames.Count} companies, started at {Now}, finished at {DateTime.Now}.");
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // Default-constructed settings are used when there is no storage to load from.
            if (storage == null) // this should only happen in Test(...) 
                Settings = new ItrisSettings();
            else Settings = await ItrisSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        private async Task UpgradeSettingsAsync()
        {
            // Settings below version 1 are raised to 1 and saved, so this block runs only once for
            // any stored settings.
            if (Settings.Version < 1)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = 1;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload() => Task.CompletedTask;

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            // A null request yields an empty result rather than an exception.
            if (searchParameters == null)
                return Array.Empty<AddressBookRecord>();

            // An Id has the form "entity/nativeId", such as "Applicant/123". The entity part
            // selects the enabled record type by its Id, and the native part is appended to that
            // type's endpoint for a single GET. The search fields are ignored in this case, and an
            // Id without a slash fails on the index.
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                var entity = searchParameters.Id.Split('/')[0];
                var nativeId = searchParameters.Id.Split('/')[1].ToString();
                ItrisRecordType recordType = (ItrisRecordType)RecordTypes.FirstOrDefault(x => x.Id == entity);
                var recordJson = await Client.GetAsync(recordType.EntityApiEndPoint + "/" + nativeId).ConfigureAwait(false);
                return new AddressBookRecord[] { recordType.GetAddressBookRecordFromJson(recordJson) };
            }

            // ParseQueryString on an empty string yields a writable collection whose ToString
            // produces the URL-encoded query used in the request below.
            var queryString = HttpUtility.ParseQueryString(string.Empty); // a new, empty collection
            // missing filters are iterpreted as a *, see http://www.itris.co.uk/prod/apihelp/person/duplicates
            queryString["firstName"] = "*";
            queryString["lastName"] = "*";

            var names = searchParameters.Names.SelectNonEmptyAndTrim();
            // Only exactly two non-empty names are used, as first and last name. One name, or
            // three or more, are only logged, and both name filters stay as wildcards.
            if (names.Count() == 2)
            {
                queryString["firstName"] = searchParameters.Names[0] ?? "*";
                queryString["lastName"] = searchParameters.Names[1] ?? "*";
            }
            else if (names.Any())
                Logger.Warning("Cannot search by just first or last name");

            // see http://www.itris.co.uk/prod/apihelp/person/duplicates
            queryString["telephone"] = searchParameters.TelephoneNumber?.SearchDigits ?? "*";
            // Any filter with no value stays "*"; the telephone is matched by its digits only.
            queryString["emailAddress"] = searchParameters.EmailAddress ?? "*";
            queryString["webAddress"] = "*";

            // One request returns both an "applicants" and a "contacts" array, and each array is
            // converted below only when its record type is enabled.
            var data = await Client.ListAsync($"person/duplicates?{queryString}").ConfigureAwait(false);

            List<AddressBookRecord> abrs = new List<AddressBookRecord>();

            // parse applicants
            //
            var applicantRt = (ApplicantRecordType)RecordTypes.FirstOrDefault(x => x.Id == "Applicant");
            // Each applicant costs one more attachments request, and these are made one after
            // another.
            if (applicantRt != null)
            {
                foreach (var json in data["applicants"].Cast<JObject>())
                {
                    var details = await Client.ListAryAsync($"{applicantRt.EntityApiEndPoint}/{json["id"]}/attachments").ConfigureAwait(false);
                    // Stores the id of the attachment in category "Profile Picture", or null when
                    // there is none; SelectToken throws when more than one attachment matches.
                    json["profilePicture"] = details.SelectToken("$[?(@.categoryName == 'Profile Picture')]")?["id"];
                    AddressBookRecord abr = applicantRt.GetAddressBookRecordFromJson(json);
                    abrs.Add(abr);
                }
            }

            // parse contacts
            //
            var contactRt = (CompanyContactRecordType)RecordTypes.FirstOrDefault(x => x.Id == "CompanyContact");
            if (contactRt != null)
            {
                foreach (var json in data["contacts"].Cast<JObject>())
                {
                    // The company lookup filled in Load supplies the name. An unknown companyId
                    // gives the default pair, so companyName becomes null.
                    json["companyName"] = companyNames.FirstOrDefault(x => x.Key == Convert.ToInt32(json["companyId"])).Value;
                    var details = await Client.ListAryAsync($"{contactRt.EntityApiEndPoint}/{json["id"]}/attachments").ConfigureAwait(false);
                    json["profilePicture"] = details.SelectToken("$[?(@.categoryName == 'Profile Picture')]")?["id"];
                    AddressBookRecord abr = contactRt.GetAddressBookRecordFromJson(json);
                    abrs.Add(abr);
                }
            }

            // Offset and Count are applied only after all matches and their attachment requests
            // are done. The query stays deferred over the array, so the photo step and the final
            // ToArray work on the same record objects.
            var records = abrs.ToArray()
                              .AsEnumerable()
                              .Skip(searchParameters.Offset)
                              .Take(searchParameters.Count);

            // Image fields can hold a pending download task; awaiting them here replaces each task
            // with the finished image before the records are returned.
            if (searchParameters.WithPictures)
            {
                await Task.WhenAll(records.Select(abr =>
                {
                    // Failures inside a record are already logged per field by AwaitPhotosAsync;
                    // this catch covers only a synchronous throw while starting it.
                    try { return AwaitPhotosAsync(abr); }
                    catch (Exception exc)
                    {
                        Logger.Exception(exc);
                        return Task.CompletedTask;
                    }
                })).ConfigureAwait(false);
            }

            return records.ToArray();
        }

        internal async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            // Only image fields whose value is still a Task<RawImage> are touched. A failed
            // download is logged, and that field keeps the task as its value.
            foreach (AddressBookField field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
            {
                try
                {
                    if (field.Value is Task<RawImage> imageTask)
                    {
                        RawImage image = await imageTask.ConfigureAwait(false);
                        field.Value = image;
                    }
                }
                catch (Exception exc)
                {
                    Logger.Error($"Failed to download photo {abr.Id} {exc.Message}");
                }
            }
        }

        /// <summary>
        /// A null record gets no actions. Otherwise the actions depend on the record type's flags:
        /// the show action uses the type's own icon, and the phone action uses the "Call" icon.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            if (record == null) return actions.ToArray();

            if (record is AddressBookRecord addressBookRecord && addressBookRecord.Type is CrmRecordType recordType)
            {
                if (recordType.SupportsShowRecord)
                    actions.Add(new AddinAction(record, "ShowRecord")
                    { DisplayText = $"Show {recordType.Name}", ImageSet = GetImage(recordType.Name) });

                if (recordType.SupportsCreatePhoneActivity)
                    actions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction)
                    { DisplayText = "Create phone activity", ImageSet = GetImage("Call") });
            }
            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Only "ShowRecord" is handled here, compared ordinally. Phone activities arrive
            // through DoActivityAction, and any other action, or a null one, throws.
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
                return ShowRecord(addinAction.Record);
            throw new NotImplementedException();
        }

        private async Task ShowRecord(AddinRecord addinRecord)
        {
            // Thrown before the try block, so a null record reaches the caller, while every later
            // failure is only logged.
            if (addinRecord == null)
                throw new ArgumentNullException(nameof(addinRecord));
            try
            {
                // The native part after the slash is the text typed into the desktop client's
                // search.
                var nativeId = addinRecord.Id.Split('/')[1].ToString();
                // When no process named "itris" is running, nothing happens; when there are
                // several, the first one's main window is used.
                var process = Process.GetProcessesByName("itris");
                if (process.Length > 0)
                {
                    new Window(process[0].MainWindowHandle).BringToFront();

                    // The pauses give the window time to take focus before Ctrl+F opens its search
                    // and before the id is typed. SendKeys treats characters such as +, ^, %, ~,
                    // braces and parentheses as key codes.
                    await Task.Delay(300).ConfigureAwait(false);
                    // perform search
                    // send keys take a bit of time, so let's not call it too quickly (it might be not be ready CRM actually brings the window to front)
                    System.Windows.Forms.SendKeys.SendWait("^f");
                    await Task.Delay(100).ConfigureAwait(false);
                    System.Windows.Forms.SendKeys.SendWait(nativeId);
                    System.Windows.Forms.SendKeys.SendWait("{enter}");
                    System.Windows.Forms.SendKeys.Flush();
                }
            }
            catch (Exception exc) { Logger.Exception(exc); }
        }

        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // Only a call activity on an address book record with the action "CreatePhoneActivity"
            // is handled; everything else throws NotSupportedException.
            if ((call is CallActivityObject callObj) && (addinAction?.Record is AddressBookRecord abr))
            {
                if ("CreatePhoneActivity".Equals(addinAction?.Action, StringComparison.Ordinal))
                    return CreatePhoneActivity(abr, callObj);
            }
            throw new NotSupportedException();
        }

        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call)
        {
            // The comment is posted under the record type's own endpoint, using the native id
            // after the slash in the record's Id.
            var recType = record.Type as ItrisRecordType;
            var nativeId = record.Id.Split('/')[1].ToString();

            var commentData = new
            {
                categoryId = (call.Direction == CallDirection.Outgoing) ? Settings.OutboundCallCategory : Settings.InboundCallCategory,
                comment = call.Subject
            };

            string commentId = await Client.CreateEntity($"{recType.EntityApiEndPoint}/{nativeId}/comment", JObject.FromObject(commentData)).ConfigureAwait(false);
            // The returned record wraps only the new comment id that the API returned.
            return new CommentRecordType(this, commentId);
        }

        /// <summary>
        /// Looks the type up by its id and lets it build a record from an empty JSON object, giving
        /// a blank record of that type to fill in and pass to Save.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId) =>
            (FindAddressBookRecordTypeById(typeId) as CrmRecordType).GetAddressBookRecordFromJson(new JObject());

        /// <summary>
        /// Posts the address, phones and email in turn; any exception here reaches the caller's
        /// await.
        /// </summary>
        private async Task CreateAddressAndPhones(ItrisRecordType recType, string EntityId, AddressBookRecord addressBookRecord)
        {
            // Address
            var jAddress = JObject.FromObject(new
            {
                street = addressBookRecord.Street,
                postCode = addressBookRecord.PostalCode
            });
            // One POST for the address, then one per telephone number, then one for the email when
            // present, each under the new entity's endpoint. A failure midway leaves the parts
            // already posted in place.
            await Client.CreateEntity($"{recType.EntityApiEndPoint}/{EntityId}/address", jAddress).ConfigureAwait(false);

            // Create Phones and update json data
            foreach (var phone in addressBookRecord.TelephoneNumbers)
            {
                var jCommunication = JObject.FromObject(new
                {
                    communicationTypeId = Settings.NewPhoneTypeId,
                    details = phone
                });
                await Client.CreateEntity($"{recType.EntityApiEndPoint}/{EntityId}/communication", jCommunication).ConfigureAwait(false);
            }
            // Create Email
            if (!String.IsNullOrEmpty(addressBookRecord.Email))
            {
                var jEmail = JObject.FromObject(new
                {
                    communicationTypeId = Settings.NewEmailTypeId,
                    details = addressBookRecord.Email
                });
                await Client.CreateEntity($"{recType.EntityApiEndPoint}/{EntityId}/communication", jEmail).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Required fields are checked before any request is sent. The main entity is posted first,
        /// and the id it returns is used for the follow-up address and communication posts.
        /// </summary>
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
                throw new ArgumentNullException(nameof(addressBookRecord));
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException();

            var recType = addressBookRecord.Type as ItrisRecordType;
            recType.EnsureRequiredFieldsAreSet(addressBookRecord);

            switch (addressBookRecord.Type.Id)
            {
                case "Applicant":
                    var jApplicant = JObject.FromObject(new
                    {
                        title = addressBookRecord.Title,
                        firstName = addressBookRecord.FirstName,
                        middleName = addressBookRecord.GetValue<string>(ItrisRecordType.AddressBookFieldDescriptorMiddleName),
                        lastName = addressBookRecord.LastName
                    });

                    var applicantId = await Client.CreateEntity(recType.EntityApiEndPoint, jApplicant).ConfigureAwait(false);
                    // Writing the id into the JSON gives the returned record its new identity.
                    jApplicant["id"] = applicantId;

                    // Awaited before the record is returned; the returned record is built from
                    // the name fields only and never includes the address, phones or email
                    // being created.
                    await CreateAddressAndPhones(recType, applicantId, addressBookRecord).ConfigureAwait(false);
                    addressBookRecord = recType.GetAddressBookRecordFromJson(jApplicant);
                    break;

                case "CompanyContact":

                    var jContact = JObject.FromObject(new
                    {
                        title = addressBookRecord.Title,
                        firstName = addressBookRecord.FirstName,
                        middleName = addressBookRecord.GetValue<string>(ItrisRecordType.AddressBookFieldDescriptorMiddleName),
                        lastName = addressBookRecord.LastName
                    });

                    var contactId = await Client.CreateEntity(recType.EntityApiEndPoint, jContact).ConfigureAwait(false);
                    jContact["id"] = contactId;

                    await CreateAddressAndPhones(recType, contactId, addressBookRecord).ConfigureAwait(false);
                    addressBookRecord = recType.GetAddressBookRecordFromJson(jContact);
                    break;

                case "Company":
                    // A company is created from its name alone; titles and personal names do not
                    // apply to it.
                    var jCompany = JObject.FromObject(new
                    {
                        name = addressBookRecord.CompanyName,
                    });

                    var companyId = await Client.CreateEntity(recType.EntityApiEndPoint, jCompany).ConfigureAwait(false);
                    jCompany["id"] = companyId;

                    await CreateAddressAndPhones(recType, companyId, addressBookRecord).ConfigureAwait(false);
                    addressBookRecord = recType.GetAddressBookRecordFromJson(jCompany);
                    break;

                default:
                    // Reached for a type whose Id is none of the three, after the required-field
                    // check has already run.
                    throw new NotImplementedException("Do not know how to create");
            }
            return addressBookRecord;
        }

        /// <summary>
        /// Deleting is not offered for any record type.
        /// </summary>
        public Task Delete(AddressBookRecord addressBookRecord) => throw new NotSupportedException();

        public bool SupportsDelta => true;

        /// <summary>
        /// A null parameter object throws before any cursor is created; the cursor receives this
        /// add-in, and through it the client and settings.
        /// </summary>
        public ICursor GetCursor(CursorParameters p) =>
            new ItrisCursor(this, p ?? throw new ArgumentNullException(nameof(p)));

        #endregion
    }
}
