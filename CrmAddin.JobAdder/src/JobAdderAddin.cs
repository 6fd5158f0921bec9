/*
 * Connects the CRM host to JobAdder. Load builds the settings, an OAuth client and an authorizing
 * HTTP client, then derives the enabled record types and sends one list request to test the
 * connection. Search queries every enabled record type in parallel and pages the combined results.
 * When pictures are requested, it swaps photo URLs for download tasks and then awaits them into
 * images. Record ids have the form entity/id, which GetPopUrl and CreatePhoneActivity split to
 * build web links and note endpoints. Load must finish before any other member is used, since
 * Settings, Client and RecordTypes are set there.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.JobAdder.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.JobAdder
{
    /// <summary>
    /// These attributes tell the host the addin can create activities, show activities and records,
    /// and add contacts but not edit them.
    /// </summary>
    [CrmAddinDescription(Author = "TM", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class JobAdderAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature,
        IModifyFeature, ISearchFeature, IRelatedDataFeature
    {
        private const string AddinDescription = "JobAdder";
        /// <summary>
        /// Plural names of the record types Load can build; an enabled name in the settings that
        /// matches none of these is dropped.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } = {
            CandidateRecordType.PluralName, CompanyRecordType.PluralName, ContactRecordType.PluralName
        };
        /// <summary>
        /// The cache is static, so it is shared by all addin instances and keeps an entry per type
        /// key for the life of the process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        public override string Description => AddinDescription;

        /// <summary>
        /// Set by Load, either from storage or as defaults, and changed later by the OAuth
        /// TokensChanged handler.
        /// </summary>
        internal JobAdderSettings Settings { get; private set; }
        internal CrmAddin.JobAdder.Api.JobAdderClient Client { get; private set; }

        public JobAdderAddin(string id)
            : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new JobAdderConfig(this);
        }

        internal JobAdderClient CreateApiClient(OAuthClient oauth)
        {
            // The logging handler is wrapped by an AuthorizingHandler fed by the OAuth client's
            // token source, so every call through the returned client carries a Bearer token.
            HttpClient hc = IXRIRIX.Common.Networking.HttpClientFactory.Default.CreateHttpClient(handler => new AuthorizingHandler(
                this.CreateLoggingHttpHandler(handler), oauth.RetryRequired, oauth.GetAccessTokenAsync, scheme: "Bearer"));
            // The trailing slash makes relative paths such as entity names resolve under the v2
            // root instead of replacing its last segment.
            hc.BaseAddress = new Uri("https://api.jobadder.com/v2/");
            return new JobAdderClient(hc);
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            // Settings must be loaded before the upgrade step, which reads and writes
            // Settings.Version.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            // create the oauth client
            OAuthClient oauth = CreateOAuthClient(Settings);

            // setup the API client
            Client = CreateApiClient(oauth);

            // set the available record types
            RecordTypes = Settings.EnabledRecordTypeNames.Select<string, CrmRecordType>(etn =>
            {
                // Names match case-insensitively. An unknown name yields null, which is filtered
                // out below. RecordTypes holds a deferred query, so each enumeration builds fresh
                // record type objects.
                if (etn.Equals(CandidateRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    return new CandidateRecordType(this);

                if (etn.Equals(CompanyRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    return new CompanyRecordType(this);

                if (etn.Equals(ContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    return new ContactRecordType(this);

                return null;
            }).Where(rt => rt != null);

            // Test api connection
            await Client.ListAsync("contacts", 1, 1, DateTime.Today).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds an authorization-code OAuth client that asks for offline_access and restores any
        /// tokens saved as JSON in the settings. The callback given to the constructor reports true
        /// only for a 401 Unauthorized response.
        /// </summary>
        internal static OAuthClient CreateOAuthClient(JobAdderSettings settings)
        {
            var oauth = new OAuthClient(
                AddinDescription, GetImage("Addin"),
                (hrm, token) => Task.FromResult(hrm.StatusCode == System.Net.HttpStatusCode.Unauthorized))
            {
                AuthorizationEndpoint = new Uri("https://id.jobadder.com/connect/authorize"),
                ClientId = JobAdderSettings.ClientId,
                ClientSecret = JobAdderSettings.ClientSecret,
                GrantType = "authorization_code",
                RedirectEndpoint = new Uri("https://localhost:10443/JobAdder", UriKind.Absolute),
                ResponseMethod = OAuthResponseMethod.FormPost,
                Scope = "read_contact write_contact write_contact_note read_company write_company write_company_note " +
                    "read_candidate write_candidate write_candidate_note read_job read_jobapplication read_note offline_access",
                TokenEndpoint = new Uri("https://id.jobadder.com/connect/token"),
                Tokens = String.IsNullOrEmpty(settings.OAuthTokens) ? null : new OAuthResult(null, JObject.Parse(settings.OAuthTokens))
            };

            // On every token change, the instance name from the token JSON is copied into the
            // settings for GetPopUrl's links. Tokens are persisted only when the settings have
            // backing storage.
            oauth.TokensChanged += (sender, e) =>
            {
                settings.Instance = (string)oauth.Tokens?.Json?["instance"];

                if (settings.Storage != null)
                {
                    settings.OAuthTokens = oauth.Tokens?.Json?.ToString();
                    settings.Save();
                }
            };

            return oauth;
        }

        /// <summary>
        /// Looks up an embedded image set named by the description plus the key, so "Call" looks
        /// for "JobAdderCall". If that set is missing or empty, it falls back to the
        /// "JobAdderAddin" resource. Whatever results, even the fallback, is cached under the key.
        /// </summary>
        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(type, key =>
            {
                ImageSet image = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
                if (image?.Images?.Any() != true)
                    image = ImageSet.FromResourcesOfCallingAssembly("JobAdderAddin");

                return image;
            });
        }

        /// <summary>
        /// Without storage, default settings are created so the addin can still run, but nothing
        /// can be persisted.
        /// </summary>
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                Settings = new JobAdderSettings();
            }
            else
            {
                Settings = await JobAdderSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Settings below version 1 only get their version number raised and are saved; no other
        /// setting is changed.
        /// </summary>
        private async Task UpgradeSettingsAsync()
        {
            const int settingsVersion = 1;
            if (settingsVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = settingsVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Nothing is released; the client and settings stay on the instance.
        /// </summary>
        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        #region photos

        // start downloading photos without awaiting (marks tasks in fields)
        private void StartGetPhotosAsync(IEnumerable<AddressBookRecord> records)
        {
            // do not fill the task lists, because we have no Image fields
            foreach (var field in records
                .SelectMany(rec => rec.GetFields(FieldWellKnownName.Picture)))
            {
                // A non-null picture value is taken as a photo URL and replaced by its download
                // task, which AwaitPhotosAsync later resolves. Null pictures are left untouched.
                if (field.Value != null)
                    field.Value = Client.DownloadPhoto(field.Value as string);
            }
        }

        // await photo fields (turns tasks into images)
        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            // Only Image-typed fields are checked. A Task<RawImage> value is awaited and replaced
            // by the image, and other values stay as they are. A failed download throws to the
            // caller.
            foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
            {
                if (field.Value is Task<RawImage> task)
                {
                    var downloadedImage = await task.ConfigureAwait(false);
                    field.Value = downloadedImage;
                }
            }
        }
        #endregion photos

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            // A null query returns an empty array rather than throwing.
            if (searchParameters == null)
                return Array.Empty<AddressBookRecord>();

            // All record types are searched concurrently, and WhenAll keeps the results in record
            // type order.
            var tasks = RecordTypes.Select(rt => ((CrmRecordType)rt).SearchAsync(searchParameters));
            var res = await Task.WhenAll(tasks).ConfigureAwait(false);
            // Offset and Count apply to the concatenated results. For example, if the first type
            // returns 3 records and the second 4, Offset 2 and Count 3 give the last record of the
            // first type and the first two of the second. Because res is already an array, each
            // later enumeration of records yields the same objects.
            IEnumerable<AddressBookRecord> records = res
                .SelectMany(rec => rec)
                .Skip(searchParameters.Offset)
                .Take(searchParameters.Count);

            // Downloads run in two steps so that all photos start before any is awaited.
            if (searchParameters.WithPictures)
            {
                // start getting the photos
                StartGetPhotosAsync(records);

                // immediately await the tasks
                await Task.WhenAll(records.Select(async abr =>
                {
                    // A failed photo download is logged and ignored for that record.
                    try
                    {
                        await AwaitPhotosAsync(abr).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        // ignore exception
                        Logger.Exception(ex);
                    }
                })).ConfigureAwait(false);
            }

            // Enumerating again returns the same record objects, which now hold images wherever
            // the download succeeded.
            return records.ToArray();
        }

        /// <summary>
        /// Builds the actions the host may offer. Address book records get actions according to
        /// their record type's support flags, and related data gets a show action only when its
        /// type allows it. A null record, any other record kind, or an address book record whose
        /// type is not a CrmRecordType gives an empty array.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            List<AddinAction> actions = new List<AddinAction>();

            if (record != null)
            {
                if (record is AddressBookRecord abr)
                {
                    if (!(abr.Type is CrmRecordType rt))
                        return actions.ToArray();

                    if (rt.SupportsShowRecord)
                    {
                        // The pop URL travels with the action and is null when the id's entity has
                        // no known page.
                        actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(record))
                        {
                            DisplayText = "Show " + rt.Name,
                            ImageSet = GetImage(rt.Name)
                        });
                    }
                    if (rt.SupportsCreatePhoneActivity)
                    {
                        actions.Add(new AddinAction(record, nameof(CreatePhoneActivity), AddinActionKind.CallAction)
                        {
                            DisplayText = "Create phone activity",
                            ImageSet = GetImage("Call")
                        });
                    }
                    if (rt.SupportsCreatePhoneActivityAndShow)
                    {
                        // This name is not a member name, so DoActivityAction matches it as the
                        // same literal.
                        actions.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction)
                        {
                            DisplayText = "Create and show phone activity",
                            ImageSet = GetImage("Call")
                        });
                    }
                }
                else if (record is RelatedDataRecord rdr)
                {
                    if (rdr.Type is JobAdderRelatedDataType jrt && jrt.SupportsShow)
                    {
                        actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(record))
                        {
                            DisplayText = "Show " + jrt.Name,
                            ImageSet = rdr.Icon
                        });
                    }
                }
            }

            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Only ShowRecord runs here, and any other action, including a null one, throws. Phone
            // activity actions arrive through DoActivityAction instead.
            if (String.Equals(addinAction?.Action, nameof(ShowRecord), StringComparison.Ordinal))
                return ShowRecord(addinAction.Record);

            throw new NotImplementedException();
        }

        private Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
                throw new ArgumentNullException(nameof(addinRecord));

            string url = GetPopUrl(addinRecord);

            if (url == null)
                throw new NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id " + addinRecord.Id);

            // Showing means opening the web page; the returned task is already complete.
            Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds a browser link from an id of the form entity/id and the instance name saved from
        /// the OAuth tokens. For example, the address book id "contacts/42" gives the contacts page
        /// for 42 on that instance's site. An empty id, an unknown entity, or Activity and Notes
        /// related data give null.
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord)
        {
            if (addinRecord == null)
                throw new ArgumentNullException(nameof(addinRecord));

            if (string.IsNullOrEmpty(addinRecord.Id))
                return null;

            string entityName = addinRecord.Id.Split('/')[0];
            string entityId = addinRecord.Id.Split('/')[1];
            if (addinRecord is AddressBookRecord)
            {
                switch (entityName)
                {
                    case "contacts":
                        return "https://" + Settings.Instance + ".jobadder.com/contacts/" + entityId;
                    case "companies":
                        return "https://" + Settings.Instance + ".jobadder.com/companies/" + entityId;
                    case "candidates":
                        return "https://" + Settings.Instance + ".jobadder.com/candidates/" + entityId;
                    default:
                        return null;
                }
            }

            // Activity records link to the page of the entity the note was created on.
            if (addinRecord is ActivityRecord)
                return "https://" + Settings.Instance + ".jobadder.com/" + entityName + "/" + entityId + "?tab=2&activityView=Note&submissionView=Submission";

            // For related data, the entity part is the related type's display name, spaces
            // included, rather than an API path.
            if (addinRecord is RelatedDataRecord)
            {
                switch (entityName)
                {
                    case "Activity":
                    case "Notes":
                        return null;
                    case "Jobs":
                        return "https://" + Settings.Instance + ".jobadder.com/dashboards/jobs/details/" + entityId;
                    case "Job Applications":
                        return "https://" + Settings.Instance + ".jobadder.com/jobapplications/" + entityId;
                    default:
                        break;
                }
            }

            return null;
        }

        /// <summary>
        /// Handles only call activities on address book records. The action name chooses plain
        /// creation or creation followed by showing; any other name throws NotSupportedException.
        /// </summary>
        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            if (!(call is CallActivityObject callActivity))
                throw new NotSupportedException();

            if (!(addinAction?.Record is AddressBookRecord addressBookRecord))
                throw new NotSupportedException();

            if (String.Equals(addinAction?.Action, nameof(CreatePhoneActivity), StringComparison.Ordinal))
                return CreatePhoneActivity(addressBookRecord, callActivity);

            if (String.Equals(addinAction?.Action, "CreatePhoneActivityAndShow", StringComparison.Ordinal))
                return CreatePhoneActivity(addressBookRecord, callActivity, showAfterCreate: true);

            throw new NotSupportedException();
        }

        /// <summary>
        /// Posts a "Phone Call" note flagged as a call note with the call's description to the
        /// notes path of the record's type id and numeric id. If the type id is "contacts" and the
        /// record id "contacts/42", the path is "contacts/42/notes". The response is not read. The
        /// returned id "contacts/42/note" makes GetPopUrl link to that record's page on its notes
        /// tab.
        /// </summary>
        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false)
        {
            string recordId = record.Id.Split('/')[1];
            var note = new { type = "Phone Call", text = call.Description, isCallNote = true };

            await Client.CreateEntity(record.Type.Id + "/" + recordId + "/notes", JObject.FromObject(note)).ConfigureAwait(false);

            var newRecord = new ActivityRecord(this, record.Type.Id + "/" + recordId + "/note");

            if (showAfterCreate)
                await ShowRecord(newRecord).ConfigureAwait(false);

            return newRecord;
        }

        /// <summary>
        /// A blank record is made by mapping an empty JSON object through the record type.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            var type = FindAddressBookRecordTypeById(typeId) as CrmRecordType;

            return type.GetAddressBookRecordFromJson(new JObject());
        }

        /// <summary>
        /// Only creates records, so a record that already has an id is rejected. Required fields
        /// are checked, then the record is mapped to JSON and posted to the type's endpoint. A set
        /// picture is uploaded under the new id from the response. The returned record is rebuilt
        /// from the create response, so it is a new object, not the one passed in.
        /// </summary>
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
                throw new ArgumentNullException(nameof(addressBookRecord));

            if (!string.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException();

            var recType = addressBookRecord.Type as JobAdderRecordType;

            recType.EnsureRequiredFieldsAreSet(addressBookRecord);

            JObject json = recType.GetJsonFromAddressBookRecord(addressBookRecord);

            JObject res = await Client.CreateEntity(recType.Id, json).ConfigureAwait(false);

            // Update the photo
            var photo = addressBookRecord.GetValue<RawImage>(FieldWellKnownName.Picture);
            if (photo != null)
            {
                await Client.UploadPhoto(recType.Id, (string)res["id"], photo, recType.PhotoName).ConfigureAwait(false);
            }

            // the record must be transformed into an AddressBookRecord
            addressBookRecord = recType.GetAddressBookRecordFromJson(res);

            return addressBookRecord;
        }
        /// <summary>
        /// Deleting is not offered, and every call throws.
        /// </summary>
        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        public bool SupportsDelta => true;

        /// <summary>
        /// Null parameters throw before any cursor is built.
        /// </summary>
        public ICursor GetCursor(CursorParameters p)
        {
            return new JobAdderCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }


        /// <summary>
        /// Walks the requested types in order, fetching each type's items from its path with ":id"
        /// replaced by the record id. It stops once offset + limit records are gathered, so later
        /// types are not queried. Each type adds at most the remaining room. With offset 5, limit
        /// 10 and types of 8 and 20 items, it takes 8, then 7, and the final Skip/Take returns
        /// items 5 to 14.
        /// </summary>
        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            var res = new List<RelatedDataRecord>();

            using (IEnumerator<JobAdderRelatedDataType> enumerator = relatedDataTypes.Cast<JobAdderRelatedDataType>().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var currentRecordType = enumerator.Current;
                    var watRecords = await Client.GetRelatedAsync(currentRecordType.Id.Replace(":id", record.Id)).ConfigureAwait(false);
                    var wak = (JArray)watRecords["items"];
                    res.AddRange(wak.Take(offset + limit - res.Count).Select(json => currentRecordType.GetRelatedDataRecordFromJson((JObject)json)));
                    if (res.Count >= offset + limit)
                        break;
                }
            }

            return res.Skip(offset).Take(limit).ToArray();
        }

        #region not supported
        /// <summary>
        /// Searching related data by parameters always yields an empty result.
        /// </summary>
        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            return Task.FromResult(Array.Empty<AddinRecord>());
        }
        #endregion not supported

    }
}
