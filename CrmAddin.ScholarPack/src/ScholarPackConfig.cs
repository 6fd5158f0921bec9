/*
 * Drives the add-in's settings dialog. The constructor builds five controls, LoadConfig fills them
 * from storage, and SaveConfig writes the tokens, sandbox flag and selected entity names back. The
 * Authorize button runs an interactive OAuth flow that the Cancel button can abort. Every step
 * shares _currentSettings and _oauth, and both the authorize flow and SaveConfig dereference
 * _currentSettings, so LoadConfig must run first. The authorization tip is refreshed by a test
 * staff list request through a fresh API client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Validation;

namespace CrmAddin.ScholarPack
{
    /// <summary>
    /// Allows configuration of the ScholarPack connection and other properties.
    /// </summary>
    public class ScholarPackConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        /// <summary>
        /// Returns a copy, so callers cannot change the internal list.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        public ScholarPackConfig(ScholarPackAddin addin) : base(addin)
        {
            CreateControls();
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Tokens come from the live OAuth client, so a flow completed in this dialog gets
            // saved. With no client the stored tokens become null.
            _currentSettings.OAuthTokens = _oauth?.Tokens?.Json?.ToString();
            _currentSettings.Sandbox = _Sandbox.Selected;
            // Selected values that are not strings become null entries.
            _currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _currentSettings = storage == null ? new ScholarPackSettings() : (await ScholarPackSettings.LoadAsync(storage).ConfigureAwait(false));
            _Sandbox.Selected = _currentSettings.Sandbox;

            // A client is built only when tokens were stored. The check runs on the thread pool
            // without being awaited, so LoadConfig returns before the tip shows its result.
            if (!string.IsNullOrEmpty(_currentSettings.OAuthTokens))
            {
                InitOAuthClient();
                // Authorization has been done previously, check credentials in the background.
                Task.Run(async () => _authState.Value = await GetOAuthStateAsync(_oauth).ConfigureAwait(true));
            }
            else
            {
                _authState.Value = "Not authorized";
            }

            // Stored null means no selection was ever saved, so every supported type starts
            // selected.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? ScholarPackAddin.SupportedRecordTypeNames;
        }

        private void CreateControls()
        {
            var addin = (ScholarPackAddin)Addin;

            _authorize = new Button { Label = "Authorize..." };
            _authorize.Clicked += Authorize_Clicked;

            _cancelAuth = new Button { Label = "Cancel", Visible = false };
            _cancelAuth.Clicked += CancelAuth_Clicked;

            _authState = new Tip { Value = "Not authorized" };

            _Sandbox = new OptionButton() { Type = OptionButton.OptionButtonType.CheckBox, Label = "Sandbox mode" };

            // Falls back to all supported names while no settings are loaded yet.
            _enabledEntityNames = new OptionList(ScholarPackAddin.SupportedRecordTypeNames) { Label = "Entities", ListType = OptionList.OptionListType.Grid, SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? ScholarPackAddin.SupportedRecordTypeNames };

            _controls.Clear();
            _controls.AddRange(new BaseControl[] { _authorize, _cancelAuth, _authState, _Sandbox, _enabledEntityNames });
        }

        /// <summary>
        /// Async void event handler, so every exception is caught here and shown in the tip. A
        /// cancelled flow shows "Authorization cancelled". The finally block restores the buttons
        /// and disposes the canceller on every path.
        /// </summary>
        private async void Authorize_Clicked(object sender, EventArgs e)
        {
            try
            {
                _authorize.Visible = false;
                _authCanceller?.Dispose();
                _authCanceller = new CancellationTokenSource();
                _cancelAuth.Visible = true;

                InitOAuthClient();
                await _oauth.AuthorizeAsync(_authCanceller.Token).ConfigureAwait(true);
                _authState.Value = await GetOAuthStateAsync(_oauth).ConfigureAwait(true);
            }
            catch (TaskCanceledException)
            {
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
                _authCanceller.Dispose();
            }
        }

        private void CancelAuth_Clicked(object sender, EventArgs e)
        {
            // The canceller may already be disposed after a finished flow, so any exception from
            // Cancel is swallowed.
            try { _authCanceller?.Cancel(); }
            catch { }
        }

        private Button _authorize, _cancelAuth;
        private Tip _authState;
        private OptionList _enabledEntityNames;
        private OptionButton _Sandbox;

        private CancellationTokenSource _authCanceller;

        private OAuthClient _oauth;
        private ScholarPackSettings _currentSettings;

        private void InitOAuthClient()
        {
            _oauth?.Dispose();

            // Copies the checkbox into the settings before the client is built, so the client sees
            // the current sandbox choice even before it is saved.
            _currentSettings.Sandbox = _Sandbox.Selected;

            _oauth = ScholarPackAddin.CreateOAuthClient(_currentSettings, ((ScholarPackAddin)Addin).WebServer);
        }

        private async Task<string> GetOAuthStateAsync(OAuthClient oauth)
        {
            try
            {
                // Attempt a simple search to confirm that the credentials work.
                await ((ScholarPackAddin)Addin).CreateApiClient(oauth, _currentSettings).ListAsync("staff", 1, 10);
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
