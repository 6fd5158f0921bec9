/*
 * Runs the add-in's settings screen. The controls are built once; LoadConfig fills them from
 * stored settings and reports the authorization state, the Authorize button runs the OAuth sign-in
 * and records the company id, and SaveConfig writes the controls and the current tokens back.
 * LoadConfig must run before SaveConfig or Authorize, since _currentSettings is only set there.
 * Clients are built through the add-in's own factories, so the screen checks authorization the
 * same way the add-in does when it loads.
 */
using CrmAddin.QuickBooksOnline.Api;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.Activities;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;

namespace CrmAddin.QuickBooksOnline
{
    public class QuickBooksOnlineConfig : CrmConfiguration
    {
        private Button _authorize;
        private Button _cancelAuth;
        private Tip _authState;
        /// <summary>
        /// Filled only by CreateControls; Controls hands out a copy as an array.
        /// </summary>
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private OptionList _enabledEntityNames;
        private OptionButton _Sandbox;
        private CancellationTokenSource _authCanceller;
        private OAuthClient _oauth;
        private QuickBooksOnlineSettings _currentSettings;
        
        public override BaseControl[] Controls => _controls.ToArray();

        public QuickBooksOnlineConfig(QuickBooksOnlineAddin addin) : base(addin)
        {
            CreateControls();
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Tokens come from the OAuth client last created on this screen; if none was created,
            // null is saved, which clears the stored tokens.
            _currentSettings.OAuthTokens = _oauth?.Tokens?.Json?.ToString();
            _currentSettings.Sandbox = _Sandbox.Selected;
            _currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues
                .Select(v => v as string)
                .ToArray();
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _currentSettings = storage == null
                ? new QuickBooksOnlineSettings()
                : await QuickBooksOnlineSettings.LoadAsync(storage).ConfigureAwait(false);
            _Sandbox.Selected = _currentSettings.Sandbox;

            // The status is only checked when tokens are stored; the check makes a real API call
            // in the background and updates the tip when it returns.
            if (!string.IsNullOrEmpty(_currentSettings.OAuthTokens))
            {
                // Init OAuth client
                InitOAuthClient();

                // See if we're authorized currently
                _ = Task.Run(async () => _authState.Value = await GetOAuthStateAsync(_oauth).ConfigureAwait(true));
            }
            else
            {
                _authState.Value = "Not authorized";
            }
            // Null names mean no choice was ever saved, so all supported types are selected.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? QuickBooksOnlineAddin.SupportedRecordTypeNames;
        }

        private void CreateControls()
        {
            _authorize = new Button()
            {
                Label = "Authorize..."
            };
            _authorize.Clicked += Authorize_Clicked;
            _cancelAuth = new Button()
            {
                Label = "Cancel",
                Visible = false
            };
            _cancelAuth.Clicked += CancelAuth_Clicked;
            _authState = new Tip()
            {
                Value = "Not authorized"
            };
            _Sandbox = new OptionButton()
            {
                Label = "Sandbox Mode",
                Type = OptionButton.OptionButtonType.CheckBox
            };
            _enabledEntityNames = new OptionList(QuickBooksOnlineAddin.SupportedRecordTypeNames)
            {
                Label = "Entities",
                ListType = OptionList.OptionListType.Grid
            };
            // Runs from the constructor while _currentSettings is still null, so all supported
            // types start selected until LoadConfig applies the stored ones.
            _enabledEntityNames.SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? QuickBooksOnlineAddin.SupportedRecordTypeNames;

            _controls.Clear();
            _controls.AddRange(new BaseControl[] { _authorize, _cancelAuth, _authState, _Sandbox, _enabledEntityNames });
        }

        /// <summary>
        /// Hides Authorize and shows Cancel, and the finally block restores both whatever the
        /// outcome. The handler is async void, so every failure has to be caught here; the
        /// catch-all shows it in the status tip.
        /// </summary>
        private async void Authorize_Clicked(object sender, EventArgs e)
        {
            try
            {
                _authorize.Visible = false;
                _authCanceller?.Dispose();
                _authCanceller = new CancellationTokenSource();
                _cancelAuth.Visible = true;

                // Copied before the client is built because CreateOAuthClient picks its
                // credentials by the Sandbox flag.
                _currentSettings.Sandbox = _Sandbox.Selected;

                // Init OAuth client
                InitOAuthClient();

                // Do authorize
                var result = await _oauth.AuthorizeAsync(_authCanceller.Token).ConfigureAwait(true);

                // Get the company ID
                var queryParams = HttpUtility.ParseQueryString(result.FormResult.Uri.Query);
                // The sign-in redirect carries the company id as realmId in its query; it is kept
                // in the settings for API paths and stored by SaveConfig.
                _currentSettings.CompanyId = queryParams["realmId"];

                // Update status
                _authState.Value = await GetOAuthStateAsync(_oauth).ConfigureAwait(true);
            }
            catch (TaskCanceledException)
            {
                // Cancelled auth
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
                // The Cancel button is hidden by then; CancelAuth_Clicked also swallows any
                // exception that Cancel throws.
                _authCanceller.Dispose();
            }
        }

        private void CancelAuth_Clicked(object sender, EventArgs e)
        {
            try
            {
                _authCanceller?.Cancel();
            }
            catch { }
        }

        private void InitOAuthClient()
        {
            // Replaces any earlier client; its TokensChanged handler saves tokens only if
            // _currentSettings was loaded from storage.
            _oauth = QuickBooksOnlineAddin.CreateOAuthClient(_currentSettings, ((this.Addin) as QuickBooksOnlineAddin).WebServer);
        }

        private async Task<string> GetOAuthStateAsync(OAuthClient oauth)
        {
            try
            {
                // A one-off API client makes the same company-info call that the add-in's Load
                // makes; any exception, including an authorization failure, is logged and reported
                // as not authorized with its message.
                var apiClient = ((this.Addin) as QuickBooksOnlineAddin).CreateApiClient(oauth, _currentSettings);
                _ = await apiClient.GetList($"companyinfo/{_currentSettings.CompanyId}").ConfigureAwait(false);
                return "Authorized";
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                return "Not authorized. Error: " + ex.Message;
            }
        }
    }
}
