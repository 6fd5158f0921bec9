/*
 * Builds the Business Central connection settings screen and moves values between its controls, a
 * shared settings object and key-value storage. The screen offers an online option (OAuth or MSAL)
 * or an on-premises option with credentials, plus tenant and company combo boxes and an entity
 * grid. The constructor builds the controls, and LoadConfig must run next because every other path
 * reads _currentSettings. LoadConfig fills the controls and, depending on the auth mode, loads
 * tenants and companies or checks authorization in the background. SaveConfig copies control
 * values back into _currentSettings and writes them. InitClient also copies the credential fields
 * into _currentSettings before each API call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Exceptions;
using CrmAddin.BusinessCentral.Api;
using Button = IXRIRIX.Common.CrmAddin.Button;
using TextBox = IXRIRIX.Common.CrmAddin.TextBox;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.BusinessCentral
{
    public class BusinessCentralConfig : CrmConfiguration
    {
        /// <summary>
        /// Flat list in display order, exposed through Controls and filled by CreateControls.
        /// </summary>
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private OptionButton _authTypeCloud;
        private OptionButton _authTypeOnPremise;
        private IXRIRIX.Common.CrmAddin.TextBox _username;
        private IXRIRIX.Common.CrmAddin.TextBox _accessKey;
        private IXRIRIX.Common.CrmAddin.TextBox _onPremiseBaseUrl;
        private IXRIRIX.Common.CrmAddin.TextBox _onPremiseBaseApiUrl;
        private Button _authorize;
        private Button _cancelAuth;
        private Tip _authState;
        private IXRIRIX.Common.CrmAddin.TextBox _OnlinePopUrl;
        private Button _listTenants;
        private OptionList _tenants;
        private OptionList _companies;
        private OptionList _enabledEntityNames;
        /// <summary>
        /// Exists only while Authorize_Clicked is running, so CancelAuth_Clicked can stop the
        /// authorization in progress.
        /// </summary>
        private CancellationTokenSource _authCanceller;
        private OAuthClient _oauth;
        /// <summary>
        /// Shared settings object, null until LoadConfig runs; InitClient, SaveConfig and the
        /// populate methods all write into it.
        /// </summary>
        private BusinessCentralSettings _currentSettings;
        private BusinessCentralClient _client;
        /// <summary>
        /// Set by PopulateTenants when the tenant request fails with an HTTP error, and read by
        /// GetOAuthStateAsync to build the status text.
        /// </summary>
        private string _tenantsError;

        /// <summary>
        /// Returns a new array on each read, so callers cannot change the internal list.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.OnPremiseAuth = _authTypeOnPremise.Selected;
            _currentSettings.Username = _username.Value;
            _currentSettings.AccessKey = _accessKey.Value;
            _currentSettings.OnPremiseBaseUrl = _onPremiseBaseUrl.Value;
            _currentSettings.OnPremiseBaseApiUrl = _onPremiseBaseApiUrl.Value;
            // The null-conditional chain stores null when there is no OAuth client or it holds no
            // tokens.
            _currentSettings.OAuthTokens = _oauth?.Tokens?.Json?.ToString();
            _currentSettings.CompanyId = (string)_companies.Value;
            // The record links name the company by its name.
            _currentSettings.CompanyName = _companies.Text;
            // The tenant item's Value is the aadTenantId that PopulateTenants read.
            _currentSettings.TenantGuid = (string)_tenants.Value;

            // Only a null App URL falls back to the default host; an empty string is saved as it
            // is.
            _currentSettings.OnlinePopUrl = _OnlinePopUrl.Value == null ?"https://businesscentral.dynamics.com": _OnlinePopUrl.Value;
            // The environment name is the highlighted tenant's label; with no tenant chosen it is
            // stored as an empty string rather than null.
            if (_tenants.Value != null)
                _currentSettings.EnvironmentName = _tenants.HighlightedItem.Label;
            else
                _currentSettings.EnvironmentName = "";

            // The as cast turns any non-string value into a null entry.
            _currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();

            return _currentSettings.SaveTo(storage);
        }

        /// <summary>
        /// A null storage gives default settings, which then flow through the same control setup as
        /// loaded ones.
        /// </summary>
        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                _currentSettings = new BusinessCentralSettings();
            }
            else
            {
                _currentSettings = await BusinessCentralSettings.LoadAsync(storage).ConfigureAwait(false);
            }

            _authTypeOnPremise.Selected = _currentSettings.OnPremiseAuth;
            // Enables only the controls under the selected radio option, so the other mode's
            // fields stay greyed out.
            _authTypeOnPremise.SubordinateControls.ForEach(x => x.Enabled = _currentSettings.OnPremiseAuth);
            
            _authTypeCloud.Selected = !_currentSettings.OnPremiseAuth;
            _authTypeCloud.SubordinateControls.ForEach(x => x.Enabled = !_currentSettings.OnPremiseAuth);
            _username.Value = _currentSettings.Username;
            _accessKey.Value = _currentSettings.AccessKey;
            _onPremiseBaseUrl.Value = _currentSettings.OnPremiseBaseUrl;
            _onPremiseBaseApiUrl.Value = _currentSettings.OnPremiseBaseApiUrl;
            _OnlinePopUrl.Value = _currentSettings.OnlinePopUrl == null ? "https://businesscentral.dynamics.com" : _currentSettings.OnlinePopUrl;
            // A null saved list means every supported record type is enabled.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? BusinessCentralAddin.SupportedRecordTypeNames;

            if (_authTypeOnPremise.Selected)
            {
                // On-premises lists are fetched only when URL, username and access key are all
                // set; otherwise tenants and companies stay empty.
                if (!String.IsNullOrEmpty(_currentSettings.OnPremiseBaseUrl) && !String.IsNullOrEmpty(_currentSettings.Username) && !String.IsNullOrEmpty(_currentSettings.AccessKey))
                {
                    await PopulateTenants().ConfigureAwait(false);
                }
            }
            else
            {
                // The non-MSAL path can only check authorization when stored OAuth tokens exist.
                if (!_currentSettings.MSALAuth)
                {
                    if (!string.IsNullOrEmpty(_currentSettings.OAuthTokens))
                    {
                        InitOAuthClient();
                        // Runs without being awaited, so LoadConfig returns before the tenant
                        // fetch finishes and the status text updates later; GetOAuthStateAsync
                        // catches its own exceptions.
                        Task.Run(async () => _authState.Value = await GetOAuthStateAsync().ConfigureAwait(true));
                    }
                    else
                    {
                        _authState.Value = "Not authorized";
                    }
                }
                else
                {
                    // In MSAL mode, TestAuthAsync sends a tenant request in the background and
                    // sets the status to authorized only if that request succeeds.
                    if (_currentSettings.MSALOAuthTokens != null)
                    {
                        //call the MSAL server

                        Task.Run(async () => { await TestAuthAsync().ConfigureAwait(false); });
                    }
                    else
                    {
                        _authState.Value = "Not authorized";
                    }
                }
            }
        }

        /// <summary>
        /// Runs from the constructor, before LoadConfig, so _currentSettings is still null here and
        /// the entity selection uses the null-conditional fallback.
        /// </summary>
        private void CreateControls()
        {
            BusinessCentralAddin addin = (BusinessCentralAddin)this.Addin;
            _authorize = new Button { Label = "Authorize..." };
            _authorize.Clicked += Authorize_Clicked;
            _cancelAuth = new Button { Label = "Cancel", Visible = false };
            _cancelAuth.Clicked += CancelAuth_Clicked;
            _authState = new Tip { Value = "Not authorized" };
            _OnlinePopUrl = new IXRIRIX.Common.CrmAddin.TextBox { Label = "App URL", Value = "https://businesscentral.dynamics.com" };

            _authTypeCloud = new OptionButton
            {
                Type = OptionButton.OptionButtonType.Radio,
                Label = "Online",
                Selected = true,
                SubordinateControls = new BaseControl[]
                {
                    _authorize,
                    _cancelAuth,
                    _authState,
                    _OnlinePopUrl
                }
            };

            _username = new TextBox { Label = "Username" };
            _accessKey = new TextBox { Label = "Access key / password", IsPassword = true };
            _onPremiseBaseUrl = new IXRIRIX.Common.CrmAddin.TextBox { Label = "App URL" };
            _onPremiseBaseApiUrl = new IXRIRIX.Common.CrmAddin.TextBox { Label = "API URL" };

            _authTypeOnPremise = new OptionButton
            {
                Type = OptionButton.OptionButtonType.Radio,
                Label = "On-premises (network credentials)",
                Selected = false,
                SubordinateControls = new IXRIRIX.Common.CrmAddin.TextBox[]
                {
                    _username,
                    _accessKey,
                    _onPremiseBaseUrl,
                    _onPremiseBaseApiUrl
                }
            };

            _listTenants = new Button { Label = "List tenants" };
            // The list is rebuilt from the current field values, because PopulateTenants goes
            // through InitClient.
            _listTenants.Clicked += async (sender, e) => await PopulateTenants().ConfigureAwait(false);
            _tenants = new OptionList(Enumerable.Empty<string>()) { Label = "Tenants", ListType = OptionList.OptionListType.ComboBox };
            _companies = new OptionList(Enumerable.Empty<string>()) { Label = "Companies", ListType = OptionList.OptionListType.ComboBox };
            _enabledEntityNames = new OptionList(BusinessCentralAddin.SupportedRecordTypeNames) { Label = "Entities", ListType = OptionList.OptionListType.Grid };
            _enabledEntityNames.SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? BusinessCentralAddin.SupportedRecordTypeNames;

            _controls.Clear();
            // Subordinate controls appear both under their radio option and in this flat list,
            // which sets the on-screen order.
            _controls.AddRange(new BaseControl[]
            {
                _authTypeCloud,
                    _authorize,
                    _cancelAuth,
                    _authState,
                    _OnlinePopUrl,
                _authTypeOnPremise,
                    _username,
                    _accessKey,
                    _onPremiseBaseUrl,
                    _onPremiseBaseApiUrl,
                _listTenants,
                _tenants,
                _companies,
                _enabledEntityNames
            });
        }

        public BusinessCentralConfig(BusinessCentralAddin addin) : base(addin)
        {
            CreateControls();
        }

        /// <summary>
        /// Async void event handler: it swaps Authorize for Cancel while running and turns every
        /// failure into status text, so no exception leaves the handler.
        /// </summary>
        private async void Authorize_Clicked(object sender, EventArgs e)
        {
            try
            {
                _authorize.Visible = false;
                // Disposes any earlier canceller before creating a new one for this run.
                _authCanceller?.Dispose();
                _authCanceller = new CancellationTokenSource();
                _cancelAuth.Visible = true;
                if (!_currentSettings.MSALAuth)
                {
                    InitOAuthClient();
                    // ConfigureAwait(true) resumes on the captured context, so the control updates
                    // that follow run where the handler started.
                    var result = await _oauth.AuthorizeAsync(_authCanceller.Token).ConfigureAwait(true);
                    _authState.Value = await GetOAuthStateAsync().ConfigureAwait(true);
                }
                else
                {
                    await TestAuthAsync().ConfigureAwait(true);
                }
            }
            catch (TaskCanceledException)
            {
                // A cancelled token that makes the awaited call throw TaskCanceledException is
                // reported as a cancellation, not as an error.
                _authState.Value = "Authorization cancelled";
            }
            catch (Exception ex)
            {
                _authState.Value = "Error: " + ex.Message;
            }
            finally
            {
                _cancelAuth.Visible = false;
                _authorize.Visible = true;
                // Clearing the field after disposal makes a later Cancel click do nothing.
                _authCanceller.Dispose();
                _authCanceller = null;
            }
        }
        private void CancelAuth_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Any exception from cancelling is swallowed, so the Cancel click never fails.
                _authCanceller?.Cancel();
            }
            catch { }
        }

        private void InitOAuthClient()
        {
            // Disposes the previous client before replacing it; the new one is built from the
            // current settings and the add-in's WebServer.
            _oauth?.Dispose();
            _oauth = BusinessCentralAddin.CreateOAuthClient(_currentSettings, (this.Addin as BusinessCentralAddin).WebServer);
        }

        /// <summary>
        /// Stores the MSAL client in _client. Any exception from GetTenants reaches the caller, so
        /// the status becomes "Authorized." only after a successful request.
        /// </summary>
        private async Task TestAuthAsync()
        {
            _client = ((BusinessCentralAddin)base.Addin).CreateMSALApiClient(_currentSettings);
            // Outside an authorization run there is no canceller, so the request cannot be
            // cancelled.
            await _client.GetTenants(_authCanceller?.Token ?? CancellationToken.None).ConfigureAwait(false);
            _authState.Value = "Authorized.";
        }

        /// <summary>
        /// Derives the status text from a tenant fetch. PopulateTenants catches HTTP failures
        /// itself and reports them through _tenantsError, and any other exception is logged and
        /// reported here.
        /// </summary>
        private async Task<string> GetOAuthStateAsync()
        {
            try
            {
                await PopulateTenants().ConfigureAwait(false);
                if (_tenantsError != null)
                    return "Not authorized. Error: " + _tenantsError;
                return "Authorized";
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                return "Not authorized. Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Each company becomes an item whose value is its id and whose label is its name. It
        /// starts selected when its id matches the saved CompanyId. The list is cleared before the
        /// request, so repeated calls do not duplicate entries.
        /// </summary>
        private async Task PopulateCompanies()
        {
            var client = InitClient();
            _companies.Items.Clear();
            var res = await client.GetResponse("companies", 0, 0, default(DateTime), CancellationToken.None).ConfigureAwait(false);
            foreach (var company in res["value"] as JArray)
            {
                _companies.Items.Add(new OptionList.ListItem(
                                                                (string)company["id"],
                                                                (string)company["name"],
                                                                (string)company["id"] == _currentSettings.CompanyId,
                                                                _companies));
            }
        }
        private async Task PopulateTenants()
        {
            // Cleared first so that GetOAuthStateAsync does not report an error from an earlier
            // call.
            _tenantsError = null;
            var client = InitClient();
            if (_authTypeOnPremise.Selected)
            {
                // On-premises has no tenant list, so the box shows N/A and only companies are
                // loaded; a company HTTP failure is shown in the company box instead of being
                // thrown.
                _tenants.Text = "N/A";
                _companies.Enabled = true;
                try
                {
                    await PopulateCompanies().ConfigureAwait(false);
                }
                catch (HttpResponseException v) { var hex = v; Logger.Error("Failed to get companies " + hex.Message); _companies.Text = "Failed to get companies " + hex.Message; }
            }
            else
            {
                _tenants.Items.Clear();
                try
                {
                    var jTenantsResult = await client.GetTenants().ConfigureAwait(false);
                    JArray jTenants = (JArray)jTenantsResult["value"];
                    if (jTenants.Count != 0)
                    {
                        foreach (var tenant in jTenants)
                        {
                            // A tenant starts selected when its name matches the saved environment
                            // name.
                            _tenants.Items.Add(new OptionList.ListItem(
                                                                        (string)tenant["aadTenantId"],
                                                                        (string)tenant["name"],
                                                                        (string)tenant["name"] == _currentSettings.EnvironmentName,
                                                                        _tenants));
                        }

                        if (_tenants.Items.Count > 0)
                        {
                            // When no saved environment matched, the first tenant is picked. For
                            // example, with saved "Production" and tenants ["Sandbox", "Test"],
                            // Sandbox is used so PopulateCompanies has a tenant.
                            if (_tenants.HighlightedItem == null)
                                _tenants.SelectedIndices = new[] { 0 };

                            // Companies load only after a tenant is highlighted, because
                            // InitClient copies that tenant into the settings used for the company
                            // request.
                            await PopulateCompanies().ConfigureAwait(false);
                        }
                    }
                    else
                        _tenants.Text = "N/A";
                }
                catch (HttpResponseException v) { var hex = v; Logger.Error("Failed to get tenants " + hex.Message); _tenants.Text = "Failed to get tenants " + hex.Message; _tenantsError = hex.Message; }
            }
        }

        /// <summary>
        /// Copies the current field values into _currentSettings before building a client, so
        /// unsaved edits are used for requests and stay in the shared settings object.
        /// </summary>
        private BusinessCentralClient InitClient()
        {
            _currentSettings.OnPremiseAuth = _authTypeOnPremise.Selected;
            _currentSettings.OnPremiseBaseUrl = _onPremiseBaseUrl.Value;
            _currentSettings.OnPremiseBaseApiUrl = _onPremiseBaseApiUrl.Value;
            _currentSettings.Username = _username.Value;
            _currentSettings.AccessKey = _accessKey.Value;

            if (_authTypeOnPremise.Selected)
            {
                return (this.Addin as BusinessCentralAddin).CreateOnPremiseApiClient(_currentSettings);
            }
            else
            {
                // With no highlighted tenant, the previously stored TenantGuid and EnvironmentName
                // are kept.
                if (_tenants.HighlightedItem != null)
                {
                    _currentSettings.TenantGuid = (string)_tenants.HighlightedItem.Value;
                    _currentSettings.EnvironmentName = _tenants.HighlightedItem.Label;
                }

                // Picks OAuth or MSAL by the MSALAuth flag from the loaded settings; the OAuth
                // client depends on _oauth set by InitOAuthClient.
                if (!_currentSettings.MSALAuth)
                {
                    return (this.Addin as BusinessCentralAddin).CreateOAuthApiClient(_oauth, _currentSettings);
                }
                else
                {
                    return (this.Addin as BusinessCentralAddin).CreateMSALApiClient(_currentSettings);
                }
            }
        }
    }
}
