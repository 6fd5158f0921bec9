/*
 * Exposes purchase and sales ledger records of an accounting application to the host through
 * search, cursor and action features. Load reads the settings, upgrades them, builds one record
 * type per enabled name, writes a per-user ODBC data source from the stored data path and driver,
 * and runs a test query through it. Search runs every record type's search at once, joins and
 * pages the results, and can resolve image fields. GetActions builds show and phone-activity
 * actions from the record type's flags, and DoAction sends the two show actions to ShowRecord,
 * which opens a customer or supplier dialog in the running desktop application and sets its
 * account number.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.Sage50Accounts.Api;
using Microsoft.Win32;
using SDOAPPLib;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Sage50Accounts
{
    [CrmAddinDescription(Author = "Addin Author", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = true, CanShowRecord = true)]
    public sealed class Sage50AccountsAddin : CrmAddinBase, IActionFeature, ICursorFeature, ISearchFeature
    {
        private const string AddinDescription = "Sage50Accounts";
        /// <summary>
        /// These plural names are the only ones Load turns into record types, and the configuration
        /// selects all of them when no stored list exists.
        /// </summary>
        internal static string[] SupportedRecordTypeNames { get; } = new[] { PurchaseLedgerRecordType.PluralName, SalesLedgerRecordType.PluralName };
        /// <summary>
        /// Static, so one cache is shared by every add-in instance and filled by GetImage.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();

        public override string Description => AddinDescription;
        internal Sage50AccountsSettings Settings { get; private set; }

        public Sage50AccountsAddin(string id) : base(id) { }

        public override ICrmConfiguration CreateConfiguration() => new Sage50AccountsConfig(this);

        /// <summary>
        /// Settings must be loaded before the upgrade, the record type list, the data source and
        /// the test, because each of them reads Settings.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            // Names match case-insensitively; an unknown name gives null, which the Where drops,
            // so it is ignored rather than failing.
            RecordTypes = Settings.EnabledRecordTypeNames.Select<string, CrmRecordType>(etn =>
            {
                if (etn.Equals(PurchaseLedgerRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    return new PurchaseLedgerRecordType(this);
                if (etn.Equals(SalesLedgerRecordType.PluralName, StringComparison.OrdinalIgnoreCase))
                    return new SalesLedgerRecordType(this);
                return null;
            }).Where(rt => rt != null);

            // Must come before Test, which connects by the data source name that CreateDsn writes.
            InitDSN();
            Test();
        }

        private void InitDSN()
        {
            CreateDsn(Settings.DataPath,Settings.Driver);
        }

        /// <summary>
        /// CreateSubKey opens the key if it exists or creates it, so each call overwrites the two
        /// values of the same data source; if a key cannot be obtained nothing is written and no
        /// error is raised.
        /// </summary>
        internal static void CreateDsn(string dataPath, string driverName)
        {
            using (var rk_ODBC = Registry.CurrentUser.CreateSubKey("software\\ODBC\\ODBC.INI"))
            {
                if (rk_ODBC != null)
                {
                    using (var myDSN = rk_ODBC.CreateSubKey("Addins.Sage50"))
                    {
                        if (myDSN != null)
                        {
                            myDSN.SetValue("DataPathname", dataPath);
                            myDSN.SetValue("Driver", driverName);
                        }
                    }
                }
            }
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                Settings = new Sage50AccountsSettings();
                return;
            }
            Settings = await Sage50AccountsSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        /// <summary>
        /// Only settings with a version below 1 are touched: the version is set to 1 and saved; at
        /// 1 or above this does nothing.
        /// </summary>
        private async Task UpgradeSettingsAsync()
        {
            if (1 > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");

                Settings.Version = 1;

                await Settings.Save().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Opens the data source with the stored username and password and counts PURCHASE_LEDGER
        /// rows as a connection check. Every failure is logged and swallowed, so a bad path, driver
        /// or login never makes Load fail.
        /// </summary>
        public void Test()
        {
            try
            {

                var csb = new System.Data.Odbc.OdbcConnectionStringBuilder { Dsn = "Addins.Sage50" };
                csb["Uid"] = Settings.Username;
                csb["Pwd"] = Settings.Password;
                var cs = csb.ConnectionString;
                using (var cn = new System.Data.Odbc.OdbcConnection(cs))
                {
                    cn.Open();
                    using (var cmd = new System.Data.Odbc.OdbcCommand("SELECT Count(ACCOUNT_REF) FROM PURCHASE_LEDGER", cn))
                    {
                        Logger.Trace(string.Format("Test succeeded! {0} companies in purchase ledger.", cmd.ExecuteScalar()));
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Error("Failed to connect to Sage 50. Exception: " + ex.ToString());
            }
        }

        public override Task Unload() => Task.CompletedTask;

        /// <summary>
        /// Image fields may hold a pending Task&lt;RawImage&gt;; each is awaited in turn and
        /// replaced by the finished image, while fields holding anything else are left as they are.
        /// </summary>
        internal static async Task AwaitPhotosAsync(AddressBookRecord abr)
        {
            foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
            {
                if (field.Value is Task<RawImage> img)
                {
                    var pic = await img.ConfigureAwait(false);
                    field.Value = pic;
                }
            }
        }

        /// <summary>
        /// A null parameter set gives an empty array. Otherwise every record type is searched
        /// concurrently and paging applies to the joined results: with two types returning 30 and
        /// 20 records, Offset 40 and Count 10 skip the first type and the first 10 of the second,
        /// returning its records 11 to 20.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            if (searchParameters == null)
                return Array.Empty<AddressBookRecord>();

            var recordSets = await Task.WhenAll(
                RecordTypes.Select(rt => (rt as CrmRecordType).SearchAsync(searchParameters))
                ).ConfigureAwait(false);
            // The query is deferred, but its source is the finished result arrays, so both the
            // photo pass and ToArray walk the same record objects and the images set below appear
            // in the returned array.
            var records = recordSets.SelectMany(rec => rec).Skip(searchParameters.Offset)
                .Take(searchParameters.Count);

            if (searchParameters.WithPictures)
            {
                await Task.WhenAll(records.Select(abr =>
                {
                    try{return AwaitPhotosAsync(abr);}
                    catch(Exception ex) { Logger.Exception(ex); return Task.CompletedTask; }
                })).ConfigureAwait(false);
            }
            return records.ToArray();
        }

        /// <summary>
        /// Actions are offered only for an AddressBookRecord whose Type is a CrmRecordType; a null
        /// or other record gives an empty array. Each Supports flag adds one action: show actions
        /// use the record type's image and phone actions the "Call" image.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            List<AddinAction> actions = new List<AddinAction>();
            if (record != null)
            {
                if (record is AddressBookRecord abr)
                {
                    if (!(abr.Type as CrmRecordType is CrmRecordType rt))
                    {
                        return actions.ToArray();
                    }

                    if (rt.SupportsShowRecord)
                        actions.Add(new AddinAction(record, nameof(ShowRecord), AddinActionKind.Default, null)
                        {
                            DisplayText = "Show " + rt.Name,
                            ImageSet = GetImage(rt.Name),
                        });

                    if (rt.SupportsShowRecordInEditMode)
                        actions.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default, null)
                        {
                            DisplayText = "Show " + rt.Name + " in edit mode",
                            ImageSet = GetImage(rt.Name),
                        });

                    if (rt.SupportsCreatePhoneActivity)
                        actions.Add(new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null)
                        {
                            DisplayText = "Create phone activity", ImageSet = GetImage("Call")
                        });
                    if (rt.SupportsCreatePhoneActivityAndShow)
                        actions.Add(new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, null)
                        {
                            DisplayText = "Create and show phone activity", ImageSet = GetImage("Call")
                        });
                    if (rt.SupportsCreatePhoneActivityAndEdit)
                        actions.Add(new AddinAction(record, "CreatePhoneActivityAndEdit", AddinActionKind.CallAction, null)
                        {
                            DisplayText = "Create and edit phone activity", ImageSet = GetImage("Call")
                        });
                }
            }
            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Only the two show-record actions are handled here, the only ones offered above. Every
            // other action name and a null action throw NotSupportedException.
            if (nameof(ShowRecord).Equals(addinAction?.Action, StringComparison.Ordinal))
                return ShowRecord(addinAction.Record);            
            if ("ShowRecordInEditMode".Equals(addinAction?.Action, StringComparison.Ordinal))
                return ShowRecord(addinAction.Record, true);

            throw new NotSupportedException();
        }

        /// <summary>
        /// The record id is split at its first '/' into a type part and an account number; for
        /// example "P/ABC01" gives type "P" and account "ABC01", which opens the supplier dialog.
        /// An id without '/' or with an empty type part throws inside the try and is only logged,
        /// so apart from a null record the method always returns a completed task.
        /// </summary>
        private Task ShowRecord(AddinRecord addinRecord, bool showInEditMode = false)
        {
            if (addinRecord == null) throw new ArgumentNullException(nameof(addinRecord));
            string recId = addinRecord.Id;
            // Holds the stage reached, so the logged error names where the pop failed.
            string step = "";

            try
            {
                step = "enumerating SBDDesktop processes";
                // Only the first matching process is brought forward; when none is running the
                // method goes on, and a null dialog further down reports it.
                Process[] processes = Process.GetProcessesByName("SBDDesktop");
                if (processes.Length > 0)
                {
                    step = "bringing to front";
                    IXRIRIX.Common.Windows.Native.Window wnd = new IXRIRIX.Common.Windows.Native.Window(processes[0].MainWindowHandle);
                    wnd.BringToFront();
                }

                step = "splitting id";
                string recordType = recId.Substring(0, recId.IndexOf('/')).ToUpperInvariant();
                string recordId = recId.Substring(recId.IndexOf('/') + 1);
                Dialog dialog = null;

                step = "creating dialog";
                // Only the first character of the upper-cased type decides: 'P' or '0' opens a
                // supplier, and 'S', '1' and every other character open a customer.
                switch(recordType[0])
                {
                    case 'S': // SALES
                    case '1':
                    default:
                        step = "creating Customer";
                        var customer = new Customer();
                        step = "showing Customer";
                        dialog = customer.Show(customer.Record);
                        break;

                    case 'P': // PURCHASE
                    case '0':                        
                        step = "creating Supplier";
                        var supplier = new Supplier();
                        step = "showing Supplier";
                        dialog = supplier.Show(supplier.Record);
                        break;
                }

                if (dialog == null)
                {
                    step = "checking dialog";
                    // Thrown inside the try, so it reaches the catch below and is logged, not
                    // passed to the caller.
                    throw new UserFriendlyException("Sage 50 Accounts does not appear to be running.");
                }

                step = "setting dialog AccountNo";
                // Puts the account number into the dialog's account field so the dialog shows that
                // account.
                dialog.Controls.Item(dialog.Controls.AccountNo).Text = recordId;
            }
            catch (Exception ex)
            {
                Logger.Error($"Pop failed when {step}. Exception: {ex}");
            }

            return Task.CompletedTask;
        }

        public bool SupportsDelta => false;

        public ICursor GetCursor(CursorParameters p) => new Sage50AccountsCursor(this, p ?? throw new ArgumentNullException(nameof(p)));

        /// <summary>
        /// The first call for a type looks for a resource named after the description plus the type
        /// and falls back to the add-in's own resource when that gives no images; the result,
        /// fallback included, is cached per type. Under concurrent first calls the factory may run
        /// more than once, but only one value is stored.
        /// </summary>
        internal static ImageSet GetImage(string type) => _cachedImages.GetOrAdd(type, key =>
        {
            var imageSet = ImageSet.FromResourcesOfCallingAssembly(AddinDescription + key);
            if (imageSet?.Images?.Any() != true)
                imageSet = ImageSet.FromResourcesOfCallingAssembly(nameof(Sage50AccountsAddin));
            return imageSet;
        });
    }
}
