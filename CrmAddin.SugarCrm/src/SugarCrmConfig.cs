/*
 * Builds the SugarCrm settings form (site URL, username, password, Authorize button, status tips
 * and a grid of modules) and turns what is typed there into stored OAuth tokens and a module
 * selection. Authorizing sends a password grant to the site's /rest/v11/oauth2/token endpoint.
 * CheckTokensAsync then stores the tokens in _currentSettings, builds an OAuthClient and an
 * authorizing HttpClient, and pings the API; after that, RefreshModulesAsync fetches the module
 * list and carries over saved Enabled flags. LoadConfig must run before SaveConfig or any handler
 * that reads _currentSettings, because that field starts out null. Long steps lock the inputs and
 * unlock them in finally blocks, and ValidateConfig alone decides whether Authorize is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.SugarCrm.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.SugarCrm
{
    public class SugarCrmConfig : CrmConfiguration, IDisposable
    {
        /// <summary>
        /// Filled once by CreateControls, in the order the controls are exposed through Controls.
        /// </summary>
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private TextBox _siteUrl;
        private TextBox _username;
        private TextBox _password;
        private Button _authorize;
        private Tip _authState;
        private Button _listModules;
        private Tip _modState;
        private OptionList _modules;

        /// <summary>
        /// Null until LoadConfig runs. Holds the site URL, the serialized token JSON and the module
        /// list with Enabled flags that SaveConfig writes out.
        /// </summary>
        private SugarCrmSettings _currentSettings;

        /// <summary>
        /// Replaced on each CheckTokensAsync pass that gets past the token checks, with its base
        /// address at the site's /rest/v11/. RefreshModulesAsync uses it, so module listing needs a
        /// prior token check.
        /// </summary>
        private HttpClient _apiClient;
        private OAuthClient _oAuth;

        private bool _disposed;

        public SugarCrmConfig(SugarCrmAddin addin)
            : base(addin)
        {
            CreateControls();
        }

        /// <summary>
        /// Returns a new array on each call, so changing the result does not change the form's own
        /// list.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // LoadConfig must have run first; otherwise _currentSettings is still null here.
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // A null storage yields fresh default settings instead of loading.
            _currentSettings = storage == null ? new SugarCrmSettings() : await SugarCrmSettings.LoadAsync(storage);

            if (!string.IsNullOrEmpty(_currentSettings.SiteUrl))
            {
                _siteUrl.Value = _currentSettings.SiteUrl;

                // The token check is queued through UiContext.Execute rather than awaited, so
                // LoadConfig returns before any network call finishes. If the saved Tokens text is
                // null or not JSON, JObject.Parse throws and the catch only logs it.
                UiContext.Execute(async () =>
                {
                    try
                    {
                        // Modules are re-fetched only when the token check passes and the stored
                        // settings Version is below 4.
                        if (await CheckTokensAsync(new OAuthResult(null, JObject.Parse(_currentSettings.Tokens))) && _currentSettings.Version < 4)
                        {
                            // Make sure we have sepcial REST format for modules
                            _modState.Value = "Modules need to be refreshed, please wait...";

                            await RefreshModulesAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex);
                    }
                });
            }

            // Copy current selection ignoring new items
            if (_currentSettings.Modules?.Any() == true)
            {
                // Items wrap the settings' own module objects, so toggling one in the grid reaches
                // the same object through Modules_ItemSelectedChanged.
                _modules.Items.Clear();
                foreach (var module in _currentSettings.Modules)
                {
                    _modules.Items.Add(new OptionList.ListItem(module, module.LabelPlural, module.Enabled, _modules));
                }
            }
        }

        /// <summary>
        /// Runs on every PropertyChanged of the three text boxes and again after each authorization
        /// attempt; it controls only the Authorize button.
        /// </summary>
        private void ValidateConfig(object sender, EventArgs e)
        {
            // Requires at least two characters across username and password combined, e.g. one in
            // each (a box not filled in yet counts as empty), and a site URL that parses as absolute.
            _authorize.Enabled = (_username.Value?.Length ?? 0) + (_password.Value?.Length ?? 0) >= 2
                                 && Uri.TryCreate(_siteUrl.Value, UriKind.Absolute, out var _);
        }

        private void CreateControls()
        {
            var _ = (SugarCrmAddin)Addin;

            _siteUrl = new TextBox
            {
                Label = "Site url"
            };

            _username = new TextBox
            {
                Label = "Username"
            };

            _password = new TextBox
            {
                Label = "Password",
                IsPassword = true
            };

            _username.PropertyChanged += ValidateConfig;
            _password.PropertyChanged += ValidateConfig;
            _siteUrl.PropertyChanged += ValidateConfig;

            _authorize = new Button
            {
                Enabled = false,
                Label = "Authorize"
            };
            _authorize.Clicked += Authorize_Clicked;

            _authState = new Tip
            {
                Value = "Not authorized"
            };

            _listModules = new Button
            {
                Label = "List modules",
                Enabled = false
            };
            _listModules.Clicked += async (sender, e) => { await RefreshModulesAsync().ConfigureAwait(false); };

            _modState = new Tip
            {
                Value = ""
            };

            // Starts from DefaultModules.All with every item selected. The list stays disabled
            // until a token check succeeds.
            _modules = new OptionList(DefaultModules.All)
            {
                Enabled = false,
                Label = "Modules",
                ListType = OptionList.OptionListType.Grid
            };
            foreach (var item in _modules.Items)
            {
                item.Selected = true;
            }

            _modules.ItemSelectedChanged += Modules_ItemSelectedChanged;

            _controls.Clear();
            _controls.AddRange(new BaseControl[] { _siteUrl, _username, _password, _authorize, _authState, _listModules, _modState, _modules });
        }

        private void Modules_ItemSelectedChanged(object sender, OptionList.ListItemChangedEventArgs e)
        {
            // Check if we should check or uncheck actually selected module
            var module = e.Item.Value as SugarCrmModule;
            if (module != null)
            {
                // Only modules already in the saved settings are updated, matched by ordinal name,
                // and with duplicate names only the first one changes. Toggling a default item
                // that is not in the settings changes nothing.
                var inConfig = _currentSettings.Modules?.FirstOrDefault(m => m.Name.Equals(module.Name, StringComparison.Ordinal));
                if (inConfig != null)
                {
                    inConfig.Enabled = e.Item.Selected;
                }
            }
        }

        private async Task RefreshModulesAsync()
        {
            try
            {
                // Every input is locked during the fetch. The finally block unlocks all of them
                // except Authorize, which stays off until ValidateConfig next runs.
                _authorize.Enabled = _listModules.Enabled = _modules.Enabled = _siteUrl.Enabled = _username.Enabled = _password.Enabled = false;
                _modState.Value = "Getting metadata...";

                var types = await SugarCrmAddin.GetModulesAsync(_apiClient);
                foreach (var module in types)
                {
                    // Carries each selection over by name. For example, a saved module that was
                    // disabled stays disabled, while a module not in the saved list comes in
                    // enabled.
                    module.Enabled = _currentSettings.Modules?.FirstOrDefault(m => m.Name == module.Name)?.Enabled ?? true;
                }

                _currentSettings.Modules = types.ToArray();
                _modules.Items.Clear();
                foreach (var module in _currentSettings.Modules)
                {
                    _modules.Items.Add(new OptionList.ListItem(module, module.LabelPlural, module.Enabled, _modules));
                }

                _modState.Value = "";
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                // Shows only the first non-empty line of the message. For example,
                // "Timeout\r\nDetails" becomes "Failed to list modules: Timeout". If the message
                // holds nothing but line breaks, the text ends after the colon.
                _modState.Value = "Failed to list modules: " + ex.Message.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            }
            finally
            {
                _listModules.Enabled = _modules.Enabled = _siteUrl.Enabled = _username.Enabled = _password.Enabled = true;
            }
        }

        /// <summary>
        /// An async void event handler: the catch blocks below must absorb every failure, since
        /// nothing awaits it.
        /// </summary>
        private async void Authorize_Clicked(object sender, EventArgs e)
        {
            try
            {
                _authorize.Enabled = _listModules.Enabled = _modules.Enabled = _siteUrl.Enabled = _username.Enabled = _password.Enabled = false;

                var url = _siteUrl.Value;
                // Strips one trailing slash so that appended paths don't double it. For example, a
                // value ending "crm/" becomes "crm", but one ending "crm//" still keeps a slash.
                if (url.EndsWith("/", StringComparison.Ordinal))
                {
                    url = url.Substring(0, url.Length - 1);
                }

                var request = new OAuthParams
                {
                    ClientId = "sugar",
                    TokenUri = url + "/rest/v11/oauth2/token",
                    ClientSecret = "",
                    GrantType = "password",
                    CustomParams = new Dictionary<string, string>
                    {
                        {"platform", "crmv"}
                    }
                };

                var content = request.CreatePasswordTokenParameters(_username.Value, _password.Value);

                var tokens = await OAuthProvider.Default.RequestAccessToken(content, request.TokenUri);

                Logger.Trace("Received tokens: " + (string.IsNullOrEmpty(tokens?.AccessToken) ? "none" : "access token present"));

                // SiteUrl is stored only once an access token arrives, because CheckTokensAsync
                // builds the token endpoint and API base address from _currentSettings.SiteUrl.
                if (!string.IsNullOrEmpty(tokens?.AccessToken))
                {
                    _currentSettings.SiteUrl = url;
                }

                if (await CheckTokensAsync(tokens))
                {
                    await RefreshModulesAsync();
                }
            }
            catch (HttpRequestException ex)
            {
                Logger.Exception(ex);
                _authState.Value = "Authorization failed. Check the server and try again.";
            }
            catch (HttpResponseException ex)
            {
                Logger.Exception(ex);

                try
                {
                    // A 404 points to a wrong address. Otherwise the response body is read as
                    // JSON, preferring error_message over error and falling back to the status
                    // code; a parse failure lands in the inner catch with that same fallback text.
                    if (HttpStatusCode.NotFound == ex.StatusCode)
                    {
                        _authState.Value = "Authorization failed. Check the server address and try again.";
                        return;
                    }

                    // Maybe there's additional info
                    var json = JObject.Parse(ex.Content);
                    var msg = (string)json["error_message"];
                    if (!string.IsNullOrEmpty(msg))
                    {
                        _authState.Value = "Authorization error: " + msg;
                        return;
                    }

                    msg = (string)json["error"];
                    if (!string.IsNullOrEmpty(msg))
                    {
                        _authState.Value = "Authorization failed. Error: " + msg;
                        return;
                    }

                    _authState.Value = string.Format("Authorization failed. Error {0}", ex.StatusCode);
                }
                catch (Exception)
                {
                    // No luck
                    _authState.Value = string.Format("Authorization failed. Error {0}", ex.StatusCode);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _authState.Value = "Could not authorize: " + ex.Message.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            }
            finally
            {
                // Unlocks only the text boxes. ValidateConfig then decides Authorize, while List
                // modules and the grid keep whatever CheckTokensAsync set.
                _siteUrl.Enabled = _username.Enabled = _password.Enabled = true;
                ValidateConfig(sender, e);
            }
        }

        private async Task<bool> CheckTokensAsync(OAuthResult tokens)
        {
            // A missing access token or refresh token fails at once, without any network call, and
            // disables module listing.
            if (string.IsNullOrEmpty(tokens?.AccessToken))
            {
                _authState.Value = "Not authorized.";
                _listModules.Enabled = _modules.Enabled = false;

                return false;
            }

            if (string.IsNullOrEmpty(tokens?.RefreshToken))
            {
                _authState.Value = "Invalid token, reauthorization required.";
                _listModules.Enabled = _modules.Enabled = false;

                return false;
            }

            // The comparison is case-sensitive, so only an exact lowercase "bearer" is rewritten
            // in the token JSON.
            if ("bearer" == tokens.TokenType)
            {
                //Remap for apporpriate http client handling
                tokens.Json["token_type"] = "Bearer";
            }

            _authState.Value = "Checking authorization...";

            _authorize.Enabled = _listModules.Enabled = _modules.Enabled = _siteUrl.Enabled = _username.Enabled = _password.Enabled = false;

            // Tokens are written before the ping, so they are persisted whenever Storage is set,
            // even if the ping then fails.
            _currentSettings.Tokens = (tokens.Json).ToString();
            if (_currentSettings.Storage != null)
            {
                await _currentSettings.Save().ConfigureAwait(true);
            }

            // A new OAuthClient is built on each call, with the same client id, token endpoint and
            // extra parameter as the request in Authorize_Clicked.
            _oAuth = new OAuthClient(Addin.GetDescription(), Addin.GetIcons(), SugarCrmAddin.IsRefreshRequiredAsync)
            {
                ClientId = "sugar",
                ClientSecret = "",
                TokenEndpoint = new Uri(_currentSettings.SiteUrl + "/rest/v11/oauth2/token"),
                Tokens = tokens,
                ExtraParameters = new[]
                {
                    new KeyValuePair<string, string>("platform", "crmv")
                }
            };
            // When the client refreshes tokens, they go back through CheckTokensAsync, which
            // persists them and replaces _oAuth and _apiClient with new instances.
            _oAuth.TokensChanged += (sender, e) =>
            {
                if ("bearer" == _oAuth.Tokens.TokenType)
                {
                    //Remap for apporpriate http client handling
                    _oAuth.Tokens.Json["token_type"] = "Bearer";
                }

                UiContext.Execute(async () =>
                {
                    try
                    {
                        await CheckTokensAsync(_oAuth.Tokens).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex);
                        _authState.Value = "Not authorized.";
                    }
                });
            };

            // Each request passes through AuthorizingHandler wrapped around the add-in's logging
            // handler. That handler is given _oAuth's retry check, its access-token getter and the
            // "Bearer" scheme.
            _apiClient = HttpClientFactory.Default.CreateHttpClient(hch =>
                new AuthorizingHandler(
                    ((SugarCrmAddin)Addin).CreateLoggingHttpHandler(hch),
                    _oAuth.RetryRequired,
                    _oAuth.GetAccessTokenAsync, "Bearer"));
            // The trailing slash matters for Uri resolution: with it, "ping" resolves to
            // .../rest/v11/ping; without it, "ping" would replace the v11 segment.
            _apiClient.BaseAddress = new Uri(_currentSettings.SiteUrl + "/rest/v11/");

            try
            {
                await _apiClient.GetForResultAsString("ping");
            }
            catch (Exception ex)
            {
                var msg = ex.Message;

                // Let's try to understand the error
                if (ex is HttpResponseException httpEx && !string.IsNullOrEmpty(httpEx.Content))
                {
                    try
                    {
                        var json = JObject.Parse(httpEx.Content);

                        msg = (string)json["error_message"];
                        if (string.IsNullOrEmpty(msg))
                        {
                            msg = (string)json["error"];
                        }

                        if (string.IsNullOrEmpty(msg))
                        {
                            if (HttpStatusCode.NotFound == httpEx.StatusCode)
                            {
                                msg = "Check server address and try again";
                            }
                            else
                            {
                                msg = httpEx.Message;
                            }
                        }
                    }
                    catch
                    {
                        // Failed, abort
                    }
                }

                _authState.Value = "Authorization required: " + msg;
                _siteUrl.Enabled = _username.Enabled = _password.Enabled = true;
                ValidateConfig(this, EventArgs.Empty);

                return false;
            }

            _authState.Value = "Authorized";
            // Clears the credentials once the ping succeeds; only the password grant needs them.
            _username.Value = _password.Value = "";
            _listModules.Enabled = _modules.Enabled = _siteUrl.Enabled = _username.Enabled = _password.Enabled = true;
            ValidateConfig(this, EventArgs.Empty);

            return true;
        }

        /// <summary>
        /// _disposed turns repeat calls into no-ops. When disposing is false, the method only sets
        /// the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _apiClient?.Dispose();
                    _apiClient = null;
                    _oAuth?.Dispose();
                    _oAuth = null;
                }

                _disposed = true;
            }
        }

        public void Dispose()
        {
            // Не изменяйте этот код. Разместите код очистки в методе "Dispose(bool disposing)".
            Dispose(disposing: true);
            // Tells the garbage collector not to run a finalizer for this object, since cleanup
            // has already happened.
            GC.SuppressFinalize(this);
        }
    }
}
