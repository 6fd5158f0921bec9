/*
 * Builds the settings page controls for authorization, enabled record types and pictures, and
 * moves their state to and from stored settings. LoadConfig must run before SaveConfig or
 * Authorize, since both read the settings object it assigns. Authorization replaces the OAuth
 * client and runs with a cancel button shown. It then probes the API with a one-record list to
 * report whether the tokens work. The same probe runs in the background on load when tokens were
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;

namespace CrmAddin.JobAdder
{
    public class JobAdderConfig : CrmConfiguration
    {
        public JobAdderConfig(JobAdderAddin addin) : base(addin)
        {
            CreateControls();
        }

        /// <summary>
        /// A new array is returned on each access, so callers cannot change the list itself.
        /// </summary>
        public override BaseControl[] Controls { get => _controls.ToArray(); }
        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Tokens come from the live OAuth client; with no client or no tokens, null is stored.
            _currentSettings.OAuthTokens = _oauth?.Tokens?.Json?.ToString();
            // Selected values that are not strings are stored as null.
            _currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
            _currentSettings.IncludePictures = _IncludePictures.Selected;
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // Without storage, defaults are used; those settings hold no storage of their own, so
            // calling Save on them would throw.
            _currentSettings = storage == null
                ? new JobAdderSettings()
                : await JobAdderSettings.LoadAsync(storage).ConfigureAwait(false);

            if (!string.IsNullOrEmpty(_currentSettings.OAuthTokens))
            {
                InitOAuthClient();
                // The probe is not awaited, so LoadConfig returns at once and the tip changes when
                // the probe finishes.
                _ = Task.Run(async () => _authState.Value = await GetOAuthStateAsync(_oauth));
            }
            else
            {
                _authState.Value = "Not authorized";
            }

            // When no list was saved, every supported record type is enabled.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? JobAdderAddin.SupportedRecordTypeNames;

            _IncludePictures.Selected = _currentSettings.IncludePictures;
        }

        private void CreateControls()
        {
            _authorize = new Button
            {
                Label = "Authorize...",
            };
            _authorize.Clicked += Authorize_Clicked;

            _cancelAuth = new Button
            {
                Label = "Cancel",
                Visible = false,
            };
            _cancelAuth.Clicked += CancelAuth_Clicked;

            _authState = new Tip()
            {
                Value = "Not authorized",
            };

            _IncludePictures = new OptionButton()
            {
                Type = OptionButton.OptionButtonType.CheckBox,
                Label = "Include pictures (slow)",
            };

            _enabledEntityNames = new OptionList(JobAdderAddin.SupportedRecordTypeNames)
            {
                Label = "Entities",
                ListType = OptionList.OptionListType.ComboBox,
            };
            // This runs from the constructor before any load, so _currentSettings is still null
            // and all supported names start selected.
            _enabledEntityNames.SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? JobAdderAddin.SupportedRecordTypeNames;

            _controls.Clear();
            _controls.AddRange(new BaseControl[]
            {
                _authorize,
                _cancelAuth,
                _authState,
                _enabledEntityNames,
                _IncludePictures,
            });
        }

        private async void Authorize_Clicked(object sender, EventArgs e)
        {
            try
            {
                _authorize.Visible = false;
                // Any previous canceller is disposed before a new one is created for this attempt.
                _authCanceller?.Dispose();
                _authCanceller = new CancellationTokenSource();
                _cancelAuth.Visible = true;

                InitOAuthClient();
                await _oauth.AuthorizeAsync(_authCanceller.Token);
                _authState.Value = await GetOAuthStateAsync(_oauth);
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
                // The buttons are restored and the canceller disposed however the attempt ended.
                _cancelAuth.Visible = false;
                _authorize.Visible = true;
                _authCanceller.Dispose();
            }
        }

        private void CancelAuth_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Cancel on an already disposed source throws ObjectDisposedException, which the
                // empty catch swallows when the button is pressed after the attempt ended.
                _authCanceller?.Cancel();
            }
            catch { }
        }

        private void InitOAuthClient()
        {
            _oauth = JobAdderAddin.CreateOAuthClient(_currentSettings);
        }

        private async Task<string> GetOAuthStateAsync(OAuthClient oauth)
        {
            try
            {
                var client = (Addin as JobAdderAddin).CreateApiClient(oauth);
                // Listing one contact (page 1, size 1, so Offset 0 and Limit 1) is a cheap call;
                // any exception it raises is logged and its message shown.
                await client.ListAsync("contacts", 1, 1, DateTime.Today).ConfigureAwait(false);

                return "Authorized";
            }
            catch(Exception ex)
            {
                Logger.Exception(ex);
                return "Not authorized. Error: " + ex.Message;
            }
        }

        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private OptionButton _IncludePictures;
        private Button _authorize;
        private Button _cancelAuth;
        private Tip _authState;
        private OptionList _enabledEntityNames;
        private CancellationTokenSource _authCanceller;
        private OAuthClient _oauth;
        private JobAdderSettings _currentSettings;
    }
}
