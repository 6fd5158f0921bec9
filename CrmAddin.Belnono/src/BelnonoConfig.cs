/*
 * Configuration form for the add-in: URL fields, two radio options that choose app password or
 * token auth, and a grid of record types to enable. LoadConfig must run before SaveConfig, since
 * it sets _currentSettings, which SaveConfig writes into and saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Belnono
{
    public class BelnonoConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private TextBox _apiUrl;
        private TextBox _popUrl;
        private TextBox _username;
        private TextBox _appPassword;
        private TextBox _authToken;
        private OptionButton _appPasswordAuth;
        private OptionButton _tokenAuth;
        private OptionList _enabledEntityNames;
        /// <summary>
        /// Null until LoadConfig runs. The settings object that SaveConfig changes and stores.
        /// </summary>
        private BelnonoSettings _currentSettings;

        public override BaseControl[] Controls => _controls.ToArray();

        public BelnonoConfig(BelnonoAddin addin)
            : base(addin)
        {
            // Runs before any settings are loaded, so the entity list starts with every supported
            // type selected.
            CreateControls();
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.ApiUrl = _apiUrl.Value;
            _currentSettings.AppUrl = _popUrl.Value;
            _currentSettings.Username = _username.Value;
            _currentSettings.AppPassword = _appPassword.Value;
            // The token is kept only while token auth is selected. A null token makes the add-in
            // use app password auth on its next load. Username and password are saved either way.
            _currentSettings.AuthToken = _tokenAuth.Selected ? _authToken.Value : null;
            // Any selected value that is not a string is stored as null.
            _currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // Without storage the form shows defaults.
            _currentSettings = storage == null ? new BelnonoSettings() : await BelnonoSettings.LoadAsync(storage).ConfigureAwait(false);
            _apiUrl.Value = _currentSettings.ApiUrl;
            _popUrl.Value = _currentSettings.AppUrl;
            _username.Value = _currentSettings.Username;
            _appPassword.Value = _currentSettings.AppPassword;
            _authToken.Value = _currentSettings.AuthToken;
            // A stored token turns on the token option. With no token the app password option
            // keeps its initial selection.
            _tokenAuth.Selected = !string.IsNullOrEmpty(_currentSettings.AuthToken);
            // Stored settings with no record type list fall back to all supported types.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? BelnonoAddin.SupportedRecordTypeNames;
        }

        private void CreateControls()
        {
            _apiUrl = new TextBox { Label = "API URL" };
            _popUrl = new TextBox { Label = "App URL" };
            _username = new TextBox { Label = "Username" };
            _appPassword = new TextBox { Label = "App password", IsPassword = true };
            // The username and password fields are subordinate to this option, and the token field
            // to the token option.
            _appPasswordAuth = new OptionButton
            {
                Type = OptionButton.OptionButtonType.Radio,
                Label = "Use app password authentication",
                Selected = true,
                SubordinateControls = new[] { _username, _appPassword },
            };
            _authToken = new TextBox { Label = "Auth token", IsPassword = true, Enabled = false };
            _tokenAuth = new OptionButton
            {
                Type = OptionButton.OptionButtonType.Radio,
                Label = "Use token authentication",
                Selected = false,
                SubordinateControls = new[] { _authToken },
            };
            _enabledEntityNames = new OptionList(BelnonoAddin.SupportedRecordTypeNames) { Label = "Entities", ListType = OptionList.OptionListType.Grid, SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? BelnonoAddin.SupportedRecordTypeNames };
            _controls.Clear();
            // This order sets how the form lays out: each auth option is followed by its own
            // fields.
            _controls.AddRange(
                new BaseControl[]
                {
                    _apiUrl,
                    _popUrl,
                    _appPasswordAuth,
                    _username,
                    _appPassword,
                    _tokenAuth,
                    _authToken,
                    _enabledEntityNames,
                });
        }
    }
}
