/*
 * Connects a REST API's buyer, tenant, owner and contractor records to the CRM add-in host. Load
 * reads and upgrades the stored settings, turns the enabled type names into record type objects,
 * and then builds the REST client from the saved API key. The host then asks for per-record
 * actions, where Show opens a browser page chosen by the record's type and id, and for cursors
 * that stream all records. Cursors read Settings, Client and RecordTypes, so Load must run before
 * any cursor is created.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;
using CrmAddin.SmeProfessional.Api;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;

namespace CrmAddin.SmeProfessional
{
    [CrmAddinDescription(Author="Developer", Description= AddinDescription)]
    [CrmAddinActionFeatureParameters(
        CanCreateActivity = false,
        CanShowActivity = false,
        CanShowRecord = true
    )]
    public sealed class SmeProfessionalAddin : CrmAddinBase, IActionFeature, ICursorFeature
    {
        private const string AddinDescription = "SMEProfessional";

        internal SmeRestClient Client { get; private set; }

        /// <summary>
        /// This order sets the order of options in the config grid. The array is also the default
        /// for EnabledRecordTypeNames, so every type stays enabled until the user changes the
        /// selection.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } = new[]
        {
            BuyerRecordType.PluralName,
            PotentialBuyerRecordType.PluralName,
            ContractorRecordType.PluralName,
            OwnerRecordType.PluralName,
            PotentialLandlordRecordType.PluralName,
            TenantRecordType.PluralName
        };

        /// <summary>
        /// Tries a resource set named by a prefix plus the type name. When that set loads but holds
        /// no images, it falls back to the add-in's own set. Results are cached per type string.
        /// </summary>
        internal static ImageSet GetImage(string type) => _cachedImages.GetOrAdd(type, key =>
        {
            var image = ImageSet.FromResourcesOfCallingAssembly("SmeProfessional" + key);

            if (image?.Images?.Any() == false)
            {
                image = ImageSet.FromResourcesOfCallingAssembly(nameof(SmeProfessionalAddin));
            }

            return image;
        });
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        public override string Description => AddinDescription;

        internal SmeProfessionalSettings Settings { get; private set; }

        public SmeProfessionalAddin(string id) : base(id)
        {
        }

        public override ICrmConfiguration CreateConfiguration() => new SmeProfessionalConfig(this);

        public override async Task Load(IKeyValueStorage storage)
        {
            // Settings must be loaded and upgraded first, because the steps below read
            // EnabledRecordTypeNames and ApiKey from them.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            // Each stored name is matched case-insensitively against the plural names, so
            // "tenants" yields a TenantRecordType, and unknown names become null and are filtered
            // out. The query is deferred, so each enumeration of RecordTypes constructs new record
            // type objects.
            RecordTypes = Settings.EnabledRecordTypeNames
                .Select<string, CrmRecordType>(etn =>
                {
                    if (etn.Equals(BuyerRecordType.PluralName, StringComparison.OrdinalIgnoreCase)) return new BuyerRecordType(this);
                    if (etn.Equals(PotentialBuyerRecordType.PluralName, StringComparison.OrdinalIgnoreCase)) return new PotentialBuyerRecordType(this);
                    if (etn.Equals(ContractorRecordType.PluralName, StringComparison.OrdinalIgnoreCase)) return new ContractorRecordType(this);
                    if (etn.Equals(OwnerRecordType.PluralName, StringComparison.OrdinalIgnoreCase)) return new OwnerRecordType(this);
                    if (etn.Equals(PotentialLandlordRecordType.PluralName, StringComparison.OrdinalIgnoreCase)) return new PotentialLandlordRecordType(this);
                    if (etn.Equals(TenantRecordType.PluralName, StringComparison.OrdinalIgnoreCase)) return new TenantRecordType(this);

                    return null;
                })
                .Where(rt => rt != null);

            InitializeClient();
        }

        private void InitializeClient()
        {
            var client = HttpClientFactory.Default.CreateHttpClient(hch => CreateLoggingHttpHandler(hch));

            // Captures the ApiKey string as it is now, so a key changed later is not seen by this
            // client.
            Client = new SmeRestClient(client, SmeProfessionalSettings.BaseAPIUrl, Settings.ApiKey);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // These defaults have no Storage attached, so Settings.Save throws
            // ArgumentNullException for them. Their Version already equals CurrentVersion, so
            // UpgradeSettingsAsync does not save them.
            if (storage == null)
            {
                Settings = new SmeProfessionalSettings();
                return;
            }

            Settings = await SmeProfessionalSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        private async Task UpgradeSettingsAsync()
        {
            // The upgrade only stamps the new version and saves. For example, a stored Version of
            // 0 becomes 1 and config.json is rewritten once.
            if(SmeProfessionalSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");

                Settings.Version = SmeProfessionalSettings.CurrentVersion;

                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload() => Task.CompletedTask;


        #region IActionFeature

        /// <summary>
        /// Returns an empty array for null records, for non-address-book records and for types that
        /// aren't CrmRecordType. The browser address is computed now and is null when it cannot be
        /// built.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();

            if (record != null)
            {
                if (record is AddressBookRecord abr)
                {
                    var rt = abr.Type as CrmRecordType;

                    if (rt == null)
                    {
                        return actions.ToArray();
                    }

                    if (rt.SupportsShowRecord)
                    {
                        actions.Add(new AddinAction(record, "ShowRecord", default(AddinActionKind), TryGetPopUrl(record, out string url) ? url : null) 
                        {
                            DisplayText = "Show " + rt.Name,
                            ImageSet = GetImage(rt.Name)
                        });
                    }
                }
            }

            return actions.ToArray();
        }

        /// <summary>
        /// A null action gives a null Action name, which falls to the default arm and throws
        /// NotImplementedException, as does any name other than ShowRecord.
        /// </summary>
        public Task DoAction(AddinAction addinAction) => addinAction?.Action switch
        {
            "ShowRecord" => ShowRecord(addinAction.Record),
            _ => throw new NotImplementedException(),
        };

        /// <summary>
        /// Unlike GetActions, this lets GetPopUrl's NotSupportedException propagate.
        /// </summary>
        public Task ShowRecord(AddinRecord addinRecord)
        {
            if (addinRecord == null)
                throw new ArgumentNullException(nameof(addinRecord));

            var addr = GetPopUrl(addinRecord);

            Platform.Current.OpenUrlInBrowser(addr);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Never throws. A failure is logged as a warning and reported as false, and a record
        /// without an Id is skipped without a call.
        /// </summary>
        private bool TryGetPopUrl(AddinRecord record, out string popUrl)
        {
            popUrl = null;

            try
            {
                if (record?.Id != null)
                {
                    popUrl = GetPopUrl(record);
                }
            }
            catch (Exception ex)
            {
                Logger.Warning("Failed to get pop url for record with id '" + record?.Id + "': " + ex.Message);
            }

            return popUrl != null;
        }

        private string GetPopUrl(AddinRecord addinRecord)
        {
            if (!(addinRecord is AddressBookRecord abr))
                throw new NotSupportedException("Cannot show " + addinRecord.GetType().Name);

            // Keeps the text after the first slash, so "buyer/42" gives "42". With no slash,
            // IndexOf returns -1 and the whole Id is kept.
            var id = abr.Id.Substring(abr.Id.IndexOf('/') + 1);

            // Chooses the page by the record type's Id. The buyer, potential buyer and potential
            // landlord addresses don't include the id, so they are the same for every record of
            // those types.
            return abr.Type.Id switch
            {
                "Buyer" or "PotentialBuyer" => "https://home.smelogin.co.uk/app.php/buyer/",
                "Contractor" => $"https://home.smelogin.co.uk/ContractorDetails.php?ID={id}",
                "PotentialLandlord" => "https://home.smelogin.co.uk/EnquiryTenant.php?ViewClosed=0",
                "Owner" => $"https://home.smelogin.co.uk/LandlordDetails.php?ID={id}&EnableReadOnly=1",
                "Tenant" => $"https://home.smelogin.co.uk/app.php/tenant/edit?id={id}",
                _ => throw new NotSupportedException("Cannot show " + addinRecord.GetType().Name),
            };
        }

        #endregion

        #region ICursorFeature

        /// <summary>
        /// The cursor only produces Added operations from a full listing.
        /// </summary>
        public bool SupportsDelta => false;

        public ICursor GetCursor(CursorParameters p) => p == null ? throw new ArgumentNullException(nameof(p)) : new SmeProfessionalCursor(this, p);
        #endregion
    }
}
