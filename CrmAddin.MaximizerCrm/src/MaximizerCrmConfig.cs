/*
 * Builds and runs the settings form for a Maximizer CRM connection. CreateControls wires each
 * field to write straight into the current MaximizerCrmSettings instance. LoadConfig fills that
 * instance and the fields from storage, and SaveConfig blanks whichever credential set is not
 * selected before saving. The OAuth path spans two calls: Authorize_Clicked registers a local HTTP
 * route and opens the provider's authorize page in a browser, and AuthorizeResult receives the
 * redirect, checks state, exchanges the code for tokens and hands them to CheckTokens. CheckTokens
 * records the tokens, saves them when storage is bound, and keeps an OAuthClient whose token
 * changes loop back into it.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.MaximizerCrm
{
    public class MaximizerCrmConfig : CrmConfiguration, IDisposable
    {
        /// <summary>
        /// Backing list for Controls, filled by CreateControls; the property returns a fresh array
        /// copy on each read.
        /// </summary>
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private TextBox _url;
        private OptionButton _hosted;
        
        private OptionButton _useOauth;
        private TextBox _clientId;
        private TextBox _clientSecret;
        private Tip _oauthState;
        private Button _authorize;
        
        private OptionButton _usePassword;
        private TextBox _database;
        private TextBox _username;
        private TextBox _password;
        private Tip _windowsAuth;

        private OptionList _entities;
        /// <summary>
        /// Every field handler writes into this object. It is null until LoadConfig runs, so a
        /// field edit before then would throw inside its handler.
        /// </summary>
        private MaximizerCrmSettings _currentSettings;

        /// <summary>
        /// Client built by CheckTokens from the latest non-empty tokens and released in Dispose.
        /// </summary>
        private OAuthClient _oAuth;
        /// <summary>
        /// Random state sent with the authorize request and compared with the state returned in the
        /// redirect query.
        /// </summary>
        private string _lastState;
        /// <summary>
        /// Redirect address computed in Authorize_Clicked and reused in AuthorizeResult, because
        /// the code exchange sends the same RedirectUri.
        /// </summary>
        private string _redirect;

        public override BaseControl[] Controls => _controls.ToArray();

        public MaximizerCrmConfig(MaximizerCrmAddin addin) : base(addin)
        {
            CreateControls();
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Only the active credential set survives. With username and password chosen, the
            // OAuth client data and tokens are cleared; otherwise the database, username and
            // password are cleared.
            if (_usePassword.Selected)
            {
                _currentSettings.ClientId = "";
                _currentSettings.ClientSecret = "";
                _currentSettings.Tokens = "";
            }
            else
            {
                _currentSettings.Database = "";
                _currentSettings.Username = "";
                _currentSettings.Password = "";
            }
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // A null storage yields fresh defaults. This assignment must come before the field
            // writes below, because each field's change handler copies its value back into
            // _currentSettings.
            _currentSettings = storage == null ? new MaximizerCrmSettings() : await MaximizerCrmSettings.LoadAsync(storage).ConfigureAwait(true);
            _url.Value = _currentSettings.Url;
            _hosted.Selected = _currentSettings.MaximizerCloud;
            // The mode is inferred from ClientId: a non-empty id selects OAuth, and an empty or
            // null one selects username and password, so the two radios are set opposite.
            _useOauth.Selected = !string.IsNullOrEmpty(_currentSettings.ClientId);
            _clientId.Value = _currentSettings.ClientId;
            _clientSecret.Value = _currentSettings.ClientSecret;
            _usePassword.Selected = string.IsNullOrEmpty(_currentSettings.ClientId);
            _database.Value = _currentSettings.Database;
            _username.Value = _currentSettings.Username;
            _password.Value = _currentSettings.Password;

            // Stored tokens are checked again on load so the status tip reflects them and an
            // OAuthClient is created; only the JSON part of the result is supplied.
            if (!string.IsNullOrEmpty(_currentSettings.Tokens)) 
                CheckTokens(new OAuthResult(null, JObject.Parse(_currentSettings.Tokens), null));

            // The loop walks backwards so RemoveAt does not shift items not yet visited. With
            // three items, removing index 1 leaves index 0 next and unchanged.
            for (var ii = _entities.Items.Count - 1; ii >= 0; ii--)
            {
                var listEntity = _entities.Items[ii].Value as EntityType;
                if (listEntity == null)
                {
                    _entities.Items.RemoveAt(ii);
                    continue;
                }
                // Items match by plural name, ignoring case. An entity missing from the saved list
                // stays selected, so a saved list without Individuals still shows it ticked.
                var found = _currentSettings.Entities.FirstOrDefault(entity => listEntity.PluralName.Equals(entity.PluralName, StringComparison.OrdinalIgnoreCase));
                if (found != null)
                    _entities.Items[ii].Selected = found.Enabled;
                else
                    _entities.Items[ii].Selected = true;
            }
        }

        private void CheckTokens(OAuthResult tokens)
        {
            // A null result or an empty access token only updates the status; stored tokens and
            // the existing client stay as they are.
            if (string.IsNullOrEmpty(tokens?.AccessToken))
            {
                UiContext.Execute(() =>
                {
                    _oauthState.Value = "Not authorized";
                });
                return;
            }

            UiContext.Execute(() =>
            {
                _oauthState.Value = "Authorized";
            });

            // Tokens are kept as raw JSON text. Save runs only when the settings were bound to
            // storage by LoadAsync or an earlier SaveTo, and its task is not awaited here.
            _currentSettings.Tokens = tokens.Json.ToString();
            if (_currentSettings.Storage != null)
                _currentSettings.Save();

            // The token endpoint comes from the settings' URL and cloud flag, not from the form
            // fields.
            var tokenUri = new Uri(MaximizerCrmAddin.GetOAuthBaseUrl(_currentSettings.Url, _currentSettings.MaximizerCloud) + "Token");

            // Each call that has an access token replaces _oAuth with a new client seeded with the
            // given tokens.
            _oAuth = new OAuthClient(Addin.GetDescription(), Addin.GetIcons(), MaximizerCrmAddin.IsRefreshRequiredAsync)
            {
                ClientId = _currentSettings.ClientId,
                ClientSecret = _currentSettings.ClientSecret,
                GrantType = "authorization_code",
                ResponseMethod = OAuthResponseMethod.LocalServer,
                TokenEndpoint = tokenUri,
                Tokens = tokens
            };
            // When the client changes its tokens, they go back through CheckTokens, which stores
            // them and builds a new client.
            _oAuth.TokensChanged += (sender, e) =>
            {
                CheckTokens(_oAuth.Tokens);
            };
        }

        private void CreateControls()
        {
            var crmAddin = (MaximizerCrmAddin) Addin;

            _url = new TextBox
            {
                Label = "Url"
            };
            // Every text field follows this pattern: on a Value change, the text is copied into
            // _currentSettings and the status tip is cleared, since the earlier authorization may
            // not fit the new details.
            _url.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(_url.Value))
                {
                    _currentSettings.Url = _url.Value;
                    _oauthState.Value = "";
                }
            };
            _hosted = new OptionButton
            {
                Type = OptionButton.OptionButtonType.CheckBox,
                Label = "Maximizer CRM Cloud"
            };
            // Ticking the cloud box disables the Database field, but only while username and
            // password mode is active; the _usePassword handler applies the same rule from the
            // other side.
            _hosted.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(_hosted.Selected))
                {
                    _currentSettings.MaximizerCloud = _hosted.Selected;
                    _oauthState.Value = "";

                    if (_usePassword.Selected)
                        _database.Enabled = !_hosted.Selected;
                }
            };
            
            _useOauth = new OptionButton
            {
                Type = OptionButton.OptionButtonType.Radio,
                Label = "Use OAuth to authorize",
                Selected = true,
            };
            _clientId = new TextBox
            {
                Label = "Client id",
            };
            _clientId.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(_clientId.Value))
                {
                    _currentSettings.ClientId = _clientId.Value;
                    _oauthState.Value = "";
                }
            };
            _clientSecret = new TextBox
            {
                Label = "Client secret",
                IsPassword = true,
            };
            _clientSecret.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(_clientSecret.Value))
                {
                    _currentSettings.ClientSecret = _clientSecret.Value;
                    _oauthState.Value = "";
                }
            };
            _oauthState = new Tip
            {
                Value = "Not authorized"
            };
            _authorize = new Button
            {
                Label = "Authorize"
            };
            _authorize.Clicked += Authorize_Clicked;

            // Subordinate lists group fields under their radio button; the same controls also
            // appear in the flat _controls list.
            _useOauth.SubordinateControls = new BaseControl[]
            {
                _clientId,
                _clientSecret,
                _oauthState,
                _authorize
            };

            _usePassword = new OptionButton
            {
                Type = OptionButton.OptionButtonType.Radio,
                Label = "Use username and password to authorize"
            };
            _database = new TextBox
            {
                Label = "Database",
                Enabled = false
            };
            _database.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(_database.Value))
                {
                    _currentSettings.Database = _database.Value;
                    _oauthState.Value = "";
                }
            };
            _username = new TextBox
            {
                Label = "Username",
                Enabled = false
            };
            _username.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(_username.Value))
                {
                    _currentSettings.Username = _username.Value;
                    _oauthState.Value = "";
                }
            };
            _password = new TextBox
            {
                Label = "Password",
                IsPassword = true,
                Enabled = false
            };
            _password.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(_password.Value))
                {
                    _currentSettings.Password = _password.Value;
                    _oauthState.Value = "";
                }
            };
            _windowsAuth = new Tip
            {
                Value = "To use Windows authentication, leave username and password blank",
                Enabled = false
            };

            _usePassword.SubordinateControls = new BaseControl[]
            {
                _username,
                _password,
                _windowsAuth
            };

            // Database is enabled only when username and password mode is chosen and the server is
            // not cloud hosted. For example, password mode with the cloud box ticked leaves it
            // disabled.
            _usePassword.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(_usePassword.Selected))
                    _database.Enabled = _usePassword.Selected && !_hosted.Selected;
            };

            _entities = new OptionList(Array.Empty<object>())
            {
                Label = "Entities:",
                ListType = OptionList.OptionListType.Grid
            };

            // The grid starts with one ticked item per default entity. Each item's Value holds the
            // EntityType that LoadConfig and the handler below match on.
            foreach (var e in MaximizerCrmSettings.DefaultEntities)
            {
                _entities.Items.Add(new OptionList.ListItem(e, e.PluralName, true, _entities));
            }

            // Ticking or unticking an item is mirrored into the settings entry with the same
            // plural name, ignoring case; an item with no matching entry changes nothing.
            _entities.ItemSelectedChanged += (sender, e) =>
            {
                if (!(e.Item.Value is EntityType listEntity))
                    return;
                var match = _currentSettings.Entities.FirstOrDefault(entity => entity.PluralName.Equals(listEntity.PluralName, StringComparison.OrdinalIgnoreCase));
                if (match != null)
                    match.Enabled = e.Item.Selected;
            };

            // Clearing first keeps a repeated call from doubling the list.
            _controls.Clear();
            _controls.AddRange(new BaseControl[]
            {
                _url,
                _hosted,
                _useOauth,
                _clientId,
                _clientSecret,
                _oauthState,
                _authorize,
                _usePassword,
                _database,
                _username,
                _password,
                _windowsAuth,
                _entities,
            });
        }

        private void Authorize_Clicked(object sender, EventArgs e)
        {
            MaximizerCrmAddin crmAddin;
            try
            {
                crmAddin = Addin as MaximizerCrmAddin;
                // Inputs are locked while the browser flow runs; AuthorizeResult or the catch
                // block below unlocks them.
                _authorize.Enabled = _url.Enabled = _usePassword.Enabled = _clientId.Enabled = _clientSecret.Enabled = false;
                var url = _currentSettings.Url;
                
                // One trailing slash is dropped before the authorize URI is built; only this local
                // copy changes, not _currentSettings.Url.
                if (url.EndsWith("/", StringComparison.Ordinal))
                    url = url.Substring(0, url.Length - 1);
                _authorize.Enabled = false;

                // A new GUID is made on each click, so a redirect from an earlier attempt fails
                // the state check.
                _lastState = Guid.NewGuid().ToString();
                // GET requests under /maxweb/ on the add-in's web server are routed to
                // AuthorizeResult.
                crmAddin.WebServer.RegisterHttpRoute("/maxweb/", new DelegateHttpRouteHandler(AuthorizeResult, "GET"));
                // The redirect is the first https base URI plus maxweb/. With no https base URI,
                // First throws, and the catch reports it in the status tip.
                _redirect = crmAddin.WebServer.BaseUris.Select(s => new Uri(s)).First(u => "https".Equals(u.Scheme, StringComparison.OrdinalIgnoreCase)) + "maxweb/";

                // The authorize URI uses the form's cloud checkbox and client id, requests the
                // data scope and appends prompt=consent.
                var parameters = new OAuthParams
                {
                    AuthorizeUri = MaximizerCrmAddin.GetOAuthBaseUrl(url, _hosted.Selected) + "Authorize",
                    State =  _lastState,
                    ClientId =  _clientId.Value,
                    ResponseType = "code",
                    Scope = string.Join(" ", new[]
                    {
                        "data"
                    }),
                    RedirectUri = _redirect,
                    CustomParams = new Dictionary<string, string>
                    {
                        { "prompt", "consent" }
                    }
                };

                var uri = parameters.BuildAuthorizeUri();

                _oauthState.Value = "Authorizing...";

                // Control returns here; the result arrives later as an HTTP request handled by
                // AuthorizeResult.
                Platform.Current.OpenUrlInBrowser(uri);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                // Only the first line of the message is shown. It is split on CRLF with empty
                // parts dropped, so a message that starts with a blank line still shows its first
                // text line.
                _oauthState.Value = "Could not authorize: " + ex.Message.Split(new[] {"\r\n"}, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                _authorize.Enabled = _url.Enabled = _usePassword.Enabled = _clientId.Enabled = _clientSecret.Enabled = true;
            }
        }

        [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "Response is being disposed by the web server implementation")]
        private async Task<PreparedHttpResponse> AuthorizeResult(PreparedHttpRequest request)
        {
            try
            {
                // Inputs are unlocked first, whatever the outcome below.
                UiContext.Execute(() => { _authorize.Enabled = _url.Enabled = _usePassword.Enabled = _clientId.Enabled = _clientSecret.Enabled = true; });

                var parsed = HttpUtility.ParseQueryString(request.Uri.Query);
                // An error parameter from the provider takes precedence. Otherwise the state must
                // equal the one from the last click before the code is exchanged.
                if (parsed["error"] != null)
                {
                    UiContext.Execute(() => { _oauthState.Value = "Error: " + parsed["error_description"] + " (" + parsed["error"] + ")"; });
                }
                else if (_lastState != parsed["state"])
                {
                    UiContext.Execute(() => { _oauthState.Value = "Error on server: state mismatch"; });
                }
                else
                {
                    var tokenParams = new OAuthParams
                    {
                        TokenUri = MaximizerCrmAddin.GetOAuthBaseUrl(_currentSettings.Url, _currentSettings.MaximizerCloud) + "Token",
                        ClientId = _currentSettings.ClientId,
                        RedirectUri = _redirect
                    };

                    // The code parameter is exchanged at the token endpoint. The result may be
                    // null or lack an access token, which CheckTokens treats as not authorized.
                    var exchangeParams = tokenParams.CreateExchangeTokenParameters(parsed["code"]);

                    var result = await OAuthProvider.Default.RequestAccessToken(exchangeParams, tokenParams.TokenUri).ConfigureAwait(true);

                    Logger.Trace("Received tokens: " + (string.IsNullOrEmpty(result?.AccessToken) ? "none" : "access token present"));

                    CheckTokens(result);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                UiContext.Execute(() => { _oauthState.Value = "Authorization failed: " + ex.Message; });
            }

            // The browser gets the same 200 page whatever happened; the actual outcome is shown
            // only in the status tip.
            return new PreparedHttpResponse(HttpStatusCode.OK, "text/html",
                Encoding.UTF8.GetBytes("<html><head><title>Authorization complete</title></head><body><h1>Authorization complete</h1><p>This page can now be closed</p></body></html>"), Encoding.UTF8);
        }

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// Standard dispose pattern: the flag makes repeat calls do nothing, and only managed
        /// disposal releases the OAuth client.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _oAuth?.Dispose();
                    _oAuth = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
