/*
 * Shows the add-in's settings as four text boxes (URL, username, password and extension) and moves
 * values between those boxes and stored settings. The constructor creates the controls. LoadConfig
 * then reads SelnotorSettings and fills the boxes. SaveConfig writes the box values back into the
 * same settings object and saves it. LoadConfig must run before SaveConfig, because only
 * LoadConfig sets _currentSettings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Selnotor
{
    public class SelnotorConfig : CrmConfiguration
    {
        public override BaseControl[] Controls => _controls.ToArray();
        private TextBox _url;
        private TextBox _username;
        private TextBox _password;
        private TextBox _extensionNumber;
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private SelnotorSettings _currentSettings;
        /// <summary>
        /// Read through the owning add-in, so the fallback always reflects the host's current owner
        /// number.
        /// </summary>
        private string HostTel => (Addin as SelnotorAddin).HostTel;

        public SelnotorConfig(SelnotorAddin addin) : base(addin)
        {
            CreateControls();
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.Url = _url.Value;
            _currentSettings.Username = _username.Value;
            _currentSettings.Password = _password.Value;
            // A null box value, or one equal to the host number, is stored as null, so the setting
            // keeps following the host number. With HostTel "200", entering "200" stores null
            // while "201" stores "201".
            _currentSettings.Extension = _extensionNumber.Value?.Equals(HostTel) ?? true ? null : _extensionNumber.Value;

            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                _currentSettings = new SelnotorSettings();
            }
            else
            {
                _currentSettings = await SelnotorSettings.LoadAsync(storage).ConfigureAwait(false);
            }

            _url.Value = _currentSettings.Url;
            _username.Value = _currentSettings.Username;
            _password.Value = _currentSettings.Password;
            // An empty stored extension shows the host number, which the save step above turns
            // back into null.
            _extensionNumber.Value = _currentSettings.Extension.OrDefaultIfNullOrEmpty(HostTel);
        }

        private void CreateControls()
        {
            _url = new TextBox { Label = "URL" };
            _username = new TextBox { Label = "Username" };
            _password = new TextBox { Label = "Password", IsPassword = true };
            _extensionNumber = new TextBox { Label = "Extension" };
            _controls.Clear();
            _controls.AddRange(new BaseControl[]
            {
                _url,
                _username,
                _password,
                _extensionNumber,
            });
        }
    }
}
