/*
 * Drives the addin's configuration UI, which is one authorize button and a status tip showing the
 * authorization state. LoadConfig reads stored settings into _currentSettings. If tokens and a
 * client id are present, it starts a background token refresh. Clicking the button runs an OAuth
 * authorization-code flow and exchanges the returned code for tokens. Both paths end in
 * SetAuthTipFromTokenResponse, which updates the tip and persists tokens on success. The click
 * handler reads _currentSettings, so it expects LoadConfig to have run first.
 */
using System;
using System.Web;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ZohoPhoneBridge
{
    /// <summary>
    /// Provides machinery for addin configuration
    /// </summary>
    public class ZohoPBConfig : CrmConfiguration
    {
        string _clientId = null;
        string _clientSecret = null;
        Button _authorize = null;
        Tip _authTip = null;
        ZohoPBSettings _currentSettings = null;
        /// <summary>
        /// Random value created on each click and compared with the redirect's state parameter, so
        /// a response not tied to this attempt is rejected.
        /// </summary>
        string _oauthState = null;

        public override BaseControl[] Controls => _controls.ToArray();

        /// <summary>
        /// Backing list for Controls, which hands out a new array copy on every read.
        /// </summary>
        readonly List<BaseControl> _controls = new List<BaseControl>();

        public ZohoPBConfig(ZohoPB addin) : base(addin)
        {
            CreateControls();
        }

        void CreateControls()
        {
            _authorize = new Button
            {
                Label = "Authorize"
            };
            _authorize.Clicked += Authorize_Clicked;

            _authTip = new Tip
            {
                Value = "Not authorized"
            };

            // Clearing first keeps the list at exactly these two controls if CreateControls runs
            // again.
            _controls.Clear();
            _controls.AddRange(new BaseControl[] {
                _authorize,
                _authTip
            });
        }

        /// <summary>
        /// Async void because it is an event handler, so every exception is caught here instead of
        /// reaching a caller. The button stays disabled until finally, which prevents overlapping
        /// authorization attempts.
        /// </summary>
        async void Authorize_Clicked(object sender, EventArgs e)
        {
            try
            {
                _authorize.Enabled = false;
                _oauthState = Guid.NewGuid().ToString();
                if (string.IsNullOrEmpty(_clientId))
                {
                    _clientId = "YOUR_CLIENT_ID";
                    _clientSecret = "YOUR_CLIENT_SECRET";
                }

                // Resolves the accounts server for the stored location, which reads "us" when
                // unset. The authorize URI below is built on this value.
                var accounts = await ZohoPB.GetAccountServerAsync(_currentSettings.Location).ConfigureAwait(continueOnCapturedContext: true);

                // With ExchangeCodeForToken false, the code is read from the redirect query below
                // and exchanged by RequestTokens after the error and state checks.
                OAuthParams oauthParams = new OAuthParams
                {
                    AuthorizeUri = $"{accounts}/oauth/v2/auth",
                    ClientId = _clientId,
                    ResponseType = "code",
                    Scope = "PhoneBridge.call.log",
                    RedirectUri = "http://localhost",
                    State = _oauthState,
                    ExchangeCodeForToken = false,
                    CustomParams = new Dictionary<string, string>
                    {
                        ["access_type"] = "offline",
                        ["prompt"] = "consent"
                    }
                };
                var oauth = OAuthProvider.Default;
                var result = await oauth.PerformOAuth(Addin.GetDescription(),
                    Addin.GetIcons(),
                    oauthParams,
                    OAuthResponseMethod.Query, CancellationToken.None)
                    .ConfigureAwait(continueOnCapturedContext: true);

                // A null result, or one without a Uri, is reported as cancellation.
                if (result?.Uri == null)
                {
                    _authTip.Value = "Authorization cancelled";
                    return;
                }

                // Keys missing from the redirect query read as null.
                var query_params = HttpUtility.ParseQueryString(result.Uri.Query);

                if (!string.IsNullOrEmpty(query_params["error"]))
                {
                    var message = query_params["error_description"];
                    if (string.IsNullOrEmpty(message))
                    {
                        // Falls back to the error code with underscores replaced by spaces, so
                        // "access_denied" becomes "access denied".
                        message = query_params["error"].Replace('_', ' ');
                    }
                    _authTip.Value = $"Authorization failed: {message}";
                    return;
                }

                // A differing state means the redirect does not belong to this attempt.
                if (_oauthState != query_params["state"])
                {
                    _authTip.Value = $"Authorization failed: incorrect state";
                    return;
                }

                // The Location setter ignores null, so a redirect without a location parameter
                // keeps the previous value.
                _currentSettings.Location = query_params["location"];
                _currentSettings.ClientId = _clientId;
                _currentSettings.ClientSecret = _clientSecret;

                var tokens = await ZohoPB.RequestTokens(_currentSettings, query_params["code"])
                    .ConfigureAwait(continueOnCapturedContext: true);

                SetAuthTipFromTokenResponse(tokens);
            }
            catch (Exception exc)
            {
                Logger.Exception(exc);
                _authTip.Value = $"Authorization failed: {exc.Message}";
            }
            finally
            {
                _authorize.Enabled = true;
            }
        }

        void SetAuthTipFromTokenResponse(OAuthResult tokens)
        {
            // Fails when there is no access token or when the JSON carries an error field. If
            // tokens is null, both checks short-circuit to null and the message ends empty.
            if (string.IsNullOrEmpty(tokens?.AccessToken) || !string.IsNullOrEmpty(((string)tokens?.Json["error"])))
            {
                _authTip.Value = $"Authorization failed: {tokens?.Json?["error_description"]}";
            }
            else
            {
                _authTip.Value = "Authorized";

                _currentSettings.Tokens = tokens.Json.ToString();
                // Settings created without storage keep the tokens only in memory until SaveConfig
                // writes them.
                if (_currentSettings.Storage != null)
                {
                    _currentSettings.Save();
                }
            }
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                _currentSettings = new ZohoPBSettings();
            }
            else
            {
                _currentSettings = await ZohoPBSettings.LoadAsync(storage)
                    .ConfigureAwait(continueOnCapturedContext: true);
            }
            // Client credentials come only from saved settings, so null storage leaves them empty
            // and leads to "Authorization required".
            _clientId = _currentSettings?.ClientId; // these come from user settings only
            _clientSecret = _currentSettings?.ClientSecret;

            if (string.IsNullOrEmpty(_currentSettings.Tokens)
                || string.IsNullOrEmpty(_clientId))
            {
                _authTip.Value = "Authorization required";
                return;
            }

            try
            {
                // Parse errors in the stored token JSON fall through to the catch below.
                var tokens = new OAuthResult(null, JObject.Parse(_currentSettings.Tokens));
                var old_refresh = tokens.RefreshToken;
                if (string.IsNullOrEmpty(tokens.AccessToken) || string.IsNullOrEmpty(old_refresh))
                {
                    _authTip.Value = "Authorization required";
                    return;
                }

                // The refresh runs in the background, so LoadConfig returns without waiting and
                // the tip updates later.
                _ = Task.Run(async () =>
                {
                    tokens = await ZohoPB.RefreshTokens(_currentSettings).ConfigureAwait(continueOnCapturedContext: true);
                    // Puts the loaded refresh token back into the response JSON before it is
                    // stored.
                    tokens.Json["refresh_token"] = old_refresh; // keep the previous refresh token
                    SetAuthTipFromTokenResponse(tokens);
                });
            }
            catch (Exception exc)
            {
                Logger.Exception(exc);
                _authTip.Value = "Authorization required";
            }
        }

        /// <summary>
        /// SaveTo throws ArgumentNullException when storage is null.
        /// </summary>
        public override async Task SaveConfig(IKeyValueStorage storage) => await _currentSettings.SaveTo(storage).ConfigureAwait(false);
    }
}
