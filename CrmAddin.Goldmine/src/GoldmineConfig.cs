/*
 * Provides the user and password text boxes for the add-in's settings page. The constructor builds
 * the controls, LoadConfig fills them from stored settings or defaults, and SaveConfig copies
 * their values back into that same settings object before writing it. LoadConfig must therefore
 * run before SaveConfig.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Goldmine
{
    public class GoldmineConfig : CrmConfiguration
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private TextBox _username;
        private TextBox _password;

        private GoldmineSettings _currentSettings;

        public override BaseControl[] Controls { get { return _controls.ToArray(); } }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // set the settings so changes are reflected in the instance.
            _currentSettings.User = _username.Value;
            _currentSettings.Password = _password.Value;
            
            // This writes a settings object separate from GoldmineAddin.Settings; the addin picks
            // up the saved credentials when its Load reads the storage.
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // Without storage the fields show default settings.
            _currentSettings = storage==null? new GoldmineSettings() : await GoldmineSettings.LoadAsync(storage).ConfigureAwait(false);
            
            // copy to the controls
            _username.Value = _currentSettings.User;
            _password.Value = _currentSettings.Password;
        }

        private void CreateControls()
        {
            _username = new TextBox {Label = "User"};
            _password = new TextBox {Label = "Password", IsPassword = true};
            _controls.Clear();
            // The list is cleared before adding, so the page always shows exactly these two
            // fields.
            _controls.AddRange(new BaseControl[]{_username, _password});
        }

        public GoldmineConfig(GoldmineAddin addin) : base(addin)
        {
            CreateControls();
        }
    }
}
