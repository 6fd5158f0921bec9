using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.Common.Events;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Storage;

namespace CrmAddin.QuabeRex
{
    /// <summary>
    /// Configuration for the QV Accelerate add-in.
    /// 
    /// The constructor creates all configuration controls and adds them to the Controls list.
    /// 
    /// LoadConfig() loads the settings from storage into the controls; it may be passed a null argument,
    /// in which case default settings are used.
    /// 
    /// SaveConfig() copies the control values into the settings and saves them to storage,
    /// leaving the extension empty when it matches the host telephone number.
    /// </summary>
    public class QuabeRexConfig : CrmConfiguration
    {
        /// <summary>
        /// Read from the add-in on each use, so a change to the host number takes effect on the
        /// next load or save.
        /// </summary>
        private string HostTel => ((QuabeRexAddin)Addin).HostTel;

        private EventsConfigHelper _eventConfigHelper = new EventsConfigHelper();

        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private TextBox _ApiKey;
        private TextBox _Subdomain;
        private TextBox _AccountManager;
        private TextBox _extensionNumber;
        private QuabeRexSettings _currentSettings;

        public override BaseControl[] Controls => _controls.ToArray();


        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Event settings are written first; the fields below are then set on the same settings
            // object before it is stored.
            _eventConfigHelper.SaveSettings(_currentSettings, true);
            _currentSettings.ApiKey = _ApiKey.Value;
            _currentSettings.Subdomain = _Subdomain.Value;
            _currentSettings.AccountManager = _AccountManager.Value;
            // An extension equal to the host number, or null, is stored as null so the host number
            // stays the default.
            _currentSettings.Extension =
                _extensionNumber.Value?.Equals(HostTel) ?? true ? null : _extensionNumber.Value;
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // With no storage, defaults are used instead of reading config.json.
            _currentSettings = storage == null ? new QuabeRexSettings() : 
                await QuabeRexSettings.LoadAsync(storage).ConfigureAwait(false);
            _ApiKey.Value = _currentSettings.ApiKey;
            _Subdomain.Value = _currentSettings.Subdomain;
            _AccountManager.Value = _currentSettings.AccountManager;
            // An empty stored extension shows the host number, which SaveConfig turns back into
            // null.
            _extensionNumber.Value = _currentSettings.Extension.OrDefaultIfNullOrEmpty(HostTel);
            _eventConfigHelper.LoadSettings(_currentSettings);
        }
        private void CreateControls()
        {
            var addin = (QuabeRexAddin)Addin;
            // Settings are still null when the constructor runs, so these start empty until
            // LoadConfig fills them.
            _ApiKey = new TextBox { Label = "API key", Value = _currentSettings?.ApiKey ?? "", IsPassword = true };
            _Subdomain = new TextBox { Label = "Subdomain", Value = _currentSettings?.Subdomain ?? "" };
            _AccountManager = new TextBox
                { Label = "Account manager (email address)", Value = _currentSettings?.AccountManager ?? "" };
            _extensionNumber = new TextBox { Label = "Extension" };

            _controls.Clear();
            _controls.AddRange(new BaseControl[]{_ApiKey, _Subdomain, _AccountManager, _extensionNumber });
            // The automatic call-pop control is left out; it is matched by its label text, so
            // renaming that label brings it back.
            _controls.AddRange(_eventConfigHelper.EventControls
                .Where(x => x.Label != "Calls to pop automatically"));
        }

        public QuabeRexConfig(QuabeRexAddin addin) : base(addin)
        {
            CreateControls();
        }
    }
}
