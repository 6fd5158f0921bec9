/*
 * A CRM add-in that links the host to a Mindbody site through one client record type. Load must
 * run first: it reads and upgrades the settings, builds the API client, asks it for the required
 * client fields and creates the record type. Search, Save, the actions and the cursor all rely on
 * the Client, Settings and ClientRecordType properties that Load sets. Search takes records from
 * the record type, then replaces employer ids with company names and, when asked, pending photo
 * tasks with images, updating the same record objects in place. Actions either open a Mindbody
 * page in the browser or create a contact log for a call, which can then be shown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Mindbody
{
    /// <summary>
    /// Editing is declared unsupported, in line with Save throwing for records that already have an
    /// id.
    /// </summary>
    [CrmAddinDescription(
        Author = "QXV",
        Description = AddinDescription)
    ]
    [CrmAddinActionFeatureParameters(
        CanCreateActivity = true,
        CanShowActivity = true,
        CanShowRecord = true)
    ]
    [CrmAddinModifyFeatureParameters(
        CanAddContact = true,
        CanEditContact = false)
    ]
    public sealed class MindbodyAddin : CrmAddinBase, IActionFeature, IActivityActionFeature, ICursorFeature, IModifyFeature, ISearchFeature
    {
        /// <summary>
        /// A const so it can be used as an attribute argument, which must be a constant; the
        /// Description property returns it too.
        /// </summary>
        private const string AddinDescription = "Mindbody Business";
        /// <summary>
        /// A static cache shared by all instances and keyed by the type name passed to GetImage.
        /// GetOrAdd may run the factory more than once when called concurrently, but only one
        /// stored value is kept.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(
                type,
                key =>
                {
                    // Example: "Client" looks for resources named "MindbodyClient". If none are
                    // found, or the set has no images, the add-in's own "MindbodyAddin" images are
                    // used.
                    var imageSet = ImageSet.FromResourcesOfCallingAssembly("Mindbody" + key);
                    return imageSet == null || !imageSet.Images.Any() ? ImageSet.FromResourcesOfCallingAssembly(nameof(MindbodyAddin)) : imageSet;
                });
        }

        public override string Description => AddinDescription;
        /// <summary>
        /// These three properties stay null until Load assigns them.
        /// </summary>
        internal Api.MindBodyApiClient Client { get; private set; }
        internal MindbodySettings Settings { get; private set; }
        internal MindBodyClientRecordType ClientRecordType { get; private set; }

        public MindbodyAddin(string id)
            : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new MindbodyConfig(this);
        }

        /// <summary>
        /// The order matters: settings must exist before the upgrade and before the API client,
        /// which reads credentials from them. The required fields come from the API before the
        /// record type can be built.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);

            await UpgradeSettingsAsync().ConfigureAwait(false);

            var requiredFields = await InitializeClientAsync().ConfigureAwait(false);

            ClientRecordType = new MindBodyClientRecordType(this, requiredFields);
            RecordTypes = new[] { ClientRecordType };
        }

        #region Load helpers

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // Without storage, default settings are used and kept only in memory.
            if (storage == null)
            {
                Settings = new MindbodySettings();
            }
            else
            {
                Settings = await MindbodySettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        private async Task UpgradeSettingsAsync()
        {
            // Settings below version 1 are stamped and saved, with no other change. Example:
            // version 0 becomes 1, and the next load skips this block.
            const int version = 1;  // First working version of MindbodyAddin

            if (Settings.Version < version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = version;

                await Settings.Save().ConfigureAwait(false);
            }
        }

        private async Task<string[]> InitializeClientAsync()
        {
            // Both HTTP clients get the logging handler; only the first gets the versioned API
            // base address.
            var httpClient = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
            httpClient.BaseAddress = new Uri("https://api.mindbodyonline.com/public/v6/");

            Client = new Api.MindBodyApiClient(httpClient,
                HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner)),
                Settings.ApiKey,
                Settings.SiteId,
                Settings.Username,
                Settings.Password);

            // These field names go to the MindBodyClientRecordType constructor, which decides the
            // required descriptors from them.
            return await Client.GetRequiredClientFieldsAsync().ConfigureAwait(false);
        }

        #endregion

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null)
            {
                return Array.Empty<AddressBookRecord>();
            }

            // SearchAsync returns a list, so each enumeration below sees the same record objects
            // that the tasks update.
            IEnumerable<AddressBookRecord> records = await ClientRecordType.SearchAsync(searchParameters).ConfigureAwait(false);

            // This picks person clients with an employer. Their CompanyName holds the related
            // client id, while company clients have null names and already carry a real company
            // name.
            var tasks = new List<Task>(records
                .Where(abr => !string.IsNullOrEmpty(abr.CompanyName) && (!string.IsNullOrEmpty(abr.FirstName) || !string.IsNullOrEmpty(abr.LastName)))
                .Select(TryAwaitCompanyNameAsync));

            if (searchParameters.WithPictures)
            {
                // Without WithPictures, image fields keep their pending download tasks as values.
                tasks.AddRange(records.Select(TryAwaitPhotosAsync));
            }

            await Task.WhenAll(tasks).ConfigureAwait(false);

            return records.ToArray();
        }

        /// <summary>
        /// Looks up the employer by the id stored in CompanyName and copies its LastName, where a
        /// company's name is held. If nothing is found the field is cleared; if the call throws, it
        /// is only logged and the id stays.
        /// </summary>
        private async Task TryAwaitCompanyNameAsync(AddressBookRecord abr)
        {
            try
            {
                var clientsResponse = await Client.GetClientsAsync(null, default, new[] { abr.CompanyName }, 0, 1).ConfigureAwait(false);
                if (clientsResponse?.Clients?.Length > 0)
                {
                    abr.CompanyName = (string)clientsResponse.Clients[0]["LastName"];
                }
                else
                {
                    Logger.Warning($"Could not retrieve company name of client with id of: {abr.CompanyName}");
                    abr.CompanyName = null;
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        /// <summary>
        /// AwaitPhotosAsync stops at the first failed download. The fields it has already resolved
        /// keep their images, and every field still holding a task is cleared.
        /// </summary>
        internal static async Task TryAwaitPhotosAsync(AddressBookRecord abr)
        {
            try
            {
                await AwaitPhotosAsync(abr).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                // The failed photo is left out, not kept as its faulted task.
                foreach (var field in abr.Fields.Where(f => f.Value is Task<RawImage>))
                    field.Value = null;
            }
        }

        /// <summary>
        /// Downloads are awaited one after another. Image fields whose value is not a task, such as
        /// null, are left as they are.
        /// </summary>
        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
            {
                if (field.Value is Task<RawImage> rawImageTask)
                {
                    RawImage rawImage = await rawImageTask.ConfigureAwait(false);
                    field.Value = rawImage;
                }
            }
        }

        public AddinAction[] GetActions(AddinRecord record)
        {
            var addinActions = new List<AddinAction>();

            if (record != null)
            {
                if (record is AddressBookRecord abr)
                {
                    // A record whose type is not a CrmRecordType gets no actions at all.
                    if (!(abr.Type is CrmRecordType crmRecordType))
                    {
                        return addinActions.ToArray();
                    }

                    if (crmRecordType.SupportsShowRecord)
                    {
                        // The URL is worked out now and may be null if the record has no id.
                        addinActions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record))
                        {
                            DisplayText = "Show " + crmRecordType.Name,
                            ImageSet = GetImage(crmRecordType.Name)
                        });
                    }

                    if (crmRecordType.SupportsCreatePhoneActivity)
                    {
                        addinActions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction)
                        {
                            DisplayText = "Create contact log",
                            ImageSet = GetImage("Call")
                        });
                    }

                    if (crmRecordType.SupportsCreatePhoneActivityAndShow)
                    {
                        addinActions.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction)
                        {
                            DisplayText = "Create and show contact log",
                            ImageSet = GetImage("Call")
                        });
                    }
                }
                else if (record is MindbodyContactLogRecord)
                {
                    // A contact log record offers only the show action, since nothing else is
                    // defined for it.
                    addinActions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record))
                    {
                        DisplayText = "Show contact log",
                        ImageSet = GetImage("Call")
                    });
                }
            }

            return addinActions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Only ShowRecord is handled; any other action name, or a null action, throws
            // NotImplementedException.
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                ShowRecord(addinAction.Record);
                return Task.CompletedTask;
            }

            throw new NotImplementedException();
        }

        private static void ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
            {
                throw new ArgumentNullException(nameof(addinRecord));
            }

            var url = GetPopUrl(addinRecord);
            // A null URL comes from GetPopUrl when it logged a reason, and becomes an exception
            // here.
            if (url == null)
            {
                throw new NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");
            }

            Platform.Current.OpenUrlInBrowser(url);
        }

        /// <summary>
        /// Every failure gives null after logging, never an exception.
        /// </summary>
        private static string GetPopUrl(AddinRecord addinRecord)
        {
            try
            {
                if (string.IsNullOrEmpty(addinRecord?.Id))
                {
                    Logger.Warning("Cannot pop without an id.");
                    return null;
                }

                if (addinRecord is AddressBookRecord)
                {
                    return $"https://clients.mindbodyonline.com/asp/adm/adm_clt_profile.asp?id={addinRecord.Id}&fl=true";
                }

                // Example: Id "42:100" gives conlogid=42, clientid=100 and the anchor #42. An id
                // without a colon throws inside the try, so the result is null.
                if (addinRecord is MindbodyContactLogRecord)
                {
                    // Compound Id: {contactLogId}:{clientId}
                    var ssv = addinRecord.Id.Split(':');

                    return $"https://clients.mindbodyonline.com/asp/adm/adm_clt_conlog.asp?conlogid={ssv[0]}&clientid={ssv[1]}#{ssv[0]}";
                }

                Logger.Warning($"Cannot pop records of type {addinRecord.GetType().Name}.");

                return null;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                return null;
            }
        }

        /// <summary>
        /// The call type is checked first, then the record type, then the action name; each failure
        /// throws NotSupportedException.
        /// </summary>
        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            if (!(call is CallActivityObject cao))
            {
                throw new NotSupportedException();
            }

            if (!(addinAction?.Record is AddressBookRecord abr))
            {
                throw new NotSupportedException();
            }

            if ("CreatePhoneActivity".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivity(abr, cao);
            }

            if ("CreatePhoneActivityAndShow".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return CreatePhoneActivity(abr, cao, true);
            }

            throw new NotSupportedException();
        }

        internal async Task<AddinRecord> CreatePhoneActivity(AddressBookRecord record, CallActivityObject call, bool showAfterCreate = false)
        {
            // The log is created on the server first, so showing it afterwards opens a page for a
            // log that exists.
            string contactLogId = await Client.AddContactLogAsync(record, call).ConfigureAwait(false);

            // Compound Id: {contactLogId}:{clientId}
            var contactLogRecord = new MindbodyContactLogRecord(this, record.Id, contactLogId);

            // The browser is opened before the record is returned, and any failure to find a URL
            // surfaces as an exception from this task.
            if (showAfterCreate)
            {
                ShowRecord(contactLogRecord);
            }

            return contactLogRecord;
        }

        /// <summary>
        /// Built from an empty JSON object through the same conversion used for search results.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            var typeR = (FindAddressBookRecordTypeById(typeId) as CrmRecordType);
            var richClient = typeR.GetAddressBookRecordFromJson(new Newtonsoft.Json.Linq.JObject());
            return richClient;
        }

        /// <summary>
        /// Only creates new clients; a record that already has an id throws NotSupportedException.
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

            ClientRecordType.EnsureRequiredFieldsAreSet(addressBookRecord);

            var client = ClientRecordType.GetJsonFromAddressBookRecord(addressBookRecord);

            // The returned record is rebuilt from the JSON the API call returns, not from the
            // input record.
            client = await Client.AddClientAsync(client).ConfigureAwait(false);

            addressBookRecord = ClientRecordType.GetAddressBookRecordFromJson(client);

            return addressBookRecord;
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// False, so the host is told this add-in does not offer delta reads.
        /// </summary>
        public bool SupportsDelta => false;

        /// <summary>
        /// A null parameters object throws before any cursor is built.
        /// </summary>
        public ICursor GetCursor(CursorParameters p)
        {
            return new MindbodyCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }
    }
}
