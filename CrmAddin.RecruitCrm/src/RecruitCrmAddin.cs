/*
 * Connects the host's CRM add-in framework to Recruit CRM for searching, showing, creating and
 * call-logging candidates, contacts and companies. Load must run first: it loads settings from
 * storage, raises the settings version, builds the API client with its token and a logging
 * handler, fetches contact stages, and then maps the enabled type names to record-type objects.
 * Search queries every searchable record type at once, joins and pages the results, then either
 * downloads photos or clears image fields. Show actions open a browser URL built from the record
 * id, phone actions post a call log, and Save only creates new records.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.RecruitCrm.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.RecruitCrm
{
    [CrmAddinDescription(Author = "JDX", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    public sealed class RecruitCrmAddin
        : CrmAddinBase, IActionFeature, IModifyFeature, ISearchFeature, ICursorFeature, IActivityActionFeature
    {
        private const string AddinDescription = "Recruit CRM";

        /// <summary>
        /// Plural names of the three record types that Load can turn into record-type objects.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } =
            {
            RecruitCandidateRecordType.PluralName,
            RecruitContactRecordType.PluralName,
            RecruitCompanyRecordType.PluralName
        };

        /// <summary>
        /// One shared client for photo downloads, built without the logging handler that wraps the
        /// API client.
        /// </summary>
        private static readonly HttpClient PhotoDownloader = HttpClientFactory.Default.CreateHttpClient(null);

        /// <summary>
        /// Holds one ImageSet per requested key for the life of the process, so resources are
        /// looked up only on the first request for a key.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages =
            new ConcurrentDictionary<string, ImageSet>();

        internal static ImageSet GetImage(string type)
        {
            // Looks for a resource named "RecruitCrm" plus the key and uses it only if it holds at
            // least one image, else falls back to the general add-in icon; for example,
            // GetImage("Call") tries "RecruitCrmCall" first.
            return _cachedImages.GetOrAdd(type, key =>
                ImageSet.FromResourcesOfCallingAssembly("RecruitCrm" + key)?.Images?.Any() == true
                    ? ImageSet.FromResourcesOfCallingAssembly("RecruitCrm" + key)
                    : ImageSet.FromResourcesOfCallingAssembly("RecruitCrmAddin"));
        }

        public override string Description => AddinDescription;

        public bool SupportsDelta => false;

        internal RecruitCrmSettings Settings { get; private set; }
        internal RecruitCrmApiClient Client { get; private set; }
        /// <summary>
        /// Maps stage id to stage name; it is filled once during Load.
        /// </summary>
        internal IReadOnlyDictionary<long, string> ContactStages { get; private set; }

        public RecruitCrmAddin(string id)
            : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new RecruitCrmConfig(this);
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            // The order matters: the upgrade needs loaded settings, and the client needs the API
            // token from those settings.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);
            await InitializeClientAsync().ConfigureAwait(false);
            // The Select is not materialized, so each enumeration of RecordTypes builds new
            // record-type instances. Names match case-insensitively, and unknown names become null
            // and are filtered out.
            RecordTypes =
                Settings.EnabledRecordTypeNames.Select<string, CrmRecordType>(etn =>
                {
                    if (etn.Equals(RecruitCandidateRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return new RecruitCandidateRecordType(this);
                    }

                    if (etn.Equals(RecruitContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return new RecruitContactRecordType(this);
                    }

                    if (etn.Equals(RecruitCompanyRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    {
                        return new RecruitCompanyRecordType(this);
                    }

                    return null;
                }).Where(rt => rt != null);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // Without storage, default settings are used and nothing is loaded.
            Settings = storage == null ? new RecruitCrmSettings() : await RecruitCrmSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        private async Task UpgradeSettingsAsync()
        {
            // A version below 1 is set to 1 and saved right away; here the upgrade only changes
            // the version number.
            if (1 > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = 1;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        private async Task InitializeClientAsync()
        {
            // The API client's handler chain is wrapped by the logging handler so requests are
            // logged.
            var httpClient = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
            Client = new RecruitCrmApiClient(httpClient, Settings.ApiToken);
            // Makes a network call during Load, so a failure here makes Load fail.
            ContactStages = await Client.GetContactStagesAsync().ConfigureAwait(false);
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Replaces each image field holding an absolute URL string with the downloaded bytes, one
        /// field after another. A failed download is logged and clears that field, and values that
        /// are not URL strings are left unchanged.
        /// </summary>
        internal static async Task DownloadPhotosAsync(AddressBookRecord abr)
        {
            foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
            {
                try
                {
                    if (field.Value is string url && Uri.IsWellFormedUriString(url, UriKind.Absolute))
                    {
                        field.Value = new RawImage(await PhotoDownloader.GetByteArrayAsync(url).ConfigureAwait(false));
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warning($"Failed to download image for record {abr.Id} field {field.Descriptor.Id}: {ex}");
                    field.Value = null;
                }
            }
        }

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            // A null request returns an empty array rather than throwing.
            if (searchParameters == null)
            {
                return Array.Empty<AddressBookRecord>();
            }

            // Every searchable record type is queried at the same time, and WhenAll returns the
            // result arrays in record-type order.
            var results = await Task.WhenAll(RecordTypes.Cast<RecruitRecordType>().Where(rt => rt.SupportsSearch).Select(rt => rt.SearchAsync(searchParameters))).ConfigureAwait(false);
            // Paging is applied after the per-type results are joined. For example, Offset 10 and
            // Count 5 with 8 candidates followed by 8 contacts returns contacts 3 to 7. The query
            // is deferred, but it reads fixed arrays, so changes made to the records below still
            // show in the final ToArray.
            var records = results.SelectMany(rec => rec).Skip(searchParameters.Offset).Take(searchParameters.Count);
            if (searchParameters.WithPictures)
            {
                await Task.WhenAll(records.Select(abr =>
                {
                    try
                    {
                        return DownloadPhotosAsync(abr);
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex);
                        return Task.CompletedTask;
                    }
                })).ConfigureAwait(false);
            }
            else
            {
                // Without pictures, image fields are cleared so raw URLs are not returned as image
                // values.
                foreach (var field in records.SelectMany(abr => abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image)))
                {
                    field.Value = null;
                }
            }

            return records.ToArray();
        }

        /// <summary>
        /// Returns no actions for a null record, a record that is not an AddressBookRecord, or one
        /// whose type is not a CrmRecordType. Each action is offered only if the record type allows
        /// it.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            if (record != null)
            {
                if (!(record is AddressBookRecord abr)) return actions.ToArray();
                if (!(abr.Type is CrmRecordType recType)) return actions.ToArray();

                if (recType.SupportsShowRecord)
                {
                    // The show action carries the record's URL, and its icon is looked up by the
                    // type name.
                    actions.Add(new AddinAction(record, ActionShowRecord, default(AddinActionKind), GetPopUrl(record))
                    {
                        DisplayText = $"Show {abr.Type.Name}",
                        ImageSet = GetImage(abr.Type.Name)
                    });
                }

                if (recType.SupportsCreatePhoneActivity)
                {
                    actions.Add(new AddinAction(record, ActionCreatePhoneActivity, AddinActionKind.CallAction, null)
                    {
                        DisplayText = $"Create phone activity",
                        ImageSet = GetImage("Call")
                    });
                }

                if (recType.SupportsCreatePhoneActivityAndShow)
                {
                    actions.Add(new AddinAction(record, ActionCreatePhoneActivityAndShowRecord, AddinActionKind.CallAction, null)
                    {
                        DisplayText = $"Create and show phone activity",
                        ImageSet = GetImage("Call")
                    });
                }
            }

            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Only the show action runs here; phone actions go through DoActivityAction. A null
            // action or an unknown name throws NotSupportedException.
            if (ActionShowRecord.Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinAction.Record);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// These names are compared ordinally, so GetActions and the handlers must use exactly the
        /// same strings.
        /// </summary>
        const string ActionShowRecord = "ShowRecord";
        const string ActionCreatePhoneActivity = "CreatePhoneActivity";
        const string ActionCreatePhoneActivityAndShowRecord = "CreatePhoneActivityAndShow";

        private Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }

            string url = GetPopUrl(addinRecord);
            // The URL is null when the record has no id or is not an AddressBookRecord.
            if (url == null)
            {
                throw new NotSupportedException(
                    $"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");
            }

            Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }

        private static string GetPopUrl(AddinRecord addinRecord)
        {
            if (string.IsNullOrEmpty(addinRecord.Id))
            {
                return null;
            }

            if (!(addinRecord is AddressBookRecord abr))
            {
                return null;
            }

            // Takes everything after the first colon, for example "candidates:abc" gives "abc"; an
            // id with no colon is used whole, since IndexOf returns -1 and -1 + 1 is 0.
            var id = abr.Id.Substring(abr.Id.IndexOf(':') + 1);
            return $@"https://app.recruitcrm.io/v1/{abr.Type.Name.ToLower()}/{id}";
        }

        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // Needs a call activity and an address-book record, otherwise NotSupportedException is
            // thrown.
            if (!(call is CallActivityObject cao) || !(addinAction?.Record is AddressBookRecord addressBookRecord))
            {
                throw new NotSupportedException();
            }

            if (ActionCreatePhoneActivity.Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivity(addressBookRecord, cao);
            }

            if (ActionCreatePhoneActivityAndShowRecord.Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivity(addressBookRecord, cao, true);
            }

            throw new NotSupportedException();
        }

        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false)
        {
           // The relationship id is the last colon-separated part, while GetPopUrl keeps
           // everything after the first colon; for "a:b:c" these are "c" and "b:c".
           var ids = record.Id.Split(':');
           var json = JObject.FromObject(new
           {
                call_direction = call.Direction == CallDirection.Outgoing ?  "CALL_OUTGOING" : "CALL_INCOMING",
                called_datetime = call.Start.ToString("O"),
                phone_number = call.Direction == CallDirection.Outgoing ? call.Called.DisplayTel : call.Caller.DisplayTel,
                call_summary = call.Description.Replace("\r\n", "<br/>"),
                relationship_type = ids.Last(),
                module = record.Type.Name.ToLower()
           });

            // A user id of 0 means created_by is left out.
            if (Settings.UserId != 0)
            {
                json.Add("created_by", Settings.UserId);
            }

            await Client.CreateRecordAsync("call-logs", json).ConfigureAwait(false);

            // The browser is opened only after the call log is created, and the same record is
            // returned unchanged.
            if (showAfterCreate)
            {
                await ShowRecord(record).ConfigureAwait(false);
            }

            return record;
        }

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // If the lookup does not give a CrmRecordType, the method is called on null and throws
            // NullReferenceException.
            return (FindAddressBookRecordTypeById(typeId) as CrmRecordType).GetAddressBookRecordFromJson(new JObject());
        }

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null)
            {
                throw new ArgumentNullException(nameof(addressBookRecord));
            }

            // A record that already has an id counts as existing, so only new records can be
            // saved.
            if (!string.IsNullOrEmpty(addressBookRecord.Id))
            {
                throw new NotSupportedException(); // editing not supported
            }

            var recType = addressBookRecord.Type as CrmRecordType;
            recType.EnsureRequiredFieldsAreSet(addressBookRecord);

            // Resolve company names to slugs for new contacts
            if (!string.IsNullOrEmpty(addressBookRecord.CompanyName) && addressBookRecord.Type.Id == "contacts")
            {
                Logger.Info($"Resolving company name '{addressBookRecord.CompanyName}' to slug...");
                var companySearchResponse = await Client.SearchAsync("companies", true, companyName: addressBookRecord.CompanyName).ConfigureAwait(false);
                // When several companies match, the first result's slug is used.
                if (companySearchResponse.Data.Length > 0)
                {
                    // The company name field is replaced by the slug, so the JSON built below
                    // sends the slug.
                    addressBookRecord.CompanyName = (string)companySearchResponse.Data[0]["slug"];
                }
                else
                {
                    // The company doesn't exist, create a new one
                    Logger.Info("Company with that name not found, creating new company...");
                    // The new company's slug is read from the create response.
                    var createCompanyResponse = await Client.CreateRecordAsync("companies", JObject.FromObject(new
                    {
                        company_name = addressBookRecord.CompanyName
                    })).ConfigureAwait(false);
                    addressBookRecord.CompanyName = (string)createCompanyResponse["slug"];
                }
                Logger.Info($"Resolved company slug for new contact: {addressBookRecord.CompanyName}");
            }

            var json = recType.GetJsonFromAddressBookRecord(addressBookRecord);
            // The server response replaces the request JSON, so the returned record is a new
            // instance built from what the server stored, including its id.
            json = await Client.CreateRecordAsync(addressBookRecord.Type.Id, json).ConfigureAwait(false);
            addressBookRecord = recType.GetAddressBookRecordFromJson(json);
            return addressBookRecord;
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        public ICursor GetCursor(CursorParameters p)
        {
            // A null parameter throws before any cursor is created.
            return new RecruitCrmCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }
    }
}
