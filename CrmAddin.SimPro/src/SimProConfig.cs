/*
 * Builds the simPRO settings screen and moves values between its controls and stored settings.
 * LoadConfig fills the token, subdomain and entity controls from storage, fills the company list
 * in the background, and wires the token and subdomain boxes to refresh that list on change.
 * SaveConfig copies the control values back into the same settings object and writes it. Company
 * lookups go through the addin's client, which is rebuilt from the current token and subdomain
 * before each refresh triggered by an edit, and a semaphore makes refreshes run one after another.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.SimPro
{
    /// <summary>
    /// This class contains the code for adding configuration controls to the UI and for saving and loading configuration/cached
    /// data to and from permanent storage. The controls are laid out in the order they are added to the Controls collection in CreateControls.
    /// </summary>
    public class SimProConfig : CrmConfiguration
    {
        #region Controls
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private TextBox _AccessToken;
        private TextBox _Subdomain;
        private OptionList _Companies;
        private OptionList _enabledEntityNames;

        #endregion
        /// <summary>
        /// Last company list returned by the API; replaced on each successful refresh.
        /// </summary>
        private JArray companies;

        /// <summary>
        /// Ensures only one company refresh updates the list at a time.
        /// </summary>
        private readonly SemaphoreSlim _refreshLock = new SemaphoreSlim(1, 1);

        /// <inheritdoc />
        public override BaseControl[] Controls => this._controls.ToArray();

        /// <inheritdoc />

        public SimProConfig(SimProAddin addin) : base(addin)
        {
            // Runs before any settings are loaded, so the controls start with empty text and every
            // entity selected.
            CreateControls();
        }

        /// <inheritdoc />
        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // _currentSettings is assigned only in LoadConfig, so saving relies on LoadConfig
            // having run first.
            this._currentSettings.AccessToken = this._AccessToken.Value;
            this._currentSettings.Subdomain = this._Subdomain.Value;
            // No selection stores null; the failure placeholder, if selected, stores an empty
            // string.
            this._currentSettings.CompanyId = this._Companies.Value?.ToString();

            // Selected values that are not strings become null entries.
            this._currentSettings.EnabledRecordTypeNames = this._enabledEntityNames.SelectedValues
                .Select(v => v as string)
                .ToArray();

            return this._currentSettings.SaveTo(storage);
        }

        private SimProSettings _currentSettings;

        /// <inheritdoc />
        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            this._currentSettings = storage != null
                ? await SimProSettings.LoadAsync(storage).ConfigureAwait(false)
                : new SimProSettings();

            this._AccessToken.Value = this._currentSettings.AccessToken ?? "";
            this._Subdomain.Value = this._currentSettings.Subdomain ?? "";

            // When no names were saved, all supported types start selected.
            this._enabledEntityNames.SelectedValues = this._currentSettings.EnabledRecordTypeNames ?? SimProAddin.SupportedRecordTypeNames;

            var addin = this.Addin as SimProAddin;

            // Not awaited, so the screen is not held up by the network call; errors are logged
            // inside the task.
            _ = Task.Run(async () =>
            {
                if (!string.IsNullOrEmpty(this._currentSettings.AccessToken) && !string.IsNullOrEmpty(this._currentSettings.Subdomain))
                {
                    try
                    {
                        // An existing client is reused as is; one is built from the loaded
                        // settings only when the addin has none yet.
                        if (addin.Client == null)
                            addin.InitializeClient(this._currentSettings);

                        await RefreshCompaniesAsync().ConfigureAwait(true);

                        // Applied after the refresh, so the list already holds the fetched
                        // companies when the stored id is set.
                        if (this._currentSettings.CompanyId != "")
                        {
                            this._Companies.Value = Convert.ToString(this._currentSettings.CompanyId);
                        }

                        // Falls back to the first company when nothing ended up selected.
                        if (this._Companies.Value == null && this._Companies.Items.Count > 0)
                            this._Companies.SelectedIndices = new[] { 0 };
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex);
                    }
                }
            });

            // Handlers are attached after the initial values are set, so loading does not itself
            // start a second refresh.
            this._AccessToken.PropertyChanged += TryGetCompanies;
            this._Subdomain.PropertyChanged += TryGetCompanies;
        }

        /// <summary>
        /// async void because it is an event handler; every exception is caught here because none
        /// could reach a caller.
        /// </summary>
        private async void TryGetCompanies(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                var addin = Addin as SimProAddin;

                // Both fields must be filled before a lookup is tried.
                if (string.IsNullOrEmpty(this._AccessToken.Value) || string.IsNullOrEmpty(this._Subdomain.Value))
                    return;

                this._currentSettings.AccessToken = this._AccessToken.Value;
                this._currentSettings.Subdomain = this._Subdomain.Value;
                // Each edit rebuilds the addin's client from the typed credentials, before
                // anything is saved.
                addin.InitializeClient(this._currentSettings);
                await RefreshCompaniesAsync().ConfigureAwait(true);

                if (this._Companies.Value == null && this._Companies.Items.Count > 0)
                    this._Companies.SelectedIndices = new[] { 0 };
            }
            catch(Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        private async Task RefreshCompaniesAsync()
        {

            var addin = Addin as SimProAddin;

            // Serialises refreshes: a second refresh waits until the first has finished clearing
            // and filling the list.
            await this._refreshLock.WaitAsync().ConfigureAwait(false);
            try
            {

                this._Companies.Enabled = false;
                // Old entries are removed first, so after a failure the list holds only the
                // placeholder below.
                this._Companies.Items.Clear();

                var companies = await addin.Client.GetCompanies().ConfigureAwait(false);
                this.companies = companies;

                foreach (var company in this.companies)
                {
                    this._Companies.Items.Add(new OptionList.ListItem(
                        (string)company["ID"],
                        (string)company["Name"],
                        false,
                        this._Companies));
                }
            }
            catch(Exception ex)
            {
                Logger.Exception(ex);
                // Placeholder item with an empty value, shown in place of companies.
                this._Companies.Items.Add(new OptionList.ListItem(
                        "",
                        "Failed to get companies",
                        false,
                        this._Companies));
            }
            finally
            {
                this._Companies.Enabled = true;
                // Released in finally so that a failed refresh does not block later ones.
                this._refreshLock.Release();
            }
        }

        private void CreateControls()
        {
            var addin = Addin as SimProAddin;

            this._AccessToken = new TextBox
            {
                Label = "Access Token",
                Value = this._currentSettings?.AccessToken ?? ""
            };

            this._Subdomain = new TextBox
            {
                Label = "Subdomain",
                Value = this._currentSettings?.Subdomain ?? ""
            };

            // Starts empty and disabled until a refresh fills it.
            this._Companies = new OptionList(new string[] { })
            {
                Enabled = false,
                Label = "Company",
                ListType = OptionList.OptionListType.ComboBox
            };

            this._enabledEntityNames = new OptionList(SimProAddin.SupportedRecordTypeNames)
            {
                Label = "Entities",
                ListType = OptionList.OptionListType.Grid,
                SelectedValues = this._currentSettings?.EnabledRecordTypeNames ?? SimProAddin.SupportedRecordTypeNames
            };

            // Clearing first keeps the list to exactly these four controls if this ever runs
            // again.
            this._controls.Clear();
            this._controls.AddRange(new BaseControl[]
            {
                this._AccessToken,
                this._Subdomain,
                this._Companies,
                this._enabledEntityNames
            });
        }
    }
}
