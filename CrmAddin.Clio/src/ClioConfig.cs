/*
 * Builds the add-in's settings screen and moves its values to and from ClioSettings storage.
 * LoadConfig must run before SaveConfig, because SaveConfig writes into the settings object that
 * LoadConfig creates. The Authorize button runs an OAuth flow through a client made by
 * CreateRefreshFlowClient. CheckToken then calls the who-am-i endpoint and shows either the
 * signed-in user or the reason for failure in the status tip. Tokens are held in _tokens and in
 * the OAuth client, and every token change is copied into the settings and saved when those
 * settings came from storage.
 */
using CrmAddin.Clio.Api;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Clio
{
    public class ClioConfig : CrmConfiguration, IDisposable
    {
        private TextBox _urlTextBox;
        private TextBox _clientIdTextBox;
        private TextBox _clientSecretTextBox;
        private Button _authorizeButton;
        private Button _cancelAuthButton;
        private Tip _authStateTip;
        private OptionList _telSearchStyle;
        private Tip _telSearchExample;
        private List<BaseControl> _controls = new List<BaseControl>();
        private ClioSettings _currentSettings;
        private OAuthClient _oauthClient;
        /// <summary>
        /// Latest tokens, set by LoadConfig, by the authorize flow and by TokensChanged; each new
        /// OAuth client is handed these.
        /// </summary>
        private OAuthResult _tokens;
        /// <summary>
        /// Non-null only while an authorization is running; the Cancel button relies on this.
        /// </summary>
        private CancellationTokenSource _cts;
        private OptionList _enabledEntityNames;

        public ClioConfig(ClioAddin addin) : base(addin)
        {
            CreateControls();
        }
        /// <summary>
        /// Returns a fresh array copy of the control list on each call.
        /// </summary>
        public override BaseControl[] Controls { get { return _controls.ToArray(); } }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Selected values that are not strings become null through the as cast.
            _currentSettings.EnabledEntityTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
            _currentSettings.Url = _urlTextBox.Value;
            _currentSettings.ClientId = _clientIdTextBox.Value;
            _currentSettings.ClientSecret = _clientSecretTextBox.Value;
            // Null when no OAuth client has been created, which clears any stored tokens.
            _currentSettings.Tokens = _oauthClient?.Tokens?.Json?.ToString();
            _currentSettings.TelSearchStyle = _telSearchStyle.Value as string;

            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // Without storage the defaults are used and their Storage stays null, so later token
            // changes are not written back.
            _currentSettings = storage != null ? await ClioSettings.LoadAsync(storage).ConfigureAwait(false) : new ClioSettings();
            _urlTextBox.Value = _currentSettings.Url;
            _clientIdTextBox.Value = _currentSettings.ClientId;
            _clientSecretTextBox.Value = _currentSettings.ClientSecret;

            if (!string.IsNullOrEmpty(_currentSettings.Tokens))
            {
                // _tokens must be set before the client is created, because
                // CreateRefreshFlowClient hands it to the new client.
                _tokens = new OAuthResult(null, JObject.Parse(_currentSettings.Tokens), null);
                CreateRefreshFlowClient(_currentSettings.Url, _currentSettings.ClientId, _currentSettings.ClientSecret);
                // Not awaited, so loading does not wait on the network; the outcome appears only
                // in the status tip.
                _ = Task.Run(async () => { await CheckToken().ConfigureAwait(false); });
            }
            // Missing entity settings default to both People and Companies.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledEntityTypeNames ?? new string[] { "People", "Companies" };
            _telSearchStyle.Value = _currentSettings.TelSearchStyle ?? "";
        }

        private async Task CheckToken()
        {
            // With no token JSON or no access token there is nothing to test, so the status simply
            // reads Not authorized.
            if (string.IsNullOrEmpty(_tokens?.Json?.ToString()))
            {
                _authStateTip.Value = "Not authorized";
                return;
            }
            try
            {
                if (string.IsNullOrEmpty(_tokens.AccessToken))
                {
                    _authStateTip.Value = "Not authorized";
                    return;
                }
                _oauthClient.Tokens = _tokens;
                // Builds an API client whose handler takes access tokens from the OAuth client
                // using the Bearer scheme. It uses the URL currently in the text box, not the
                // saved one.
                var apiClient = new ApiClient(HttpClientFactory.Default.CreateHttpClient(hch => new AuthorizingHandler(
                    ((ClioAddin)Addin).CreateLoggingHttpHandler(hch),
                    _oauthClient.RetryRequired,
                    _oauthClient.GetAccessTokenAsync,
                    scheme: "Bearer")),
                _urlTextBox.Value);
                try
                {
                    // ConfigureAwait(true) resumes on the captured context before the status tip
                    // is updated.
                    var me = await apiClient.WhoAmIAsync().ConfigureAwait(true);
                    _authStateTip.Value = "Authorized as " + me.Name;
                }
                catch (ClioForbiddenException)
                {
                    // A 403 means the token was accepted but lacks the permission for the user
                    // endpoint.
                    _authStateTip.Value = "Failed to get user info. Check that your Clio Developer App has the 'Read Users' API permission";
                }
                catch (ClioRestException e)
                {
                    _authStateTip.Value = "Failed to get user info. " + e.Message;
                }
            }
            catch (Exception e)
            {
                // Any other failure, such as a network or token error, is logged and shown after
                // Not authorized.
                Logger.Exception(e);
                _authStateTip.Value = "Not authorized. " + e.Message;
            }
        }

        private void CreateControls()
        {
            _urlTextBox = new TextBox() { Label = "Url" };
            _clientIdTextBox = new TextBox() { Label = "Client id" };
            _clientSecretTextBox = new TextBox() { Label = "Client secret", IsPassword = true };
            _authorizeButton = new Button() { Label = "Authorize" };
            _authorizeButton.Clicked += AuthorizeButton_Clicked;
            _cancelAuthButton = new Button() { Label = "Cancel", Visible = false };
            _cancelAuthButton.Clicked += CancelAuthButton_Clicked;
            _authStateTip = new Tip() { Value = "Not authorized" };
            _telSearchStyle = new OptionList(new string[] { "E.164", "Display format", "Dial format" })
            {
                Label = "Telephone number format for searches",
                ListType = OptionList.OptionListType.SelectionBox
            };
            _telSearchExample = new Tip() { Label = "(select from above)" };
            _telSearchStyle.ItemSelectedChanged += (sender, e) =>
            {
                // Only a newly selected item updates the example.
                if (!e.Item.Selected) return;

                // Builds a sample number from the owner's own number by appending a run of digits
                // counting up from 1, as many as the country's RemainderMax; with RemainderMax 3
                // the digits 123 are added. With no owner number, null is passed to GetSearchTel.
                var myTel = ((ClioAddin)Addin).Host.OwnerContactExt?.Number?.ToPhoneNumber();
                if (myTel != null)
                {
                    myTel = ((ClioAddin)Addin).Host.ParseNumber(myTel.DialString + string.Join("", Enumerable.Range(1, myTel.FormattingArea?.Country?.RemainderMax ?? 0).Select((n) => n.ToString(System.Globalization.CultureInfo.InvariantCulture).Right(1))));
                }

                // GetSearchTel formats the sample in the style whose label was selected.
                _telSearchExample.Value = ClioAddin.GetSearchTel(myTel, e.Item.Label);
            };

            _enabledEntityNames = new OptionList(new string[] { "People", "Companies" }) { Label = "Entities", ListType = OptionList.OptionListType.Grid };
            // _currentSettings is still null when this runs from the constructor, so both entities
            // start selected until LoadConfig sets them.
            _enabledEntityNames.SelectedValues = _currentSettings?.EnabledEntityTypeNames ?? new string[] { "People", "Companies" };

            _controls.Clear();
            // Controls returns the controls in this order.
            _controls.AddRange(new BaseControl[] { _urlTextBox, _clientIdTextBox, _clientSecretTextBox, _authorizeButton, _cancelAuthButton, _authStateTip, _telSearchStyle, _telSearchExample, _enabledEntityNames });
        }

        /// <summary>
        /// An async void event handler; every exception is caught here so none escapes. The
        /// Authorize and Cancel buttons swap visibility while it runs, and finally swaps them back
        /// whatever the outcome.
        /// </summary>
        private async void AuthorizeButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                _cancelAuthButton.Visible = true;
                _authorizeButton.Visible = false;
                _authStateTip.Value = "Authorizing...";
                // The token is cancelled after five minutes, and it is the same token the Cancel
                // button cancels.
                _cts = new CancellationTokenSource(TimeSpan.FromMinutes(5));
                // A fresh client is made from the current text boxes, so an edited URL or edited
                // credentials take effect.
                CreateRefreshFlowClient(_urlTextBox.Value, _clientIdTextBox.Value, _clientSecretTextBox.Value);
                var result = await _oauthClient.AuthorizeAsync(_cts.Token).ConfigureAwait(true);
                _tokens = result;
                await CheckToken().ConfigureAwait(true);
            }
            catch (OperationCanceledException ex)
            {
                Logger.Warning(ex.Message);
                _authStateTip.Value = "Authorization cancelled";
            }
            catch (UserFriendlyException ex)
            {
                Logger.Exception(ex);
                _authStateTip.Value = "Authorization failed. " + ex.Message;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _authStateTip.Value = "Authorization failed";
            }
            finally
            {
                _cancelAuthButton.Visible = false;
                _cts.Dispose();
                // Cleared so that a later Cancel click knows no flow is running.
                _cts = null;
                _authorizeButton.Visible = true;
            }
        }

        private void CancelAuthButton_Clicked(object sender, EventArgs e)
        {
            // With no flow running, the click only restores the buttons.
            if (_cts == null)
            {
                _cancelAuthButton.Visible = false;
                _authorizeButton.Visible = true;
                return;
            }

            // Cancels the token passed to AuthorizeAsync; the click handler's finally block then
            // restores the buttons.
            _cts.Cancel();
        }

        private void CreateRefreshFlowClient(string baseUrl, string clientId, string secret)
        {
            // The previous client is disposed before it is replaced, so only one is live.
            _oauthClient?.Dispose();
            _oauthClient = ClioAddin.CreateOAuthClient(baseUrl, clientId, secret, ((ClioAddin)Addin).WebServer, _tokens);
            // Each token change, such as a refresh, updates _tokens and the settings. The settings
            // are saved at once when they came from storage, and that save task is not awaited.
            _oauthClient.TokensChanged += (sender, e) => {
                _tokens = _oauthClient.Tokens;
                if (_tokens?.Json?.ToString() != null)
                {
                    _currentSettings.Tokens = _tokens.Json.ToString();
                    if (_currentSettings.Storage != null)
                    {
                        _currentSettings.Save();
                    }
                }
            };
        }

        #region IDisposable Support
        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes repeated Dispose calls do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    _cts?.Dispose();
                    _oauthClient?.Dispose();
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
