/*
 * Connects the CRM host to a remote survey-booking REST service. Load reads the stored settings,
 * raises their version if it is older, builds the HTTP client from them and creates the one
 * contact record type; search, contact creation and related-data lookups go through that type, so
 * Load has to run before them. Record Ids carry routing data: "type/id" for contacts,
 * "type/id|jobId" for job records, and three '|'-separated parts for related-data requests.
 * GetActions offers actions by record kind, and DoAction and DoActivityAction dispatch on the same
 * action name strings. GetPopUrl turns those Ids into browser URLs on the configured host.
 */
namespace CrmAddin.SurveyBooker
{
    using CrmAddin.SurveyBooker.Api;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using IXRIRIX.Common;
    using IXRIRIX.Common.Core;
    using IXRIRIX.Common.CrmAddin;
    using IXRIRIX.Common.Extensions;
    using IXRIRIX.Common.Graphics;
    using IXRIRIX.Common.Logging;
    using IXRIRIX.Common.Networking;
    using IXRIRIX.Common.Platform;
    using IXRIRIX.Common.Storage;

    [CrmAddinDescription(Author = "JD", Description = "Survey Booker")]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class SurveyBookerAddin : CrmAddinBase,
                                            IActivityActionFeature,
                                            IActionFeature,
                                            IModifyFeature,
                                            ISearchFeature,
                                            IRelatedDataFeature
    {
        private const string AddinDescription = "Survey Booker";

        /// <summary>
        /// Static, so every addin instance in the process shares loaded icons; the key is the name
        /// suffix passed to GetImage.
        /// </summary>
        private static readonly ConcurrentDictionary<string /* name */, ImageSet /* icon */> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        private SurveyBookerContactRecordType _contacts;

        /// <summary>
        /// Loads the resource set "SurveyBooker" + type, for example "SurveyBookerCall" for "Call",
        /// and caches it per type. Under concurrent first use, GetOrAdd may run the factory more
        /// than once, but only one result is stored.
        /// </summary>
        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(
                type,
                key =>
                    {
                        var i = ImageSet.FromResourcesOfCallingAssembly("SurveyBooker" + key);
                        // The generic addin icon replaces the named set only when the set loaded
                        // and its Images collection is empty. A null set, or null Images, is
                        // cached as it is.
                        if (i?.Images?.Any() == false)
                        {
                            i = ImageSet.FromResourcesOfCallingAssembly("SurveyBookerAddin");
                        }

                        return i;
                    });
        }

        public override string Description => AddinDescription;

        internal SurveyBookerSettings Settings { get; private set; }

        internal SurveyBookerApiClient Client { get; private set; }

        /// <summary>Initializes a new instance of the <see cref="SurveyBookerAddin" /> class.
        /// DO NOT USE THIS CONSTRUCTOR DIRECTLY. This is meant to be used only by Venus.</summary>
        /// <param name="id">Addin id. This is an unique id that will identify this addin during its loading. This is provided by Venus.</param>
        public SurveyBookerAddin(string id)
            : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new SurveyBookerConfig(this);
        }

        /// <summary>
        /// Order matters: the client reads Sandbox, Host and ApiKey from Settings, and the contact
        /// record type is created only once the client exists.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await this.InitializeSettingsAsync(storage).ConfigureAwait(false);
            await this.UpgradeSettingsAsync().ConfigureAwait(false);

            await this.InitializeClientAsync().ConfigureAwait(false);
            this._contacts = new SurveyBookerContactRecordType(this);

            // Only the contact type is exposed, so CreateEmptyRecord and Save accept nothing else.
            this.RecordTypes = new[] { this._contacts };
        }

        private async Task InitializeClientAsync()
        {
            var c = IXRIRIX.Common.Networking.HttpClientFactory.Default.CreateHttpClient(h => this.CreateLoggingHttpHandler(h));

            // Sandbox picks the test base address, otherwise the production one. Relative request
            // paths resolve against this base.
            c.BaseAddress = new Uri(this.Settings.Sandbox ? SurveyBookerSettings.SandboxApiUrl : SurveyBookerSettings.ApiUrl);
            // The Host header is set from Settings.Host, the same host that GetPopUrl builds
            // browser links on.
            c.DefaultRequestHeaders.Host = this.Settings.Host;
            c.DefaultRequestHeaders.Add(SurveyBookerSettings.ApiKeyHeaderName, this.Settings.ApiKey);
            this.Client = new SurveyBookerApiClient(c);

            // Probe search with a fixed term. Its result is discarded, so any exception it throws
            // propagates out of Load.
            await this.Client.SearchAsync("GALNOTEC-API-TEST", "phone").ConfigureAwait(false);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // Without storage the settings keep their defaults and have no Storage attached, so a
            // later Save would throw ArgumentNullException.
            if (storage is null)
            {
                this.Settings = new SurveyBookerSettings();
            }
            else
            {
                this.Settings = await SurveyBookerSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        private async Task UpgradeSettingsAsync()
        {
            // Fresh settings already default Version to CurrentVersion, so only a stored config
            // with a lower version is rewritten here.
            if (SurveyBookerSettings.CurrentVersion > this.Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");

                this.Settings.Version = SurveyBookerSettings.CurrentVersion;
                await this.Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            // A null request gives an empty result instead of reaching the record type.
            if (searchParameters is null)
            {
                return Array.Empty<AddressBookRecord>();
            }

            return (await this._contacts.SearchAsync(searchParameters).ConfigureAwait(false)).ToArray();
        }

        /// <summary>
        /// The action names added here ("ShowRecord", "CreatePhoneActivity",
        /// "CreatePhoneActivityAndShow") must match the strings DoAction and DoActivityAction
        /// compare against.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var result = new List<AddinAction>();

            if (record is AddressBookRecord addressBookRecord)
            {
                // Address book records of any other type get no actions at all.
                if (!(addressBookRecord.Type is SurveyBookerContactRecordType rt))
                {
                    return result.ToArray();
                }

                result.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, this.GetPopUrl(record))
                    {
                        DisplayText = "Show " + rt.Name,
                        ImageSet = GetImage(rt.Name)
                    });

                // Company records, whose Id starts with "customCompany", can only be shown; call
                // logging is offered just for the other contact kinds.
                if ("customCompany" != addressBookRecord.Id?.SplitLeft("/"))
                {
                    result.Add(
                        new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null)
                            {
                                DisplayText = "Create phone activity",
                                ImageSet = GetImage("Call")
                            });
                    result.Add(
                        new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, null)
                            {
                                DisplayText = "Create and show phone activity",
                                ImageSet = GetImage("Call")
                            });
                }
            }
            else if (record is SurveyBookerCallHistoryRecord callHistory)
            {
                // A call-history record's Id is already the URL to open, so GetPopUrl is skipped.
                result.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, record.Id)
                    {
                        DisplayText = "Show calls",
                        ImageSet =  GetImage("Call")
                    });
            }
            else if (record is RelatedDataRecord relatedDataRecord)
            {
                // Job records get both the show action and the phone-activity actions, because
                // CreatePhoneActivity can read a job id from their Id.
                result.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, this.GetPopUrl(relatedDataRecord))
                {
                    DisplayText = "Show job",
                    ImageSet = relatedDataRecord.Icon
                });
                result.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null)
                {
                    DisplayText = "Create phone activity",
                    ImageSet = GetImage("Call")
                });
                result.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, null)
                {
                    DisplayText = "Create and show phone activity",
                    ImageSet = GetImage("Call")
                });
            }

            return result.ToArray();
        }

        /// <summary>
        /// Only "ShowRecord" is handled here; the phone actions are CallAction kinds and arrive
        /// through DoActivityAction instead.
        /// </summary>
        public Task DoAction(AddinAction addinAction)
        {
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return this.ShowRecord(addinAction.Record);
            }

            throw new NotImplementedException();
        }

        private Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord is null)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }

            // If GetPopUrl fails, it logs and returns null, which surfaces here as
            // NotSupportedException.
            var url = addinRecord is SurveyBookerCallHistoryRecord ? addinRecord.Id : this.GetPopUrl(addinRecord);
            if (url is null)
            {
                throw new NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");
            }

            Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Every failure, including malformed Ids that throw inside the switch, is logged and
        /// turned into null. popTab only affects contact and introducer URLs; when it is null or
        /// empty, the "quotes" tab is used.
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord, string popTab = null)
        {
            try
            {
                switch (addinRecord)
                {
                    case RelatedDataRecord relatedDataRecord:
                        // For a job Id such as "contact/42|99", this yields
                        // {Host}/#/surveyor-timeline/99; an Id without '|' throws and is caught
                        // below.
                        return $"https://{this.Settings.Host}/#/surveyor-timeline/{addinRecord.Id.Split('|')[1]}";

                    case AddressBookRecord addressBookRecord:
                    {
                        if (!(addressBookRecord.Type is SurveyBookerContactRecordType))
                        {
                            Logger.Error($"Cannot pop '{addressBookRecord.Type.Id}' type records.");
                            return null;
                        }

                        if (string.IsNullOrEmpty(addressBookRecord.Id))
                        {
                            return null;
                        }

                        // Example: "contact/42" splits into ["contact", "42"] and gives
                        // {Host}/#/contact-detail/42/quotes, or .../calls when popTab is "calls".
                        var idParts = addressBookRecord.Id.Split('/');
                        string urlSuffix;
                        switch (idParts[0])
                        {
                            case "contact":
                                urlSuffix = $"/contact-detail/{idParts[1]}/{popTab.OrDefaultIfNullOrEmpty("quotes")}";
                                break;

                            case "customCompany":
                                // Company links always open the contacts tab; popTab is ignored.
                                urlSuffix = $"/company-details/{idParts[1]}/contacts";
                                break;

                            case "introducer":
                                urlSuffix = $"/introducer-details/{idParts[1]}/{popTab.OrDefaultIfNullOrEmpty("quotes")}";
                                break;

                            default:
                                Logger.Error($"Cannot pop '{idParts[0]}' type contacts.");
                                return null;
                        };

                        return "https://" + this.Settings.Host + "/#" + urlSuffix;
                    }

                    default:
                        Logger.Error($"Cannot pop '{addinRecord.GetType().Name}'s.");
                        return null;
                }
            }
            catch (Exception exc)
            {
                // The exception is logged rather than rethrown, so callers only see null.
                Logger.Exception(exc);
                return null;
            }
        }

        /// <summary>
        /// Only call activities are supported. Any other activity type, or any other action name,
        /// raises NotSupportedException.
        /// </summary>
        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            if (!(call is CallActivityObject callActivity))
            {
                throw new NotSupportedException();
            }

            if ("CreatePhoneActivity".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return this.CreatePhoneActivity(addinAction.Record, callActivity, false);
            }

            if ("CreatePhoneActivityAndShow".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return this.CreatePhoneActivity(addinAction.Record, callActivity, true);
            }

            throw new NotSupportedException();
        }

        internal async Task<AddinRecord> CreatePhoneActivity(AddinRecord record, CallActivityObject call, bool showAfterCreate = false)
        {
            // For "contact/42|99", parts[0] is "contact/42" and parts[1] is "99". A plain contact
            // Id "contact/42" has no parts[1], which is why jobId is read only for
            // RelatedDataRecord.
            var parts = record.Id.Split('|');
            var idParts = parts[0].Split('/');
            // The contact is the side that caused the activity. userName in the payload below is
            // the opposite side, sent as a single space when empty.
            var contact = call.CausesActivity == CausesActivityContact.Caller ? call.Caller : call.Called;
            // long.Parse throws on a non-numeric contact or job id. Times use the "R" (RFC 1123)
            // format, and endTime is Start plus Duration.
            await this.Client.LogCallAsync(
                new
                    {
                        jobId = record is RelatedDataRecord ? long.Parse(parts[1]) : (long?)null,
                        contactType = idParts[0],
                        contactId = long.Parse(idParts[1]),
                        contactName = contact.DisplayName,
                        phoneNumber = contact.DisplayTel,
                        status = call.Completed ? "disconnect" : "connect",
                        direction = call.Direction == CallDirection.Incoming ? "inBound" : "outBound",
                        callId = call.CallId,
                        startTime = call.Start.ToString("R"),
                        endTime = (call.Start + call.Duration).ToString("R"),
                        userName = (call.CausesActivity == CausesActivityContact.Called ? call.Caller.DisplayName : call.Called.DisplayName).OrDefaultIfNullOrEmpty(" "),
                        subject = call.Subject,
                        notes = call.Description.Replace(Environment.NewLine, "." + Environment.NewLine), // Text area in front-end yet messed up new lines after POSTing
                        summary = " "
                    }).ConfigureAwait(false);

            // The "calls" tab applies to contact and introducer records. For jobs the timeline URL
            // is used, and for companies the contacts tab; a null URL makes showing it throw.
            var newRecord = new SurveyBookerCallHistoryRecord(this, this.GetPopUrl(record, "calls"));

            if (showAfterCreate)
            {
                await this.ShowRecord(newRecord).ConfigureAwait(false);
            }

            return newRecord;
        }

        /// <summary>
        /// Builds the blank record from an empty JSON object, so it carries whatever defaults the
        /// record type's conversion produces.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            if (typeId != this._contacts.Id)
            {
                throw new NotSupportedException();
            }

            return this._contacts.GetAddressBookRecordFromJson(new JObject());
        }

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord is null)
            {
                throw new ArgumentNullException(nameof(addressBookRecord));
            }

            // Only new records are accepted; any record that already has an Id is rejected.
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
            {
                throw new NotSupportedException();
            }

            this._contacts.EnsureRequiredFieldsAreSet(addressBookRecord);

            var data = this._contacts.GetJsonFromAddressBookRecord(addressBookRecord);
            // The returned record is rebuilt from the service response, not from the input record.
            data = await this.Client.CreateContactAsync(data).ConfigureAwait(false);

            addressBookRecord = this._contacts.GetAddressBookRecordFromJson(data);
            return addressBookRecord;
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            // Expects three '|'-separated parts: [0] is the contact's record Id, and [1] and [2]
            // are passed as SearchAsync's two arguments.
            var idParts = record.Id.Split('|');
            var contacts = await this.Client.SearchAsync(idParts[1], idParts[2]).ConfigureAwait(false);

            foreach (var contact in contacts)
            {
                // Several contacts may match the search; only the one whose record Id equals
                // parts[0] is used.
                if (this._contacts.GetAbrIdFromJson(contact) != idParts[0])
                {
                    continue;
                }

                // Paging is applied to the job id array: offset 2 and limit 3 on [5,6,7,8,9,10]
                // yield 7, 8 and 9. A missing field yields no records.
                var jobIds = contact["associatedJobID"]?.ToObject<long[]>()?.Skip(offset)?.Take(limit) ?? Enumerable.Empty<long>();
                // Each job becomes "contactId|jobId", for example "contact/42|99", the shape
                // GetPopUrl and CreatePhoneActivity parse. The first requested related type is
                // used for all of them.
                return jobIds.Select(jid => new RelatedDataRecord(
                                                relatedDataTypes.First(),
                                                string.Format("{0}|{1}", idParts[0], jid),
                                                GetImage("Job"),
                                                default(DateTime),
                                                $"Job {jid}",
                                                null,
                                                null)).ToArray();
            }

            return Array.Empty<AddinRecord>();
        }

        /// <summary>
        /// Always returns an empty result, whatever the search.
        /// </summary>
        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            return Task.FromResult(Array.Empty<AddinRecord>());
        }
    }
}
