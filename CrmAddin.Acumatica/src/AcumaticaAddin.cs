/*
 * Connects the host's CRM add-in framework to a remote ERP web API. Load reads stored settings,
 * upgrades them once, builds an OAuth password-grant client and an authorizing HTTP client, and
 * picks the record types to use. Search fans out to those record types, GetActions offers show and
 * create-activity actions per record, and DoAction or DoActivityAction carry them out. Load must
 * finish before any other member is used, because Settings, Client and RecordTypes are set there.
 * Record Ids are slash-separated, and different segments are read for pop URLs and activity
 * contacts.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.Acumatica.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Acumatica
{
    [CrmAddinDescription(Author = "XY", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = true, CanShowActivity = true, CanShowRecord = true)]
    public sealed class AcumaticaAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, ISearchFeature
    {
        private const string AddinDescription = "Acumatica";

        public override string Description
        {
            get { return AddinDescription; }
        }

        /// <summary>
        /// Null until Load runs; GetPopUrl reads Instance and PopAccountInsteadOfCustomer from it
        /// on every call.
        /// </summary>
        internal AcumaticaSettings Settings { get; private set; }

        /// <summary>
        /// Null until Load runs; CreatePhoneActivity posts new activities through it.
        /// </summary>
        internal AcumaticaClient Client { get; private set; }

        public AcumaticaAddin(string id)
            : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new AcumaticaConfig(this);
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            // Upgrade runs after loading so that it sees the stored Version.
            await UpgradeSettingsAsync().ConfigureAwait(false);

            var oauth = CreateOAuthClient(Settings);
            Client = CreateApiClient(oauth, Settings.APIBaseUrl);

            // RecordTypes stays a deferred query, so each enumeration runs this selector again and
            // builds new record-type instances. Names match case-insensitively, and unknown names
            // become null and are then dropped by the Where.
            RecordTypes = Settings.EnabledRecordTypeNames
                .Select(etn =>
                {
                    if (etn.Equals(CustomerRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                        return new CustomerRecordType(this);
                    if (etn.Equals(VendorRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                        return new VendorRecordType(this);
                    if (etn.Equals(ContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                        return new ContactRecordType(this);
                    return (CrmRecordType)null;
                })
                .Where(rt => rt != null);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            Settings = storage == null ? new AcumaticaSettings() : await AcumaticaSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        private async Task UpgradeSettingsAsync()
        {
            // A version below 1 is raised to 1 and saved, so later loads skip this block.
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

        internal AcumaticaClient CreateApiClient(OAuthClient oauth, string APIBaseUrl)
        {
            // The handler chain is built so that authorization wraps logging, which wraps the
            // inner handler. Each request gets a Bearer token from the OAuth client.
            var apiClient = HttpClientFactory.Default.CreateHttpClient(inner =>
                new AuthorizingHandler(
                CreateLoggingHttpHandler(inner),
                oauth.RetryRequired,
                oauth.GetAccessTokenAsync,
                "Bearer")
            );

            apiClient.BaseAddress = new Uri(APIBaseUrl);
            return new AcumaticaClient(apiClient);
        }

        internal static OAuthClient CreateOAuthClient(AcumaticaSettings settings)
        {
            // The callback treats a 401 Unauthorized response as the sign that a request needs
            // retrying.
            var oauth = new OAuthClient(
                AddinDescription,
                GetImage("Addin"),
                (hrm, t) => Task.FromResult(hrm.StatusCode == System.Net.HttpStatusCode.Unauthorized))
            {
                ClientId = settings.ClientId,
                ClientSecret = settings.ClientSecret,
                GrantType = "password",
                RedirectEndpoint = new Uri("/AcumaticaERP", UriKind.Relative),
                Scope = "api offline_access",
                Username = settings.Username,
                Password = settings.Password,
                TokenEndpoint = new Uri(settings.TokenUrl),
                Tokens = string.IsNullOrEmpty(settings.OAuthTokens) ? null : new OAuthResult(null, JObject.Parse(settings.OAuthTokens), null)
            };

            // New tokens are written back only when the settings have a storage. Without one they
            // live only in this OAuth client.
            oauth.TokensChanged += (sender, e) =>
            {
                if (settings.Storage != null)
                {
                    settings.OAuthTokens = oauth.Tokens?.Json?.ToString();
                    settings.Save();
                }
            };

            return oauth;
        }

        /// <summary>
        /// Shared by all add-in instances and keyed by the name passed to GetImage, such as
        /// "Addin", "Call" or a record type name.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        /// <summary>
        /// This fixed order is the option list and default selection shown by the configuration
        /// screen.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } = new[]
        {
            CustomerRecordType.PluralName,
            VendorRecordType.PluralName,
            ContactRecordType.PluralName,
        };

        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(type, key =>
            {
                var imageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
                // Because of how the null-conditional and ! combine, the generic add-in image is
                // used only when the set has an empty image list. A null set or a null list makes
                // the test false, and that result is cached as it is.
                return !imageSet?.Images?.Any() == true
                    ? ImageSet.FromResourcesOfCallingAssembly(nameof(AcumaticaAddin))
                    : imageSet;
            });
        }

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null)
                return Array.Empty<AddressBookRecord>();

            // All record types are searched at the same time. Offset and Count then apply to the
            // combined results, taken in RecordTypes order. For example, results of 3 and 4
            // records with Offset 2 and Count 3 give the last record of the first type and the
            // first two of the second.
            var records = (await Task.WhenAll(RecordTypes.Select(rt => ((CrmRecordType)rt).SearchAsync(searchParameters))).ConfigureAwait(false))
                .SelectMany(rec => rec)
                .Skip(searchParameters.Offset)
                .Take(searchParameters.Count);

            // records is built over the array that WhenAll returned, so the photos filled in here
            // are on the same objects that ToArray returns below.
            if (searchParameters.WithPictures)
            {
                await Task.WhenAll(records.Select(async abr =>
                {
                    // This catch sees exceptions from starting AwaitPhotosAsync and from photo
                    // tasks that fault later, so one failed photo does not fail the search.
                    try
                    {
                        await AwaitPhotosAsync(abr).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex);
                    }
                })).ConfigureAwait(false);
            }

            return records.ToArray();
        }

        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            // An image field may hold a pending Task<RawImage>. It is replaced with the finished
            // image, and fields holding other values stay as they are.
            foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
            {
                if (field.Value is Task<RawImage> pictureTask)
                {
                    field.Value = await pictureTask.ConfigureAwait(false);
                }
            }
        }

        public AddinAction[] GetActions(AddinRecord record)
        {
            var addinActions = new List<AddinAction>();
            // Record types can offer up to three actions, each gated by its own Supports flag.
            if (record is AddressBookRecord abr && abr.Type is CrmRecordType crmRt)
            {
                if (crmRt.SupportsShowRecord)
                {
                    // The URL is null when the record has no Id.
                    string popUrl = GetPopUrl(abr);
                    addinActions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, popUrl)
                    {
                        DisplayText = "Show " + crmRt.Name,
                        ImageSet = GetImage(crmRt.Name),
                    });
                }

                if (crmRt.SupportsCreatePhoneActivity)
                {
                    addinActions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction)
                    {
                        DisplayText = "Create phone activity",
                        ImageSet = GetImage("Call"),
                    });
                }

                if (crmRt.SupportsCreatePhoneActivityAndShow)
                {
                    addinActions.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction)
                    {
                        DisplayText = "Create and show phone activity",
                        ImageSet = GetImage("Call"),
                    });
                }
            }
            if (record is ActivityRecordType activityRecord)
            {
                var popUrl = GetPopUrl(activityRecord);

                addinActions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, popUrl)
                {
                    DisplayText = "Show phone activity",
                    ImageSet = GetImage("Call"),
                });
            }
            return addinActions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Only "ShowRecord" is handled. A null action or any other action name throws.
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
                return ShowRecord(addinAction.Record);

            throw new NotImplementedException();
        }

        private Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
                throw new ArgumentNullException(nameof(addinRecord));

            var url = GetPopUrl(addinRecord);
            Platform.Current.OpenUrlInBrowser(url);

            return Task.CompletedTask;
        }

        private string GetPopUrl(AddinRecord addinRecord)
        {
            // Ids are slash-separated, and segment 1 is the key used in most URLs. For example,
            // "x/K1/K2/K3" gives "K1".
            if (string.IsNullOrEmpty(addinRecord.Id))
                return null;

            var id = addinRecord.Id.Split('/')[1];

            if (addinRecord is AddressBookRecord abr)
            {
                string recordType = abr.Type.Id;

                // Record type Ids are compared exactly (case-sensitive), and an unmatched type
                // gives null.
                if ("Customer" == recordType)
                {
                    if (Settings.PopAccountInsteadOfCustomer)
                        return Settings.Instance + "/Main?ScreenId=CR303000&AcctCD=" + id;

                    return Settings.Instance + "/Main?ScreenId=AR303000&AcctCD=" + id;
                }

                if ("Vendor" == recordType)
                {
                    return Settings.Instance + "/Main?ScreenId=AP303000&AcctCD=" + id;
                }

                if ("Contact" == recordType)
                {
                    if (Settings.PopAccountInsteadOfCustomer)
                    {
                        // In account mode, a contact opens the account screen keyed by segment 3,
                        // which is "K3" in the example above.
                        var contactId = addinRecord.Id.Split('/')[3];
                        return Settings.Instance + "/pages/cr/CR303000.aspx?AcctCD=" + contactId;
                    }

                    return Settings.Instance + "/pages/cr/cr302000.aspx?ContactID=" + id;
                }

                return null;
            }

            if (addinRecord is ActivityRecordType)
            {
                return Settings.Instance + "/pages/cr/cr306010.aspx?NoteID=" + id;
            }

            return null;
        }

        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            // Both a call activity and an address-book record are required, whatever the action
            // name is.
            if (!(call is CallActivityObject callActivity) || !(addinAction?.Record is AddressBookRecord abr))
                throw new NotSupportedException();

            if ("CreatePhoneActivity".Equals(addinAction?.Action, StringComparison.Ordinal))
                return CreatePhoneActivity(abr, callActivity);

            if ("CreatePhoneActivityAndShow".Equals(addinAction?.Action, StringComparison.Ordinal))
                return CreatePhoneActivity(abr, callActivity, showAfterCreate: true);

            throw new NotSupportedException();
        }

        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false)
        {
            // Segment 2 of the record Id is sent as the activity's ContactID.
            var id = record.Id.Split('/')[2];

            // Each field is wrapped in an object with a "value" property, as in
            // {"Type":{"value":"P"}}.
            var newActivity = new
            {
                Subject = new { value = call.Subject },
                Type = new { value = "P" },
                ContactID = new { value = id },
            };

            var createdActivity =
                await Client.CreateEntity("Activity", JObject.FromObject(newActivity))
                    .ConfigureAwait(false);

            // The returned record carries only the "id" field of the created entity.
            var newRecord = new ActivityRecordType(this, (string)createdActivity["id"]);

            if (showAfterCreate)
            {
                await ShowRecord(newRecord).ConfigureAwait(false);
            }

            return newRecord;
        }

        public bool SupportsDelta
        {
            get { return true; }
        }

        public ICursor GetCursor(CursorParameters p)
        {
            if (p == null)
                throw new ArgumentNullException(nameof(p));

            return new AcumaticaCursor(this, p);
        }
    }
}
