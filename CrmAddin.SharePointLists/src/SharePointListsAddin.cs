/*
 * Connects the CRM add-in to one list through a Graph client authenticated with an MSAL public
 * client. Load must complete before the other members are used: it reads or defaults the settings
 * and upgrades them, builds the MSAL app and Graph client, and stores the list's web URL. It then
 * builds the single record type from the list's columns. GetActions offers show and edit actions
 * whose URLs come from GetPopUrl, and DoAction dispatches them by action name to ShowRecord, which
 * opens the URL in a browser. GetCursor hands out cursors and reports delta support.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.Common;
using CrmAddin.SharePointLists.Api;
using Microsoft.Identity.Client;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;
using LogLevel = Microsoft.Identity.Client.LogLevel;
using Logger = IXRIRIX.Common.Logging.Logger;

namespace CrmAddin.SharePointLists
{
    [CrmAddinDescription(Author = "XYZ", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = true)]
    public sealed class SharePointListsAddin : CrmAddinBase, IActionFeature, ICursorFeature
    {
        private const string AddinDescription = "Microsoft Lists";

        public override string Description => AddinDescription;

        internal SharePointListsSettings Settings { get; private set; }
        internal SharePointGraphClient Client { get; private set; }
        internal IPublicClientApplication MsalApp { get; private set; }

        public SharePointListsAddin(string id) : base(id)
        {
        }

        /// <summary>
        /// Image sets are shared across instances and keyed by record type name. GetOrAdd may run
        /// the factory more than once under contention, but only one result is kept.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages = new ConcurrentDictionary<string, ImageSet>();
        internal static ImageSet GetImage(string type)
        {
            return _cachedImages.GetOrAdd(type, key =>
            {
                // A type name "Item" looks up "SharePointListsItem". A missing or empty set falls
                // back to the add-in's own image.
                var result = ImageSet.FromResourcesOfCallingAssembly("SharePointLists" + key);
                if (result == null || !result.Images.Any())
                {
                    result = ImageSet.FromResourcesOfCallingAssembly(name: "SharePointListsAddin");
                }

                return result;
            });
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new SharePointListsConfig(this);
        }

        /// <summary>
        /// The order matters: the MSAL app needs the loaded settings (ClientId and the cache
        /// callbacks), the Graph client needs the MSAL app, and the record type needs the column
        /// list. Until Load sets _popUrl, GetPopUrl returns null.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(continueOnCapturedContext: false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            MsalApp = BuildMsalApp(Settings);
            Client = SharePointGraphClient.Create(this, MsalApp, Settings.LoginHint);

            ListMetadata list = await Client.GetListAsync(Settings.SiteId, Settings.ListId)
                .ConfigureAwait(false);
            _popUrl = list.WebUrl;

            GraphResponse<ColumnDefinition> columns = await Client.GetColumnsAsync(Settings.SiteId, Settings.ListId)
                .ConfigureAwait(false);

            RecordTypes = new[] {new SharePointListItem(this, columns.Value)};
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // Without storage, default settings are used instead of loading.
            Settings = storage == null ? new SharePointListsSettings() : await SharePointListsSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        internal static IPublicClientApplication BuildMsalApp(SharePointListsSettings settings)
        {
            // Sends redirects to localhost and logs verbosely with PII logging off. It routes each
            // message through LogMsalMessage instead of the platform's default logging.
            IPublicClientApplication client = PublicClientApplicationBuilder.Create(settings.ClientId)
                .WithRedirectUri("http://localhost")
                .WithLogging(LogMsalMessage, LogLevel.Verbose, enablePiiLogging: false,
                    enableDefaultPlatformLogging: false)
                .Build();
            // These hooks let the settings load the token cache before each access and persist it
            // afterwards.
            client.UserTokenCache.SetBeforeAccess(settings.DeserializeCache);
            client.UserTokenCache.SetAfterAccess(settings.SerializeCache);
            return client;
        }

        private static void LogMsalMessage(LogLevel logLevel, string message, bool pii)
        {
            // Always-level messages go to Debug. Any level not listed here is dropped.
            switch (logLevel)
            {
                case LogLevel.Verbose:
                    Logger.Trace(message);
                    break;
                case LogLevel.Error:
                    Logger.Error(message);
                    break;
                case LogLevel.Warning:
                    Logger.Warning(message);
                    break;
                case LogLevel.Info:
                    Logger.Info(message);
                    break;
                case LogLevel.Always:
                    Logger.Debug(message);
                    break;
            }
        }

        private async Task UpgradeSettingsAsync()
        {
            // Settings older than version 1 are bumped and saved once, so later loads skip this.
            if (Settings.Version < 1)
            {
                Logger.Info(message: "Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = 1;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }
        
        /// <summary>
        /// Returns an empty array for a null record, a non-address-book record, or a type that
        /// isn't a CrmRecordType. An action's URL can still be null when the record has no Id or
        /// Load has not run.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord record)
        {
            List<AddinAction> actions = new List<AddinAction>();
            if (record != null)
            {
                if (record is AddressBookRecord abr)
                {
                    if (!(abr.Type is CrmRecordType crmRecordType))
                    {
                        return actions.ToArray();
                    }

                    if (crmRecordType.SupportsShowRecord)
                    {
                        actions.Add(new AddinAction(record, action: "ShowRecord",
                            kind: AddinActionKind.Default, url: GetPopUrl(record, editMode: false))
                        {
                            DisplayText = "Show " + crmRecordType.Name,
                            ImageSet = GetImage(crmRecordType.Name)
                        });
                    }

                    if (crmRecordType.SupportsShowRecordInEditMode)
                    {
                        actions.Add(new AddinAction(record, action: "ShowRecordInEditMode",
                            kind: AddinActionKind.Default, url: GetPopUrl(record, editMode: true))
                        {
                            DisplayText = "Show " + crmRecordType.Name + " in edit mode",
                            ImageSet = GetImage(crmRecordType.Name)
                        });
                    }
                }
            }

            return actions.ToArray();
        }

        public Task DoAction(AddinAction addinAction)
        {
            // Matching is ordinal and case-sensitive. A null action, or a name that isn't one of
            // the two, reaches the NotImplementedException below.
            if ("ShowRecord".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinRecord: addinAction.Record);
            }

            if ("ShowRecordInEditMode".Equals(addinAction?.Action, StringComparison.Ordinal))
            {
                return ShowRecord(addinRecord: addinAction.Record, showInEditMode: true);
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws ArgumentNullException for a null record and NotSupportedException when no URL can
        /// be built.
        /// </summary>
        private Task ShowRecord(AddinRecord addinRecord, bool showInEditMode = false)
        {
            if (addinRecord == null)
            {
                throw new ArgumentNullException(paramName: nameof(addinRecord));
            }

            string popUrl = GetPopUrl(addinRecord, showInEditMode);

            if (popUrl == null)
            {
                throw new System.NotSupportedException($@"Cannot determine url to show {addinRecord.GetType().Name} record with id {addinRecord.Id}");
            }

            IXRIRIX.Common.Platform.Platform.Current.OpenUrlInBrowser(popUrl);
            return Task.CompletedTask;
        }

        private string _popUrl;

        /// <summary>
        /// Returns null without a record Id or a list web URL. For example, with web URL W and Id
        /// 42 in edit mode, the result is W with AddSuffix("/") applied, followed by
        /// "EditForm.aspx?ID=42&amp;env=WebViewList". View mode uses "DispForm" instead.
        /// </summary>
        private string GetPopUrl(AddinRecord addinRecord, bool editMode)
        {
            if (addinRecord?.Id == null || _popUrl == null)
            {
                return null;
            }

            return _popUrl.AddSuffix("/") + (editMode ? "Edit" : "Disp") +
                   $@"Form.aspx?ID={addinRecord.Id}&env=WebViewList";
        }

        public bool SupportsDelta => true;
        /// <summary>
        /// A null parameter set is rejected before the cursor is built.
        /// </summary>
        public ICursor GetCursor(CursorParameters p)
        {
            return new SharePointListsCursor(this, p ?? throw new ArgumentNullException(paramName: nameof(p)));
        }
    }
}
