/*
 * Backs the Mindbody add-in's settings form with four text boxes (API key, site ID, username,
 * password), which the constructor creates. LoadConfig reads a MindbodySettings object and copies
 * its values into the boxes. SaveConfig copies the box values back into that same object and
 * writes it to storage. SaveConfig relies on LoadConfig having run first, because _currentSettings
 * starts out null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Mindbody
{
    public class MindbodyConfig : CrmConfiguration
    {

        #region Overrides of CrmConfiguration

        /// <summary>
        /// ToArray returns a new array on each call, so callers cannot add to or remove from the
        /// internal list.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.ApiKey = _apiKey.Value;
            _currentSettings.SiteId = _siteId.Value;
            _currentSettings.Username = _username.Value;
            _currentSettings.Password = _password.Value;
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // A null storage gives a fresh MindbodySettings instead of a load, so the boxes then
            // show its default values.
            _currentSettings = storage != null ? await MindbodySettings.LoadAsync(storage).ConfigureAwait(false) : new MindbodySettings();
            _apiKey.Value = _currentSettings.ApiKey;
            _siteId.Value = _currentSettings.SiteId;
            _username.Value = _currentSettings.Username;
            _password.Value = _currentSettings.Password;
        }

        #endregion

        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private TextBox _apiKey;
        private TextBox _siteId;
        private TextBox _username;
        private TextBox _password;

        private MindbodySettings _currentSettings;

        #region Private methods

        private void CreateControls()
        {
            _apiKey = new TextBox { Label = "API key", IsPassword = true };
            _siteId = new TextBox { Label = "Site ID" };
            _username = new TextBox { Label = "Username" };
            _password = new TextBox { Label = "Password", IsPassword = true };

            // Clearing first keeps the list at exactly the four current boxes if this runs more
            // than once.
            _controls.Clear();
            _controls.AddRange(new[] { _apiKey, _siteId, _username, _password });
        }

        #endregion

        /// <summary>
        /// The controls exist from construction on, so Controls is filled before any load.
        /// </summary>
        public MindbodyConfig(MindbodyAddin addin) : base(addin)
        {
            CreateControls();
        }
    }
}
