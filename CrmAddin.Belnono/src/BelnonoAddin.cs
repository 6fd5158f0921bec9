/*
 * CRM add-in that serves the Belnono service as contact and organization records for search and
 * "show record" actions. Load must run first: it reads and upgrades the stored settings, builds
 * the enabled record types, then creates and tests the API client, and the other members depend on
 * all of these. Search sends one query to the API, turns the JSON hits into address book records,
 * filters and pages them locally, and can fetch contact thumbnails in parallel. Action and URL
 * members open a record in the web app through AppUrl.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using CrmAddin.Belnono.Api;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Belnono
{
    using IXRIRIX.Common.Extensions;

    [CrmAddinDescription(Author = "XYZ", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanShowRecord = true, CanCreateActivity = false, CanShowActivity = false)]
    public sealed class BelnonoAddin : CrmAddinBase, IActionFeature, ISearchFeature
    {
        private const string AddinDescription = "Belnono";

        /// <summary>
        /// Plural names of both record types. Config uses them as the choices and as the default
        /// selection.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } = {
            ContactRecordType.PluralName,
            OrganizationRecordType.PluralName,
        };

        /// <summary>
        /// Image sets keyed by record type name, shared by all instances and safe for concurrent
        /// use.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        internal static ImageSet GetImage(string type) =>
            _cachedImages.GetOrAdd(
                type,
                key =>
                {
                    var images = ImageSet.FromResourcesOfCallingAssembly($"{AddinDescription}{key}");
                    // The generic BelnonoAddin images are used only when the type-specific lookup
                    // returns a set whose image list is empty.
                    if (images?.Images?.Any() == false)
                        images = ImageSet.FromResourcesOfCallingAssembly("BelnonoAddin");

                    return images;
                });

        internal BelnonoSettings Settings { get; private set; }
        internal OrganizationRecordType OrganizationRecordType { get; private set; }
        internal ContactRecordType ContactRecordType { get; private set; }
        internal BelnonoApiClient Client { get; private set; }
        public override string Description => AddinDescription;

        public BelnonoAddin(string id)
            : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new BelnonoConfig(this);
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);
            // This query is evaluated once here, so ContactRecordType and OrganizationRecordType
            // are assigned a single instance each before Load returns.
            // Names that match neither type are dropped.
            RecordTypes = Settings.EnabledRecordTypeNames.Select<string, CrmRecordType>(etn =>
            {
                if (etn.Equals(ContactRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                {
                    ContactRecordType = new ContactRecordType(this);
                    return ContactRecordType;
                }

                if (etn.Equals(OrganizationRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                {
                    OrganizationRecordType = new OrganizationRecordType(this);
                    return OrganizationRecordType;
                }

                return null;
            }).Where(rt => rt != null).ToArray();
            await InitializeClientAsync().ConfigureAwait(false);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                Settings = new BelnonoSettings();
                return;
            }

            Settings = await BelnonoSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        private async Task UpgradeSettingsAsync()
        {
            // Settings created fresh already carry CurrentVersion, so only stored settings from an
            // older version are saved again.
            if (Settings.Version < BelnonoSettings.CurrentVersion)
            {
                Logger.Info($"Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = BelnonoSettings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        private async Task InitializeClientAsync()
        {
            var httpClient = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
            // The trailing slash is needed so relative paths such as "search?..." resolve under
            // the API path. Without it, HttpClient drops the last path segment of the base
            // address.
            httpClient.BaseAddress = new Uri(Settings.ApiUrl.AddSuffix("/"));
            // An empty token selects header-based username and app password; any token selects
            // Bearer auth instead.
            if (string.IsNullOrEmpty(Settings.AuthToken))
            {
                Logger.Info("Using app password authentication.");
                httpClient.DefaultRequestHeaders.Add("x-belnono-username", Settings.Username);
                httpClient.DefaultRequestHeaders.Add("x-belnono-password", Settings.AppPassword);
            }
            else
            {
                Logger.Info("Using token authentication.");
                httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Settings.AuthToken);
            }

            Client = new BelnonoApiClient(httpClient);
            // The result is discarded. The request's only effect here is that an exception from it
            // propagates out of Load.
            await Client.GetUser("me").ConfigureAwait(false);
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Replaces each image field that holds a Task&lt;RawImage&gt; with the awaited image;
        /// fields holding anything else are left alone. StartGetPhotosAsync has to run first to put
        /// the tasks there.
        /// </summary>
        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            foreach (var f in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
            {
                if (!(f.Value is Task<RawImage> task))
                    continue;
                var image = await task.ConfigureAwait(false);
                f.Value = image;
            }
        }

        /// <summary>
        /// A null parameter set gives an empty array. A set with an Id returns at once without
        /// calling the API. Otherwise a phone number or names are required, or a
        /// UserFriendlyException is thrown.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            var results = new List<AddressBookRecord>();

            if (searchParameters == null)
                return results.ToArray();

            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                // The record type is picked from the Id's shape. For example, "a/b/c/d" has four
                // segments and gives a contact, "a/b" gives an organization, and any other count,
                // or a disabled type, gives no records.
                var parts = searchParameters.Id.Split('/');
                if (parts.Length == 4 && ContactRecordType != null)
                    return new[] { new AddressBookRecord(ContactRecordType, searchParameters.Id) };
                if (parts.Length == 2 && OrganizationRecordType != null)
                    return new[] { new AddressBookRecord(OrganizationRecordType, searchParameters.Id) };
                return Array.Empty<AddressBookRecord>();
            }

            // Phone digits win over names. With no number, the non-empty trimmed names are joined
            // with spaces.
            var query = searchParameters.TelephoneNumber?.SearchDigits ?? string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim());
            if (string.IsNullOrWhiteSpace(query))
                throw new UserFriendlyException("You must specify a telephone number or name to search for.");
            bool includeOrgs = OrganizationRecordType != null;
            bool includeContacts = ContactRecordType != null;
            // Paging is done locally because hits are filtered after they arrive. For example,
            // Count 10 with Offset 20 asks for 30 hits from offset 0, skips the first 20 that pass
            // the filter, and keeps up to the next 10.
            var hits = await Client.SearchAsync(query, includeOrgs: includeOrgs, includeContacts: includeContacts, limit: searchParameters.Count + searchParameters.Offset, offset: 0).ConfigureAwait(false);
            var omitted = 0;

            foreach (var h in hits)
            {
                var type = (string)h["type"];
                // Hits of a disabled type, or of an unknown type, map to null and are dropped.
                var abr = "contact".Equals(type, StringComparison.OrdinalIgnoreCase) && includeContacts
                    ? ContactRecordType.GetAddressBookRecordFromJson(h)
                    : "organization".Equals(type, StringComparison.OrdinalIgnoreCase) && includeOrgs
                        ? OrganizationRecordType.GetAddressBookRecordFromJson(h)
                        : null;
                if (abr == null)
                    continue;

                // Contacts are matched as person names, everything else as company names.
                if (!abr.MatchesSearchParameters(searchParameters, type == "contact" ? AddressBookRecordExtensions.NameMatchFlags.PersonName : AddressBookRecordExtensions.NameMatchFlags.CompanyName))
                {
                    continue;
                }

                // Only hits that passed the filter count toward the offset.
                if (omitted < searchParameters.Offset)
                {
                    ++omitted;
                    continue;
                }

                results.Add(abr);
            }

            if (searchParameters.WithPictures)
            {
                // All thumbnail requests start here before any is awaited, so they run
                // concurrently.
                StartGetPhotosAsync(results);

                // Since a failed thumbnail fetch gives null, awaiting the tasks leaves a null
                // picture rather than failing the search.
                await Task.WhenAll(results.Select(abr =>
                {
                    try
                    {
                        return AwaitPhotosAsync(abr);
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex);
                        return Task.CompletedTask;
                    }
                })).ConfigureAwait(false);
            }

            // Results come back sorted by Id, not in the API's order.
            return results.OrderBy(abr => abr.Id).ToArray();
        }

        private void StartGetPhotosAsync(IEnumerable<AddressBookRecord> records)
        {
            // Only contact records get thumbnails. Each Picture field must hold the contact id as
            // a string; it is replaced by the pending fetch task.
            foreach (var photoField in records.Where(rec => rec.Type is ContactRecordType).SelectMany(rec => rec.GetFields(FieldWellKnownName.Picture)))
            {
                photoField.Value = Client.GetContactThumbnailAsync(photoField.Value as string);
            }
        }

        /// <summary>
        /// Gives one ShowRecord action for an address book record whose type is a CrmRecordType,
        /// labelled and iconed by the type name. Any other record gives an empty array.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var results = new List<AddinAction>();

            if (record != null)
            {
                if (record is AddressBookRecord abr)
                {
                    var type = abr.Type as CrmRecordType;
                    if (type == null)
                        return results.ToArray();

                    results.Add(
                        new AddinAction(record, "ShowRecord", AddinActionKind.Default, GetPopUrl(record))
                        {
                            DisplayText = $"Show {type.Name}",
                            ImageSet = GetImage(type.Name)
                        });
                }
            }

            return results.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
                return ShowRecord(addinAction.Record);
            // Any action other than ShowRecord, including a null action, throws.
            throw new NotImplementedException();
        }

        private Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
                throw new ArgumentNullException(nameof(addinRecord));
            var url = GetPopUrl(addinRecord);
            if (url == null)
                throw new NotSupportedException($"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");
            Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }

        private string GetPopUrl(AddinRecord addinRecord)
        {
            if (addinRecord == null || !(addinRecord is AddressBookRecord rec) || string.IsNullOrEmpty(rec.Id))
                return null;
            // Joins AppUrl, a "/" suffix, "#!/" and the record Id, so the web app opens the record
            // through its hash route.
            return Settings.AppUrl.AddSuffix("/") + "#!/" + rec.Id;
        }
    }
}
