/*
 * Builds the add-in's settings panel and keeps it in step with the stored settings object: client
 * id and secret boxes, an Authorize button, a status tip and a grid of modules. LoadConfig fills
 * the controls from storage, converts older per-module flags into enabled names, and checks any
 * stored tokens by refreshing them in the background. SaveConfig writes the selected modules back.
 * Clicking Authorize runs an OAuth authorization-code flow, checks the returned state and trades
 * the code for tokens. Both token paths end in SetAuthTipFromTokenResponse, and both read
 * _currentSettings, which is only set once LoadConfig has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ZohoRecruit
{
    /// <summary>
    /// A configuration page whose controls exist from construction, while the settings behind them
    /// are attached later by LoadConfig.
    /// </summary>
    public class ZohoRecruitConfig : CrmConfiguration
    {
        /// <summary>
        /// Holds the controls in the order CreateControls adds them; Controls hands out a new array
        /// copy of this list on every read.
        /// </summary>
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        // controls
        private TextBox _clientId;
        private TextBox _clientSecret;
        private Button _authorize;
        private Tip _authTip;
        private OptionList _modules;

        // Current Settings Object
        private ZohoRecruitSettings _currentSettings;

        // OAuth State
        private string _oauthState;

        /// <summary>
        /// Controls are built here so Controls is usable straight away; _currentSettings stays null
        /// until LoadConfig runs.
        /// </summary>
        public ZohoRecruitConfig(ZohoRecruitAddin addin) : base(addin)
        {
            CreateControls();
        }

        public override BaseControl[] Controls => _controls.ToArray();

        /// <summary>
        /// Version 2 marks EnabledModuleNames as the source of truth, so a later LoadConfig skips
        /// the migration from per-module flags. The Cast is valid because every item value added in
        /// CreateControls is a module name string.
        /// </summary>
        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.Version = 2;
            _currentSettings.EnabledModuleNames = _modules.SelectedValues.Cast<string>().ToArray();
            return _currentSettings.SaveTo(storage);
        }

        /// <summary>
        /// A null storage yields fresh default settings instead of a load.
        /// </summary>
        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _currentSettings = storage != null ? await ZohoRecruitSettings.LoadAsync(storage).ConfigureAwait(true) : new ZohoRecruitSettings();
            _clientId.Value = _currentSettings?.ClientId;
            _clientSecret.Value = _currentSettings?.ClientSecret;
            // A stored token and a client id are both needed before any token check is tried.
            if (string.IsNullOrEmpty(_currentSettings.Tokens) || string.IsNullOrEmpty(_clientId.Value))
            {
                _authTip.Value = "Authorization required";
            }
            else
            {
                try
                {
                    // Malformed token JSON throws here and lands in the outer catch, which shows
                    // "Authorization required".
                    var tokens = new OAuthResult(null, Newtonsoft.Json.Linq.JObject.Parse(_currentSettings.Tokens), null);
                    var oldRefresh = tokens.RefreshToken;
                    if (!string.IsNullOrEmpty(tokens.AccessToken) && !string.IsNullOrEmpty(oldRefresh))
                    {
                        // validate refresh token
                        UiContext.Execute(async () =>
                        {
                            try
                            {
                                // The result of UiContext.Execute is not awaited, so LoadConfig
                                // can return first and the tip may change afterwards, once the
                                // refresh succeeds or fails.
                                tokens = await ZohoRecruitAddin.RefreshTokens(_currentSettings).ConfigureAwait(true);
                                // keep our refresh token
                                tokens.Json["refresh_token"] = oldRefresh;
                                // This saves the refreshed token JSON, with the old refresh token
                                // put back into it.
                                SetAuthTipFromTokenResponse(tokens);
                            }
                            catch (Exception refreshEx)
                            {
                                Logger.Exception(refreshEx);
                                _authTip.Value = "Authorization required";
                            }
                        });
                    }
                    else
                    {
                        _authTip.Value = "Authorization required";
                    }
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                    _authTip.Value = "Authorization required";
                }
            }

            // Migration example: older settings whose Modules hold one enabled and one disabled
            // module get EnabledModuleNames set to just the enabled module's PluralName.
            if (_currentSettings.Modules != null && _currentSettings.Version < 2)
            {
                _currentSettings.EnabledModuleNames = _currentSettings.Modules.Where(m => m.Enabled).Select(m => m.PluralName).ToArray();
            }

            foreach (var item in _modules.Items)
            {
                // A null EnabledModuleNames selects every item, as with fresh settings. An empty
                // array selects none.
                item.Selected = _currentSettings.EnabledModuleNames == null || _currentSettings.EnabledModuleNames.Contains(item.Value);
            }
        }

        private void CreateControls()
        {
            _clientId = new TextBox {Label = "Client id"};
            _clientSecret = new TextBox {Label = "Client secret", IsPassword = true};
            // The list starts empty and is filled from DefaultModuleNames, each item using the
            // name as both text and value, and each selected.
            _modules = new OptionList(Enumerable.Empty<ZohoRecruitModule>()) {Label = "Modules", ListType = OptionList.OptionListType.Grid };
            foreach (var moduleName in ZohoRecruitModule.DefaultModuleNames)
                _modules.Items.Add(new OptionList.ListItem(moduleName, moduleName, true, _modules));

            _authorize = new Button {Label = "Authorize"};
            _authorize.Clicked += Authorize_Clicked;
            _authTip = new Tip {Value = "Not authorized"};

            // Clearing first keeps a repeated call from adding the controls twice.
            _controls.Clear();
            _controls.AddRange(new BaseControl[] {_clientId, _clientSecret, _authorize, _authTip, _modules});
        }

        /// <summary>
        /// Async void event handler: everything sits inside try so no exception escapes the event,
        /// and finally turns the button back on whatever the outcome.
        /// </summary>
        private async void Authorize_Clicked(object sender, EventArgs e)
        {
            try
            {
                _authorize.Enabled = false;
                // A new random state for each attempt; the redirect has to echo it back, or it is
                // rejected further down.
                _oauthState = Guid.NewGuid().ToString();
                if (string.IsNullOrEmpty(_clientId.Value))
                {
                    // With no client id entered, the branding credentials are used, shown in the
                    // boxes, and later copied into the settings.
                    _clientId.Value = OAuthDetails.BrandingClientId;
                    _clientSecret.Value = OAuthDetails.BrandingClientSecret;
                }
                // The accounts server is resolved from the Location saved earlier and gives the
                // base of the authorize URI.
                var accounts = await ZohoRecruitAddin.GetAccountServerAsync(_currentSettings.Location).ConfigureAwait(true);
                // ExchangeCodeForToken is false, so the provider only returns the redirect URI and
                // the code is traded below through RequestTokens. The offline and consent
                // parameters ask the server for a refresh token.
                var oauthResult = await OAuthProvider.Default.PerformOAuth(Addin.GetDescription(), Addin.GetIcons(), new OAuthParams
                {
                    AuthorizeUri = accounts + "/oauth/v2/auth",
                    ClientId = _clientId.Value,
                    ResponseType = "code",
                    Scope = string.Join(",", OAuthDetails.Scope),
                    RedirectUri = "http://localhost/",
                    State = _oauthState,
                    ExchangeCodeForToken = false,
                    CustomParams = new Dictionary<string, string>{ { "access_type", "offline" }, { "prompt", "consent" } }
                }, OAuthResponseMethod.Query).ConfigureAwait(true);
                // A missing result or missing URI is treated as the user cancelling.
                if (null == oauthResult?.Uri)
                {
                    _authTip.Value = "Authorization cancelled";
                    return;
                }
                var query = HttpUtility.ParseQueryString(oauthResult.Uri.Query);
                if (!string.IsNullOrEmpty(query["error"]))
                {
                    var message = query["error_description"];
                    if (string.IsNullOrEmpty(message))
                    {
                        // With no description, for example an error of access_denied is shown as
                        // "access denied".
                        message = query["error"].Replace('_', ' ');
                    }
                    _authTip.Value = "Authorization failed: " + message;
                    return;
                }
                // The state check runs before the code is used, so a redirect carrying some other
                // state never reaches the token request.
                if (_oauthState != query["state"])
                {
                    _authTip.Value = "Authorization failed: incorrect state";
                    return;
                }

                // Location and credentials go into the settings before RequestTokens, which
                // receives the settings object.
                _currentSettings.Location = query["location"];
                _currentSettings.ClientId = _clientId.Value;
                _currentSettings.ClientSecret = _clientSecret.Value;
                var tokensTask = ZohoRecruitAddin.RequestTokens(_currentSettings, query["code"]);
                var tokens = await tokensTask.ConfigureAwait(true);
                SetAuthTipFromTokenResponse(tokens);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _authTip.Value = "Authorization failed: " + ex.Message;
            }
            finally
            {
                _authorize.Enabled = true;
            }
        }

        /// <summary>
        /// Without an access token, the tip shows the server's error fields or fallbacks; for
        /// example an error of invalid_code with no description gives "Authorization failed:
        /// invalid_code (no description)", and a null response gives "unknown error (no
        /// description)".
        /// </summary>
        private void SetAuthTipFromTokenResponse(OAuthResult tokens)
        {
            if (string.IsNullOrEmpty(tokens?.AccessToken))
            {
                _authTip.Value = $@"Authorization failed: {tokens?.Json["error"] ?? "unknown error"}" +
                                    $@" ({tokens?.Json["error_description"] ?? "no description"})";
            }
            else
            {
                _authTip.Value = "Authorized";
                _currentSettings.Tokens = tokens.Json.ToString();
                // Tokens are saved at once only when the settings are bound to storage; otherwise
                // they stay in memory until SaveConfig.
                if (_currentSettings.Storage != null)
                {
                    _currentSettings.Save();
                }
            }
        }
    }
}
