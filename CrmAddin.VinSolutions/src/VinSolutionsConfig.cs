/*
 * Builds and drives the add-in's VinSolutions settings screen. The constructor creates the
 * controls and shows the client id, secret and API key fields only when branding supplies no
 * client id. LoadConfig then reads VinSolutionsSettings from storage into those controls and
 * starts a background connection. Connecting rebuilds the OAuth refresh client and the REST
 * client, loads the dealer list, matches the entered dealer id and fills the users list.
 * SaveConfig copies control values back into the shared _currentSettings object and writes it to
 * storage, while token refreshes save themselves as they arrive.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Branding;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensions;
using System.Globalization;
using System.Threading;
using CrmAddin.VinSolutions.Api;
namespace CrmAddin.VinSolutions
{

    /// <summary>
    /// Holds a single VinSolutionsSettings instance in _currentSettings that every handler reads
    /// and writes; it is null until LoadConfig runs.
    /// </summary>
    public class VinSolutionsConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        /// <summary>
        /// Set in CreateControls when branding has no client id; it decides whether API credentials
        /// come from the text boxes or from branding.
        /// </summary>
        private bool ShowApiConfig;
        private TextBox _ClientId;
        private TextBox _Secret;
        private TextBox _SandboxContactApi;
        private TextBox _SandboxCallApi;
        private TextBox _ProductionContactApi;
        private TextBox _ProductionCallApi;
        private TextBox _ProviderName;
        private Button _ConnectApi;
        private Tip _resellerName;
        private TextBox _DealerId;
        private TextBox _DDI;
        private Button _verifyDealer;
        private OptionList _users;
        private OptionButton _Sandbox;
        private Tip _StatusTip;
        private Tip _DealerInfoTip;

        /// <summary>
        /// Replaced on every connect; _tokens keeps the latest token set so the next client is
        /// created with it.
        /// </summary>
        private OAuthClient _refreshFlowClient;
        private OAuthResult _tokens;


        private OptionList _enabledEntityNames;
        Api.VinSolutionsRestClient restClient;
        VinSolutionsSettings _currentSettings;
        /// <summary>
        /// Raw JSON from the API; null until the first successful fetch, and VerifyDealer treats
        /// null as nothing to check.
        /// </summary>
        JArray dealers;
        JArray users;

        CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Gets the controls for the VinSolutions Config screen.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        /// <summary>
        /// Initializes a new instance of the <see cref="VinSolutionsConfig"/> class.
        /// </summary>
        public VinSolutionsConfig(VinSolutionsAddin addin) : base(addin)
        {

            CreateControls();

        }
        /// <summary>
        /// Pulls credentials either from branding or from the API text boxes; it must run before a
        /// client is built so that the client sees the current keys.
        /// </summary>
        void SetApiSettings()
        {
            if (!ShowApiConfig)
            {
                _currentSettings.TryGetSettingsFromBranding();
                return;
            }
            _currentSettings.ClientId = _ClientId.Value;
            _currentSettings.Secret = _Secret.Value;
            _currentSettings.SandboxContactApiKey = _SandboxContactApi.Value;
            _currentSettings.SandboxCallApiKey = _SandboxCallApi.Value;
            _currentSettings.ProductionContactApiKey = _ProductionContactApi.Value;
            _currentSettings.ProductionCallApiKey = _ProductionCallApi.Value;
            _currentSettings.ProviderName = _ProviderName.Value;
        }

        /// <inheritdoc />
        public override Task SaveConfig(IKeyValueStorage storage)
        {
            SetApiSettings();
            _currentSettings.Token = _tokens?.Json?.ToString();
            _currentSettings.DealerId = _DealerId.Value;
            _currentSettings.UserId = Convert.ToString(_users.Value, CultureInfo.InvariantCulture);
            
            // Keeps only digits, so '555-010-2000' is stored as '5550102000'; a null box stores an
            // empty string.
            if (_DDI.Value != null)
            {
                _currentSettings.DDI = string.Join(string.Empty, _DDI.Value.Where(w => char.IsDigit(w)));

            }
            else
            {
                _currentSettings.DDI = "";
            }
            // The checkbox means sandbox, so its value is inverted: checked saves IsProduction as
            // false.
            _currentSettings.IsProduction = !_Sandbox.Selected;
            // Non-string selections become null entries through the as cast.
            _currentSettings.EnabledEntityTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
                
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            var addin = (VinSolutionsAddin)Addin;
            // Without storage the defaults are used: production mode and all supported entity
            // types.
            _currentSettings = storage == null ? new VinSolutionsSettings() : await VinSolutionsSettings.LoadAsync(storage).ConfigureAwait(false);

            if (ShowApiConfig) 
            {
                _ClientId.Value = _currentSettings.ClientId;
                _Secret.Value = _currentSettings.Secret;
                _SandboxContactApi.Value = _currentSettings.SandboxContactApiKey;
                _SandboxCallApi.Value = _currentSettings.SandboxCallApiKey;
                _ProductionContactApi.Value = _currentSettings.ProductionContactApiKey;
                _ProductionCallApi.Value = _currentSettings.ProductionCallApiKey;
                _ProviderName.Value = _currentSettings.ProviderName;
            }
            _DealerId.Value = Convert.ToString(_currentSettings.DealerId, CultureInfo.InvariantCulture);
            _DDI.Value = Convert.ToString(_currentSettings?.DDI, CultureInfo.InvariantCulture);
            _Sandbox.Selected = !_currentSettings.IsProduction;
            // A null saved list means every supported entity type is selected.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledEntityTypeNames ?? VinSolutionsAddin.SupportedEntityTypes.Select(et => et.PluralName).ToArray();

            // Rebuilds the token object from the saved JSON so the refresh client created on
            // connect receives it.
            if (!string.IsNullOrEmpty(_currentSettings.Token))
            {
                _tokens = new OAuthResult(null, JObject.Parse(_currentSettings.Token));
            }
            cancellationTokenSource = new CancellationTokenSource();

            // Not awaited, so LoadConfig returns before dealers and users load; the status tip
            // reads 'Please wait...' until RefreshDelearsAsync replaces it.
            Task.Run(async () => {
                await ConnectApi().ConfigureAwait(false);
            });
            // Switching environments changes the API base and keys the settings return, so the
            // connection is rebuilt.
            _Sandbox.PropertyChanged += async (sender, e) =>
            {
                _currentSettings.IsProduction = !_Sandbox.Selected;
                await ConnectApi().ConfigureAwait(false);
            };
        }
        /// <summary>
        /// Runs in a fixed order: settings, then the refresh and REST clients, then dealers, then
        /// the dealer check (which loads users), and finally the saved user selection. Always
        /// returns true; failures show only in the status tips.
        /// </summary>
        async Task<bool> ConnectApi()
        {
            SetApiSettings();
            CreateRefreshFlowClient(_currentSettings.ClientId, _currentSettings.Secret);
            restClient = new VinSolutionsRestClient(_refreshFlowClient, _currentSettings);
            await RefreshDelearsAsync().ConfigureAwait(true);
            await VerifyDealer().ConfigureAwait(true);
            // Restores the saved user after the list has been refilled; a null UserId also passes
            // this check.
            if(_currentSettings.UserId != "")
            {
                _users.Value = Convert.ToString(_currentSettings.UserId, CultureInfo.InvariantCulture);
            }
            return true;
        }
        /// <summary>
        /// Creates the controls for the Config screen.
        /// </summary>
        private void CreateControls()
        {
            var addin = (VinSolutionsAddin)Addin;
            // Branding values decide the layout: a non-empty client id hides every API credential
            // field.
            var clientId = Branding.Current.TryGetStringOrDefault("CrmVinSolutionsClientId", string.Empty);
            var resellerName = Branding.Current.TryGetStringOrDefault("CrmVinSolutionsResellerName", null);
            if (string.IsNullOrEmpty(clientId))
            {
                ShowApiConfig = true;
                // At construction _currentSettings is still null, so these initial values come
                // through null-conditional access; LoadConfig sets the real values later.
                _ClientId = new TextBox
                {
                    Label = "Client Id",
                    Value = Convert.ToString(_currentSettings?.ClientId, CultureInfo.InvariantCulture)
                };
                _Secret = new TextBox
                {
                    Label = "Secret",
                    Value = Convert.ToString(_currentSettings?.Secret, CultureInfo.InvariantCulture),
                    IsPassword = true
                };
                _SandboxContactApi = new TextBox
                {
                    Label = "Sandbox Contact Api Key",
                    Value = Convert.ToString(_currentSettings?.SandboxContactApiKey, CultureInfo.InvariantCulture),
                    IsPassword = true
                };
                _SandboxCallApi = new TextBox
                {
                    Label = "Sandbox Call Api Key",
                    Value = Convert.ToString(_currentSettings?.SandboxCallApiKey, CultureInfo.InvariantCulture),
                    IsPassword = true
                };
                _ProductionContactApi = new TextBox
                {
                    Label = "Production Contact Api Key",
                    Value = Convert.ToString(_currentSettings?.ProductionContactApiKey, CultureInfo.InvariantCulture),
                    IsPassword = true
                };
                _ProductionCallApi = new TextBox
                {
                    Label = "Production Call Api Key",
                    Value = Convert.ToString(_currentSettings?.ProductionCallApiKey, CultureInfo.InvariantCulture),
                    IsPassword = true
                };
                _ProviderName = new TextBox
                {
                    Label = "Provider Name (for call activities)",
                    Value = Convert.ToString(_currentSettings?.ProviderName, CultureInfo.InvariantCulture)
                };
                _ConnectApi = new Button
                {
                    Enabled = true,
                    Label = "Connect Api"
                };
                // Lets the user rerun the full connect sequence after editing credentials.
                _ConnectApi.Clicked += async (sender, e) => { await ConnectApi().ConfigureAwait(false); };

            }
           
            _resellerName = new Tip
            {
                Value = resellerName ?? "No reseller name set in branding."
            };
            _StatusTip = new Tip
            {
                Value = "Please wait..."
            };
            _DealerInfoTip = new Tip
            {
                Value = string.Empty
            };
            _DealerId = new TextBox
            {
                Label = "Dealer Id",
                Value = Convert.ToString(_currentSettings?.DealerId, CultureInfo.InvariantCulture) ?? string.Empty
            };
            // Starts disabled and is enabled once a dealer list has been fetched.
            _verifyDealer = new Button
            {
                Enabled = false,
                Label = "Verify Dealer Id"
            };
            _enabledEntityNames = new OptionList(VinSolutionsAddin.SupportedEntityTypes.Select(et => et.PluralName))
            {
                Label = "Entities",
                ListType = OptionList.OptionListType.Grid
            };
            _DDI = new TextBox
            {
                Label = "DDI",
                Value = Convert.ToString(_currentSettings?.DDI, CultureInfo.InvariantCulture)
            };
            // Checks the raw text length with separators included: '555-010-2000' has 12
            // characters and shows the warning, even though SaveConfig later strips it to 10
            // digits.
            _DDI.PropertyChanged += (sender, e) =>
            {
                if (!string.IsNullOrEmpty(_DDI.Value) && _DDI.Value.Length != 10)
                {
                    _StatusTip.Value = "Please enter a valid US 10 digit number, digits only.";
                }
            };
            _Sandbox = new OptionButton
            {
                Type = OptionButton.OptionButtonType.CheckBox,
                Label = "Sandbox Environment"
            };

            _enabledEntityNames.SelectedValues =
                    _currentSettings?.EnabledEntityTypeNames ?? VinSolutionsAddin.SupportedEntityTypes.Select(et => et.PluralName).ToArray();

            // Filled by RefreshUsersAsync once a dealer id matches, and enabled at the end of that
            // call.
            _users = new OptionList(Enumerable.Empty<string>())
            {
                Enabled = false,
                Label = "Users",
                ListType = OptionList.OptionListType.ComboBox
            };
            _verifyDealer.Clicked += async (sender, e) =>
            {
                await VerifyDealer().ConfigureAwait(false);
            };
            // Controls exposes this list in this order; the API fields sit between the reseller
            // tip and the status tip only when they are shown.
            _controls.Clear();
            _controls.Add(_resellerName);
           
            if (ShowApiConfig) 
            {
                _controls.AddRange(new BaseControl[] { _ClientId, _Secret, _SandboxContactApi, _SandboxCallApi, _ProductionContactApi, _ProductionCallApi, _ProviderName, _ConnectApi });
            }
            _controls.AddRange(new BaseControl[] { _StatusTip, _enabledEntityNames, _DealerId, _verifyDealer, _DealerInfoTip, _users, _DDI, _Sandbox });
        }

        /// <summary>
        /// Verifies that the DealerId entered by the user is in the DealerID list.
        /// </summary>
        async Task VerifyDealer()
        {
            // Returns quietly when no id is entered or no dealer list has loaded yet, leaving the
            // tips unchanged.
            if (_DealerId.Value == null || dealers == null)
            {
                return;
            }
            // Compares the dealer id as a string, so '0042' does not match '42'.
            var currentDealer = dealers.FirstOrDefault(x => (string)x["DealerId"] == _DealerId.Value);
            if (currentDealer != null)
            {
                _DealerInfoTip.Value = (string)currentDealer["Name"];
                // Users are fetched only for a known dealer; an unknown id leaves the previous
                // user list in place.
                await RefreshUsersAsync().ConfigureAwait(true);
                if (_currentSettings.UserId != "")
                {
                    _users.Value = Convert.ToString(_currentSettings.UserId, CultureInfo.InvariantCulture);
                }
            }
            else
            {
                _DealerInfoTip.Value = "Unknown Dealer Id";
            }

        }
        /// <summary>
        /// Returns a list of dealers. 
        /// </summary>
        async System.Threading.Tasks.Task RefreshDelearsAsync()
        {
             // Any failure leaves dealers as it was, which is null on the first attempt, so
             // VerifyDealer then does nothing.
             try
            {
                dealers = await restClient.GetDealers().ConfigureAwait(false);
                // Enabled once a list exists, even when the dealer id box is empty.
                _verifyDealer.Enabled = true;
                if (string.IsNullOrEmpty(_DealerId.Value))
                {
                    _StatusTip.Value = "Please enter a dealer id";
                    return;
                }
                _StatusTip.Value = "Connected";

            }
            catch (Exception)
            {
                _StatusTip.Value = "Failed to get dealer list";
            }

        }
        /// <summary>
        /// Returns a list of users.
        /// </summary>
        async System.Threading.Tasks.Task RefreshUsersAsync()
        {
            try
            {
                _users.Enabled = false;
                _users.Items.Clear();

                // A non-numeric id makes Convert.ToInt32 throw, and the catch then adds a single
                // failure entry to the emptied list.
                if (_DealerId.Value != null)
                {
                    var dealerId = Convert.ToInt32(_DealerId.Value, CultureInfo.InvariantCulture);
                    users = await restClient.GetUsers(dealerId).ConfigureAwait(false);
                    foreach (var item in users)
                    {
                        // Each entry is built from the UserId and FullName fields of a user
                        // record.
                        _users.Items.Add(new OptionList.ListItem((string)item["UserId"], (string)item["FullName"], false, _users));
                    }
                }
                
            }
            catch (Exception)
            {
                _users.Items.Add(new OptionList.ListItem("Failed to get users", "", false, _users));
            }
            finally
            {
                // Runs on success and on failure alike, so the list is never left disabled after a
                // fetch.
                _users.Enabled = true;
            }

        }
        /// <summary>
        /// Creates the refresh authorization flow client.
        /// </summary>
        /// <param name="clientId">The client id from the loaded CRM settings.</param>
        /// <param name="secret">The secret from the loaded CRM settings.</param>
        private void CreateRefreshFlowClient(string clientId, string secret)
        {
            // Each connect builds a new client, so the previous one is disposed first.
            _refreshFlowClient?.Dispose();
            _refreshFlowClient = (Addin as VinSolutionsAddin).CreateRefreshClient(clientId, secret, _tokens);
            // Keeps _tokens and the settings in step with every refresh. The save is skipped when
            // the settings did not come from storage, because Save would throw with no storage
            // set.
            _refreshFlowClient.TokensChanged += (sender, e) =>
            {
                _tokens = _refreshFlowClient.Tokens;
                _currentSettings.Token = _tokens.Json?.ToString();
                if (_currentSettings.Storage!=null)
                {
                    _currentSettings.Save();
                }
            };
        }
        /// <summary>
        /// Reports authorization state from the held tokens. Missing JSON or an empty access token
        /// shows 'Not authorized'; otherwise the tokens go to the refresh client and the REST
        /// client is rebuilt, and any exception is logged.
        /// </summary>
        async Task  CheckToken() 
        {
            if(string.IsNullOrEmpty(_tokens?.Json?.ToString()) )
            {
                _StatusTip.Value = "Not authorized";
                return;
            }
            try
            {
                 if (string.IsNullOrEmpty(_tokens.AccessToken))
                {
                    _StatusTip.Value = "Not authorized";
                    return;
                }
                _refreshFlowClient.Tokens = _tokens;
                _StatusTip.Value = "Authorised Successfully";
                restClient = new VinSolutionsRestClient(_refreshFlowClient, _currentSettings);
            }
            catch(Exception e) 
            {

                Logger.Exception(e);
                _StatusTip.Value = "Not authorized";
            }
        }
    }
}
