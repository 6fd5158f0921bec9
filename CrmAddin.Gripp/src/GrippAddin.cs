/*
 * Connects the host address book to the Gripp API. Load must run first, because it sets Settings,
 * the related record types, RecordTypes and the HTTP-backed Client that every other member uses.
 * Search and GetRelatedData send one request per record type at the same time, merge the results,
 * then page them locally. GetActions offers action names that DoAction and DoActivityAction later
 * match by exact string, so the three places must stay in step. Record ids are colon-separated,
 * such as "company:42" or "contact:7:42", and GetPopUrl, CreatePhoneActivity, Save and
 * GetRelatedData all build or split ids in this form.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Gripp
{
    [CrmAddinDescription(Author = "Addin Developer", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = false, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class GrippAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature, IRelatedDataFeature
    {
        /// <summary>
        /// Also the prefix of the embedded image resource names that GetImage looks up.
        /// </summary>
        private const string AddinDescription = "Gripp";

        /// <summary>
        /// Stays null until Load has run.
        /// </summary>
        internal GrippRelatedRecordType[] AllRelatedRecordTypes { get; private set; }
        /// <summary>
        /// The plural names that Load can turn into record types when they appear in the enabled
        /// names in the settings.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } = {
            GrippCompanyRecordType.PluralName,
            GrippContactRecordType.PluralName,
            GrippEmployeeRecordType.PluralName
        };

        internal GrippSettings Settings { get; private set; }
        internal Api.GrippApiClient Client { get; private set; }

        /// <summary>
        /// Static, so every add-in instance shares the cache; each image set is loaded at most once
        /// per key.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
        internal static ImageSet GetImage(string type) =>
            _cachedImages.GetOrAdd(
                type, key =>
                {
                    // A key of "Call" looks up resources named "GrippCall". If that set is missing
                    // or has no images, the generic "GrippAddin" set is used and cached under the
                    // key instead.
                    var set = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
                    return set?.Images?.Any() != true
                        ? ImageSet.FromResourcesOfCallingAssembly("GrippAddin")
                        : set;
                });

        public override string Description { get; } = AddinDescription;

        public GrippAddin(string id)
            : base(id)
        { }

        public override ICrmConfiguration CreateConfiguration() =>
            new GrippConfig(this);

        /// <summary>
        /// The order is needed: settings must be loaded and upgraded before the record types and
        /// client read Settings.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            AllRelatedRecordTypes = new GrippRelatedRecordType[] {
                new GrippRelatedContactRecordType(this),
                new GrippRelatedContractRecordType(this),
                new GrippRelatedSalesInvoiceRecordType(this),
                new GrippRelatedPurchaseInvoiceRecordType(this),
                new GrippRelatedPurchaseOrderRecordType(this), new GrippRelatedOfferRecordType(this),
                new GrippRelatedProjectRecordType(this),
                new GrippRelatedTaskRecordType(this),
                new GrippRelatedTimelineRecordType(this)
            };

            // Names are compared without regard to case. A name that matches none of the three
            // plural names gives null and is dropped, so the order of the names in the settings
            // decides the order of RecordTypes.
            RecordTypes = Settings.EnabledRecordTypeNames
                .Select<string, CrmRecordType>(
                    etn =>
                    {
                        if (etn.Equals(GrippEmployeeRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                            return new GrippEmployeeRecordType(this);
                        else if (etn.Equals(GrippContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                            return new GrippContactRecordType(this);
                        else if (etn.Equals(GrippCompanyRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                            return new GrippCompanyRecordType(this);
                        else
                            return null;
                    })
                .Where(rt => rt != null);

            // Every request goes through a logging handler wrapped around the factory's inner
            // handler.
            var httpClient = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
            // The stored API key is sent as a bearer token on every request.
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.ApiKey);
            httpClient.BaseAddress = new Uri("https://api.gripp.com/public/api3.php");
            // After this, the first enabled record type is searched for one row as a connection
            // check. If no type is enabled, First throws and Load fails; any API error also comes
            // out of Load.
            Client = new Api.GrippApiClient(httpClient);

            //see if we can connect
            await Client.SearchAsync(RecordTypes.First().Id, 0, 1, null).ConfigureAwait(false);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // With no storage, default settings are used.
            if (storage == null)
            {
                Settings = new GrippSettings();
            }
            else
            {
                Settings = await GrippSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        private async Task UpgradeSettingsAsync()
        {
            // Settings below version 1 are stamped as version 1 and saved; no fields are changed.
            if (1 > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");

                Settings.Version = 1;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload() =>
            Task.CompletedTask;

        /// <summary>
        /// A null parameter gives an empty array. Otherwise every record type is searched at the
        /// same time with the same parameters, and the results are joined in RecordTypes order
        /// before Offset and Count are applied. For example, three types returning 8 rows each give
        /// 24 rows; Offset 10 and Count 5 return rows 11 to 15 of that joined list.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(IXRIRIX.Common.Core.SearchParameters searchParameters) =>
            searchParameters == null
                ? Array.Empty<AddressBookRecord>()
                : (await Task.WhenAll(RecordTypes.Select(rt => (rt as CrmRecordType).SearchAsync(searchParameters))).ConfigureAwait(false))
                    .SelectMany(rec => rec)
                    .Skip(searchParameters.Offset)
                    .Take(searchParameters.Count)
                    .ToArray();

        /// <summary>
        /// A null record or an unknown record kind gives an empty array. The action name strings
        /// used here must match the ones that DoAction and DoActivityAction test for.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            List<AddinAction> actions = new List<AddinAction>();
            if (record != null)
            {
                if (record is AddressBookRecord ar)
                {
                    // An address-book record whose type is not a CrmRecordType gets no actions.
                    if (!(ar.Type is CrmRecordType rt))
                        return actions.ToArray();

                    // The browser URL is worked out now and attached to the action; DoAction works
                    // it out again when the action runs.
                    if (rt.SupportsShowRecord)
                        actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(record))
                        {
                            DisplayText = $"Show {rt.Name}",
                            ImageSet = GetImage(rt.Name)
                        });

                    if (rt.SupportsShowRecordInEditMode)
                        actions.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, GetPopUrl(record, editMode: true))
                        {
                            DisplayText = $"Show {rt.Name} in edit mode",
                            ImageSet = GetImage(rt.Name)
                        });

                    // All phone-activity actions share the "Call" image and are handled by
                    // DoActivityAction, not DoAction.
                    if (rt.SupportsCreatePhoneActivity)
                        actions.Add(new AddinAction(record, nameof(CreatePhoneActivity), AddinActionKind.CallAction)
                        {
                            DisplayText = "Create phone activity",
                            ImageSet = GetImage("Call")
                        });

                    if (rt.SupportsCreatePhoneActivityAndShow)
                        actions.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction)
                        {
                            DisplayText = "Create and show phone activity",
                            ImageSet = GetImage("Call")
                        });
                    if (rt.SupportsCreatePhoneActivityAndEdit)
                        actions.Add(new AddinAction(record, "CreatePhoneActivityAndEdit", AddinActionKind.CallAction)
                        {
                            DisplayText = "Create and edit phone activity",
                            ImageSet = GetImage("Call")
                        });
                }
                else if (record is RelatedDataRecord rdr)
                {
                    // Related records show their own icon instead of a cached image set.
                    if (rdr.Type is GrippRelatedRecordType rt)
                    {
                        if (rt.SupportsShow)
                            actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, GetPopUrl(record))
                            {
                                DisplayText = $"Show {rt.Name}",
                                ImageSet = rdr.Icon
                            });

                        if (rt.SupportsEdit)
                            actions.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, GetPopUrl(record, editMode: true))
                            {
                                DisplayText = $"Show {rt.Name} in edit mode",
                                ImageSet = rdr.Icon
                            });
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
                return ShowRecord(addinAction.Record);
            if ("ShowRecordInEditMode".Equals(addinAction?.Action, StringComparison.Ordinal))
                return ShowRecord(addinAction.Record, showInEditMode: true);

            throw new NotImplementedException();
        }

        /// <summary>
        /// Opens the record in the system browser. The task it returns is already complete.
        /// </summary>
        private Task ShowRecord(AddinRecord addinRecord, bool showInEditMode = false)
        {
            if (addinRecord == null)
                throw new ArgumentNullException(nameof(addinRecord));

            var url = GetPopUrl(addinRecord, showInEditMode);
            // GetPopUrl gives null for a missing or empty id, so such records cannot be shown.
            if (url == null)
                throw new NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");

            IXRIRIX.Common.Platform.Platform.Current.OpenUrlInBrowser(url);

            return Task.CompletedTask;
        }

        private string GetPopUrl(AddinRecord addinRecord, bool editMode = false)
        {
            if (string.IsNullOrEmpty(addinRecord?.Id))
                return null;

            var split = addinRecord.Id.Split(':');
            return $"https://{Settings.Domain}.gripp.com/d/{split[0]}/{(editMode ? "edit" : "view")}/{split[1]}";
        }

        /// <summary>
        /// Needs a call activity and an address-book record, or it throws NotSupportedException. An
        /// unknown action name falls through to the NotSupportedException at the end.
        /// </summary>
        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            if (!(call is CallActivityObject co) || !(addinAction?.Record is AddressBookRecord ar))
                throw new NotSupportedException();

            try
            {
                if (nameof(CreatePhoneActivity).Equals(addinAction?.Action, StringComparison.Ordinal))
                    return CreatePhoneActivity(ar, co);
                if ("CreatePhoneActivityAndShow".Equals(addinAction?.Action, StringComparison.Ordinal))
                    return CreatePhoneActivity(ar, co, showAfterCreate: true);
                if ("CreatePhoneActivityAndEdit".Equals(addinAction?.Action, StringComparison.Ordinal))
                    return CreatePhoneActivity(ar, co, showAfterCreate: true, showInEditMode: true);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                throw;
            }

            throw new NotSupportedException();
        }

        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false, bool showInEditMode = false)
        {
            // The segment count is checked only after every numeric segment has been parsed, so a
            // segment that is not a number shows up as a FormatException first.
            var splitId = record.Id.Split(':');
            int[] ids = splitId
                .Skip(1)
                .Select(
                    id =>
                    {
                        // Every segment after the first must parse as an integer.
                        if (!int.TryParse(id, out var i))
                            throw new FormatException($"Address book record id is not in the correct format. Id: {record.Id}.");
                        return i;
                    })
                .ToArray();

            // Contact ids need three segments (contact, contact id, company id); every other type
            // needs exactly two.
            if (splitId[0] == "contact" && splitId.Length != 3
                || splitId[0] != "contact" && splitId.Length != 2)
                throw new FormatException($"Address book record id is not in the correct format. Id: {record.Id}.");

            // The company is always the last number. "contact:7:42" gives contact 7 and company
            // 42. "company:42" gives company 42 with contact 0, meaning no contact.
            var companyId = ids[ids.Length - 1];
            var contactId = "contact" == splitId[0] ? ids[0] : 0;

            // Only the hours, minutes and seconds of the duration are carried over, so a duration
            // of 1 day 2 hours shows as 02:00:00. The duration line is added only for completed
            // calls.
            var message = $"{call.Subject}{Environment.NewLine}{(TranslatedString)"Start"}:  {call.Start.ToLocalTime()}{Environment.NewLine}";
            if (call.Completed)
                message += $"{(TranslatedString)"Duration"}:  {new TimeSpan(call.Duration.Hours, call.Duration.Minutes, call.Duration.Seconds)}{Environment.NewLine}";
            // Optional free text from the call's custom data, added after a blank line.
            var extraData = call.CustomData?.GetValueOrDefault("ExtraData", null)?.ToString();
            if (!string.IsNullOrEmpty(extraData))
                message += $"{Environment.NewLine}{extraData}{Environment.NewLine}";

            var result = await Client.CreateAsync("timelineentry", Newtonsoft.Json.Linq.JObject.FromObject(new Api.TimelineEntry
            {
                Message = message,
                Company = companyId,
                Contact = contactId
            })).ConfigureAwait(false);

            // The "timelineentry:" prefix gives GetPopUrl the entity path it needs to open the new
            // entry.
            var timelineEntry = new GrippTimelineEntryRecord(this, "timelineentry:" + result.RecordId);

            if (showAfterCreate)
                await ShowRecord(timelineEntry, showInEditMode).ConfigureAwait(false);

            return timelineEntry;
        }

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // The type id must resolve to a GrippRecordType that allows creation. The new record
            // is built from an empty JSON object.
            var recordType = FindAddressBookRecordTypeById(typeId) as GrippRecordType;
            if (!recordType.CanCreate)
                throw new InvalidOperationException($"Records of type '{recordType.Id}' cannot be created.");

            return recordType.GetAddressBookRecordFromJson(new Newtonsoft.Json.Linq.JObject());
        }

        /// <summary>
        /// Only creates records. A record that already has an Id throws NotSupportedException.
        /// </summary>
        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
                throw new ArgumentNullException(nameof(addressBookRecord));

            if (!string.IsNullOrEmpty(addressBookRecord.Id))
                throw new NotSupportedException();

            var recType = addressBookRecord.Type as GrippRecordType;
            recType.EnsureRequiredFieldsAreSet(addressBookRecord);

            // For contacts, the company name is swapped for a company id. The first company whose
            // name matches with "like" is used; if none matches, a new COMPANY relation is
            // created. After this step CompanyName holds that id, not the name.
            if (recType is GrippContactRecordType && !string.IsNullOrEmpty(addressBookRecord.CompanyName))
            {
                var companyResult = await Client.SearchAsync(
                    "company", 0, 1, null,
                    new[]
                    {
                        new Api.Filter("company.companyname", "like", addressBookRecord.CompanyName)
                    })
                    .ConfigureAwait(false);

                if ((companyResult.Rows?.Length ?? 0) < 1)
                {
                    Logger.Debug($"No company named '{addressBookRecord.CompanyName}' exists. Creating a new one...");
                    var newCompanyResult = await Client.CreateAsync("company",
                        Newtonsoft.Json.Linq.JObject.FromObject(new
                        {
                            relationtype = "COMPANY",
                            companyname = addressBookRecord.CompanyName
                        }))
                        .ConfigureAwait(false);
                    addressBookRecord.CompanyName = Convert.ToString(newCompanyResult.RecordId, System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    Logger.Debug($"Found existing company named '{addressBookRecord.CompanyName}'.");
                    addressBookRecord.CompanyName = (string)companyResult.Rows[0]["id"];
                }
            }

            // Companies without a company name are stored as PRIVATEPERSON. The type's
            // required-field check allows this when a last name is given.
            var json = recType.GetJsonFromAddressBookRecord(addressBookRecord);
            if (recType is GrippCompanyRecordType)
                json["relationtype"] = string.IsNullOrEmpty(addressBookRecord.CompanyName)
                    ? "PRIVATEPERSON"
                    : "COMPANY";

            // Contact ids get the company id from the step above as a third segment, such as
            // "contact:12:42", which matches the three-segment form that CreatePhoneActivity
            // expects.
            var result = await Client.CreateAsync(recType.Id, json).ConfigureAwait(false);
            var newId = recType.Id + ":" + result.RecordId;
            if (recType.Id == "contact")
                newId += ":" + addressBookRecord.CompanyName;

            // The saved record is read back by its new id to pick up values set by the server. If
            // nothing comes back, the input record is returned with the new id assigned.
            var record = await recType.SearchAsync(new IXRIRIX.Common.Core.SearchParameters
            {
                Id = newId,
                Count = 1
            })
            .ConfigureAwait(false);

            return record.FirstOrDefault() ?? addressBookRecord.AssignId(newId);
        }

        public Task Delete(AddressBookRecord addressBookRecord) =>
            throw new NotSupportedException();

        public bool SupportsDelta => false;

        /// <summary>
        /// Cursor parameters are required; null throws ArgumentNullException.
        /// </summary>
        public ICursor GetCursor(CursorParameters p) =>
            new GrippCursor(this, p ?? throw new ArgumentNullException(nameof(p)));

        /// <summary>
        /// The record id must have a numeric second segment, and its first segment picks each
        /// related type's link field. Types with no link for this record type add nothing. Each
        /// type is asked for offset + limit rows from the start, because paging happens only after
        /// merging. With offset 20 and limit 10, each type fetches 30 rows; the merged rows are
        /// sorted by type id and then by the record id string, and rows 21 to 30 are returned.
        /// </summary>
        public async Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            var related = record.Id.Split(':');
            var relatedId = int.Parse(related[1]);

            // A concurrent bag, because the per-type lambdas add rows at the same time.
            var records = new ConcurrentBag<RelatedDataRecord>();

            await Task.WhenAll(relatedDataTypes.Select(async rdt =>
            {
                var grt = (GrippRelatedRecordType)rdt;
                if (grt.LinkFields.TryGetValue(related[0], out var fieldName))
                {
                    var result = await Client.ListRelatedAsync(grt.Id, fieldName, relatedId, offset + limit, grt.SortField)
                        .ConfigureAwait(false);

                    foreach (Newtonsoft.Json.Linq.JObject result_row in result.Rows)
                        records.Add(grt.GetRelatedDataRecordFromJson(result_row));
                }
            })).ConfigureAwait(false);

            return records.OrderBy(rdr => rdr.Type.Id).ThenBy(rdr => rdr.Id).Skip(offset).Take(limit).ToArray();
        }

        /// <summary>
        /// Searching related data by parameters always gives an empty array.
        /// </summary>
        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(IXRIRIX.Common.Core.RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes) =>
            Task.FromResult(Array.Empty<AddinRecord>());
    }
}
