/*
 * Provides the Bigin settings page: client id and secret, authorize and cancel buttons, a status
 * tip and a module picker. LoadConfig fills the controls from stored settings; when tokens were
 * saved, it rebuilds the OAuth client and checks them in the background. SaveConfig copies the
 * controls back into the same settings object and saves it. Authorizing runs the OAuth code flow,
 * reads the data-center location from the redirect, exchanges the code for tokens and verifies
 * them by fetching the current user. Token changes reported by the OAuth client are written into
 * the settings as they happen.
 */
using CrmAddin.Bigin.Api;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Bigin
{
    public class BiginConfig : CrmConfiguration, IDisposable
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private TextBox _clientId;
        private TextBox _clientSecret;
        private Button _authorize;
        private Button _cancelAuth;
        private Tip _authTip;
        private OptionList _enabledModuleNames;

        /// <summary>
        /// Created by LoadConfig. SaveConfig and the TokensChanged handler both use it, so
        /// LoadConfig must run first.
        /// </summary>
        private BiginSettings _currentSettings;

        /// <summary>
        /// Non-null only while an authorization is running; Cancel_Clicked uses it to tell the two
        /// states apart.
        /// </summary>
        private CancellationTokenSource _cts;
        private OAuthResult _tokens;
        private OAuthClient _oauthClient;
        /// <summary>
        /// Data-center location, loaded from settings and replaced by the one a successful
        /// authorization reports.
        /// </summary>
        private string _location;
        private bool _disposed;

        public BiginConfig(BiginAddin addin) : base(addin)
        {
            CreateControls();
        }

        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Update current settings from UI data
            _currentSettings.EnabledEntityTypeNames = _enabledModuleNames.SelectedValues.Select(val => val as string).ToArray();
            _currentSettings.ClientId = _clientId.Value;
            _currentSettings.ClientSecret = _clientSecret.Value;
            _currentSettings.Location = _location;

            return _currentSettings.SaveTo(storage);
        }
        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // Load configuration and populate UI data
            if (storage == null)
                _currentSettings = new BiginSettings();
            else
                _currentSettings = await BiginSettings
                    .LoadAsync(storage)
                    .ConfigureAwait(false);

            // Empty stored credentials fall back to the OAuth default client id and secret in the
            // UI.
            _clientId.Value = _currentSettings.ClientId.OrDefaultIfNullOrEmpty(OAuth.DefaultClientId);
            _clientSecret.Value = _currentSettings.ClientSecret.OrDefaultIfNullOrEmpty(OAuth.DefaultClientSecret);

            foreach (OptionList.ListItem item in _enabledModuleNames.Items)
            {
                item.Selected = _currentSettings.EnabledEntityTypeNames.Contains(item.Value as string);
                // Migration: settings that enabled the old "Clients" module get "Contacts"
                // selected and are marked as version 2.
                if ("Contacts".Equals(item.Value) && _currentSettings.EnabledEntityTypeNames.Contains("Clients"))
                {
                    item.Selected = true;
                    _currentSettings.Version = 2;
                }
            }

            _location = _currentSettings.Location;

            _authTip.Value = "";
            if (!string.IsNullOrEmpty(_currentSettings.Tokens))
            {
                // _tokens must be set before ResetOAuthClient, which hands it to the new OAuth
                // client.
                _tokens = new OAuthResult(null, JObject.Parse(_currentSettings.Tokens), null);

                var baseUrl = await OAuth.GetAccountServerAsync(_location).ConfigureAwait(true);
                // Uses the stored client id and secret, not the UI defaults filled in above.
                ResetOAuthClient(baseUrl, _currentSettings.ClientId, _currentSettings.ClientSecret);

                // Not awaited. CheckTokensAsync catches its own exceptions and reports them
                // through the tip.
                _ = Task.Run(async () => await CheckTokensAsync().ConfigureAwait(false));
            }
        }

        private void CreateControls()
        {
            var addin = (BiginAddin)Addin;

            // Instantiate new UI components
            _clientId = new TextBox { Label = "Client id" };
            _clientSecret = new TextBox { Label = "Client secret", IsPassword = true };
            _authorize = new Button { Label = "Authorize" };
            _authorize.Clicked += Authorize_Clicked;
            _cancelAuth = new Button() { Label = "Cancel", Visible = false };
            _cancelAuth.Clicked += Cancel_Clicked;
            _authTip = new Tip { Value = "Not authorized" };

            var moduleNames = BiginAddin.SupportedModules.Select(m => m.PluralName);
            // Item values are the modules' plural names, and all of them stay selected until
            // settings are loaded.
            _enabledModuleNames = new OptionList(moduleNames) { Label = "Modules", ListType = OptionList.OptionListType.Grid, SelectedValues = moduleNames.ToArray() };

            // Add UI components to UI component collection
            _controls.Clear();
            _controls.AddRange(new BaseControl[]
            {
                _clientId, _clientSecret,
                _authorize, _cancelAuth, _authTip,
                _enabledModuleNames
            });
        }

        private void Cancel_Clicked(object sender, EventArgs e)
        {
            // While authorizing, cancelling the token lets Authorize_Clicked's finally block
            // restore the buttons; otherwise the buttons are restored here.
            if (_cts != null)
                _cts.Cancel();
            else
            {
                _cancelAuth.Visible = false;
                _authorize.Visible = true;
            }
        }
        private async void Authorize_Clicked(object sender, EventArgs e)
        {
            try
            {
                _authorize.Visible = false;
                _cancelAuth.Visible = true;
                _authTip.Value = "Authorizing...";

                var baseUrl = await OAuth.GetAccountServerAsync(_location).ConfigureAwait(true);
                ResetOAuthClient(baseUrl, _clientId.Value, _clientSecret.Value);
                // The token endpoint stays cleared for the authorization step and is set below,
                // once the accounts server is known.
                _oauthClient.TokenEndpoint = null;

                // Authorization times out after five minutes, and a timeout lands in the
                // cancellation handler just like a user cancel.
                _cts = new CancellationTokenSource(TimeSpan.FromMinutes(5));
                _tokens = await _oauthClient
                    .AuthorizeAsync(_cts.Token)
                    .ConfigureAwait(true);

                // The redirect URI's query carries the location and, optionally, the accounts
                // server. A missing location defaults to "us", and a missing server is looked up
                // from that location.
                var parameters = HttpUtility.ParseQueryString(_tokens.Uri.Query);
                _location = parameters["location"] ?? "us";
                var accountsServer = parameters["accounts-server"];
                if (accountsServer == null)
                    accountsServer = await OAuth.GetAccountServerAsync(_location).ConfigureAwait(true);

                _oauthClient.TokenEndpoint = new Uri($"{accountsServer}/oauth/v2/token");

                // Get tokens
                var requestParameters = new Dictionary<string, string>
                {
                    ["grant_type"] = _oauthClient.GrantType,
                    ["code"] = _tokens.Code,
                    ["client_secret"] = _oauthClient.ClientSecret,
                    ["client_id"] = _oauthClient.ClientId,
                    ["redirect_uri"] = _oauthClient.RedirectEndpoint.ToString(),
                    ["scope"] = _oauthClient.IncludeScopeInAccessTokenRequest ? _oauthClient.Scope : null,
                    ["access_type"] = "offline"
                };

                // Exchanges the authorization code for tokens and sends access_type offline. Scope
                // is set only when the client includes it in token requests.
                _tokens = await OAuthProvider.Default
                    .RequestAccessToken(requestParameters, _oauthClient.TokenEndpoint.ToString(), false, false)
                    .ConfigureAwait(true);

                // Verification only updates the tip; its failures are reported there rather than
                // thrown.
                await CheckTokensAsync().ConfigureAwait(true);
            }
            catch (OperationCanceledException ex)
            {
                Logger.Warning(ex.Message);
                _authTip.Value = "Authorization cancelled";
            }
            catch (UserFriendlyException ex)
            {
                Logger.Exception(ex);
                _authTip.Value = $"Authorization failed. {ex.Message}";
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _authTip.Value = "Authorization failed";
            }
            finally
            {
                // Runs on every outcome, so the buttons are reset and the source is disposed and
                // cleared for Cancel_Clicked.
                _cancelAuth.Visible = false;
                _cts?.Dispose();
                _cts = null;
                _authorize.Visible = true;
            }
        }
        private async Task CheckTokensAsync()
        {
            // Missing tokens or empty token JSON mean not authorized, and no network call is made.
            if (string.IsNullOrEmpty(_tokens?.Json?.ToString()))
            {
                _authTip.Value = "Not authorized";
                return;
            }

            try
            {
                if (string.IsNullOrEmpty(_tokens.AccessToken))
                {
                    _authTip.Value = "Not authorized";
                    return;
                }

                _oauthClient.Tokens = _tokens;
                // Requests pass through the logging handler, wrapped by an authorizing handler
                // that takes its Bearer token from GetAccessTokenAsync. The base address is the
                // api_domain value from the token JSON.
                var api = new Client(HttpClientFactory.Default.CreateHttpClient(hch => new AuthorizingHandler(((BiginAddin)Addin).CreateLoggingHttpHandler(hch),
                        _oauthClient.RetryRequired, _oauthClient.GetAccessTokenAsync, "Bearer")),
                    (string)_oauthClient.Tokens.Json["api_domain"]);
                // Fetching the current user proves the tokens work and supplies the name shown in
                // the tip.
                var userInfo = await api.GetCurrentUserAsync().ConfigureAwait(true);
                _authTip.Value = $"Authorized as {userInfo.FullName}";
            }
            catch (ZohoException ex)
            {
                Logger.Exception(ex);
                _authTip.Value = $"Authorization failed: {ex.Message}";
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _authTip.Value = $"Authorization failed. {ex.Message}";
            }
        }

        private void ResetOAuthClient(string baseUrl, string clientId, string secret)
        {
            // Disposes any previous client before replacing it, so the field holds one OAuth
            // client at a time.
            _oauthClient?.Dispose();
            _oauthClient = OAuth.CreateOAuthClient(Addin as BiginAddin, baseUrl, clientId, secret, _tokens);
            // Each token change updates _tokens and the settings. It is saved right away only when
            // the settings have storage attached.
            _oauthClient.TokensChanged += (sender, e) =>
            {
                _tokens = _oauthClient.Tokens;
                if (_tokens.Json?.ToString() != null)
                {
                    _currentSettings.Tokens = _oauthClient.Tokens.Json.ToString();
                    if (_currentSettings.Storage != null)
                        _currentSettings.Save();
                }
            };
        }

        protected virtual void Dispose(bool disposing)
        {
            // Calls after the first do nothing.
            if (!_disposed)
            {
                if (disposing)
                {
                    _cts?.Dispose();
                    _cts = null;
                    _oauthClient?.Dispose();
                    _oauthClient = null;
                }
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
