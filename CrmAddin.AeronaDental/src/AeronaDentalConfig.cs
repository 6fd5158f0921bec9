/*
 * Edits the add-in's connection settings through four text boxes. LoadConfig reads the stored
 * settings, or fresh defaults, into the boxes and keeps that object. SaveConfig copies the box
 * values back onto the same object and writes it out, so fields without a box, such as Version and
 * AuthToken, keep their loaded values. LoadConfig has to run before SaveConfig, because only it
 * assigns _currentSettings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.AeronaDental
{
    public class AeronaDentalConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private TextBox _apiUrl;
        private TextBox _username;
        private TextBox _password;
        private TextBox _pin;
        private AeronaDentalSettings _currentSettings;

        public AeronaDentalConfig(AeronaDentalAddin addin) : base(addin)
        {
            CreateControls();
        }

        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.ApiUrl = _apiUrl.Value;
            // The stored URL is passed through AddSuffix("/"), the same treatment the API client
            // applies before using it as a base address.
            _currentSettings.ApiUrl = _currentSettings.ApiUrl.AddSuffix("/");
            _currentSettings.Username = _username.Value;
            _currentSettings.Password = _password.Value;
            _currentSettings.Pin = _pin.Value;
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _currentSettings = storage != null
                ? await AeronaDentalSettings.LoadAsync(storage).ConfigureAwait(false)
                : new AeronaDentalSettings();

            _apiUrl.Value = _currentSettings.ApiUrl;
            _username.Value = _currentSettings.Username;
            _password.Value = _currentSettings.Password;
            _pin.Value = _currentSettings.Pin;
        }

        private void CreateControls()
        {
            _apiUrl = new TextBox { Label = "API URL" };
            _username = new TextBox { Label = "Username" };
            _password = new TextBox { Label = "Password", IsPassword = true };
            _pin = new TextBox { Label = "PIN", IsPassword = true };

            // Clearing first keeps the list at exactly these four controls if this method runs
            // again.
            _controls.Clear();
            _controls.AddRange(new BaseControl[] {_apiUrl, _username, _password, _pin});
        }
    }
}
