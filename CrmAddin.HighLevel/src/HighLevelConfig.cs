/*
 * Configuration panel with an Authorize button, a Cancel button shown only while authorizing, and
 * a status tip. LoadConfig must run first, because it sets the settings object that SaveConfig,
 * InitOAuthClient and the status probe all use. Authorizing builds an OAuth client from those
 * settings, runs authorization under a cancellation source that the Cancel button triggers, then
 * probes the API by listing one contact and shows the outcome. SaveConfig writes the client's
 * current tokens back into the settings before storing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;


namespace CrmAddin.HighLevel
{
    public class HighLevelConfig : CrmConfiguration
    {
        /// <summary>
        /// Controls are exposed in this order: authorize, cancel, status.
        /// </summary>
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private Button _authorize;
        private Button _cancelAuth;
        private Tip _authState;
        /// <summary>
        /// One source per authorization attempt, replaced on every click and disposed when the
        /// attempt ends.
        /// </summary>
        private CancellationTokenSource _authCanceller;
        private OAuthClient _oauth;
        private HighLevelSettings _currentSettings;

        public HighLevelConfig(HighLevelAddin addin) : base(addin)
        {
            CreateControls();
        }

        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // With no client or no tokens this stores null, so saving clears any previously stored
            // tokens.
            _currentSettings.OAuthTokens = _oauth?.Tokens?.Json?.ToString();

            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // A null storage yields default settings with no tokens.
            _currentSettings = storage == null
                ? new HighLevelSettings()
                : await HighLevelSettings.LoadAsync(storage).ConfigureAwait(false);

            // Stored tokens rebuild the client and probe it in the background; the task is not
            // awaited, so LoadConfig returns before the status tip is updated.
            if (!string.IsNullOrEmpty(_currentSettings.OAuthTokens))
            {
                InitOAuthClient();
                Task.Run(async () => _authState.Value = await GetOAuthStateAsync(_oauth).ConfigureAwait(true));
            }
            else
            {
                _authState.Value = "Not authorized";
            }
        }

        private void CreateControls()
        {
            var addin = Addin as HighLevelAddin;

            _authorize = new Button {Label = "Authorize..."};
            _authorize.Clicked += Authorize_Clicked;

            _cancelAuth = new Button { Label = "Cancel", Visible = false };
            _cancelAuth.Clicked += CancelAuth_Clicked;

            _authState = new Tip { Value = "Not authorized" };

            _controls.Clear();
            _controls.AddRange(new BaseControl[] { _authorize, _cancelAuth, _authState });
        }

        /// <summary>
        /// async void event handler: every exception is caught inside, so none escapes to the
        /// caller of the event.
        /// </summary>
        private async void Authorize_Clicked(object sender, EventArgs e)
        {
            try
            {
                _authorize.Visible = false;

                // The previous attempt's source is disposed before it is replaced.
                _authCanceller?.Dispose();
                _authCanceller = new CancellationTokenSource();

                _cancelAuth.Visible = true;

                InitOAuthClient();

                // A TaskCanceledException from here is reported as a cancelled authorization
                // rather than as an error.
                await _oauth.AuthorizeAsync(_authCanceller.Token);

                _authState.Value = await GetOAuthStateAsync(_oauth);
            }
            catch (TaskCanceledException)
            {
                _authState.Value = "Authorization cancelled";
            }
            catch (Exception ex)
            {
                _authState.Value = $"Error: {ex.Message}";
            }
            finally
            {
                _cancelAuth.Visible = false;
                _authorize.Visible  = true;

                // The source is disposed here, so a later Cancel click calls Cancel on a disposed
                // source; the catch in CancelAuth_Clicked swallows the ObjectDisposedException
                // that results.
                _authCanceller.Dispose();
            }
        }

        private void CancelAuth_Clicked(object sender, EventArgs e)
        {
            try
            {
                _authCanceller?.Cancel();
            }
            catch
            {
                // ignored
            }
        }
        private void InitOAuthClient()
        {
            _oauth = ((HighLevelAddin)Addin).CreateOAuthClient(_currentSettings);
        }
        
        /// <summary>
        /// Probes access by listing one contact modified within the last day for the configured
        /// location; success means "Authorized", and any exception is logged and shown in the
        /// returned text.
        /// </summary>
        private async Task<string> GetOAuthStateAsync(OAuthClient oauth)
        {
            try
            {
                await ((HighLevelAddin)Addin).InitializeClientV2(oauth).ListContacts(_currentSettings.LocationId, 1,1,DateTime.Now.AddDays(-1)).ConfigureAwait(false);
                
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
