/*
 * Shows subdomain, username and password fields for the add-in and moves their values between the
 * text boxes and stored settings. LoadConfig must run before SaveConfig, because saving writes
 * into the settings object that loading creates.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.FuseMetrix
{
    public class FuseMetrixConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private TextBox _subdomain;
        private TextBox _username;
        private TextBox _password;
        private FuseMetrixSettings _currentSettings;

        public FuseMetrixConfig(FuseMetrixAddin addin) : base(addin)
        {
            CreateControls();
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the control list.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Only these three fields are overwritten; other loaded settings, such as Version, are
            // saved back unchanged.
            _currentSettings.Subdomain = _subdomain.Value;
            _currentSettings.Username = _username.Value;
            _currentSettings.Password = _password.Value;

            return _currentSettings.SaveTo(storage);
        }

        public async override Task LoadConfig(IKeyValueStorage storage)
        {
            // Without storage, the fields show default settings.
            _currentSettings = storage == null ? new FuseMetrixSettings() : await FuseMetrixSettings.LoadAsync(storage).ConfigureAwait(false);

            _subdomain.Value = _currentSettings.Subdomain;
            _username.Value = _currentSettings.Username;
            _password.Value = _currentSettings.Password;
        }

        private void CreateControls()
        {
            _subdomain = new TextBox { Label = "Subdomain" };
            _username = new TextBox { Label = "Username" };
            // Password text is masked in the input.
            _password = new TextBox { Label = "Password", IsPassword = true };

            _controls.Clear();
            _controls.AddRange(new BaseControl[] { _subdomain, _username, _password });
        }
    }
}
