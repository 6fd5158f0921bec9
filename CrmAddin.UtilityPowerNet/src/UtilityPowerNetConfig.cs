/*
 * Builds a two-field host and port configuration form and moves values between it and the stored
 * settings. The constructor creates the text boxes, LoadConfig fills them from storage or from
 * defaults when there is none, and SaveConfig copies the edited text back into the settings object
 * LoadConfig produced. SaveConfig relies on that object, so LoadConfig has to run first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.UtilityPowerNet
{
    public class UtilityPowerNetConfig : CrmConfiguration
    {
        public override BaseControl[] Controls
        {
            // Returns a new array on each read, so callers can't change the internal list.
            get { return _controls.ToArray(); }
        }

        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private TextBox _host;
        private TextBox _port;
        private UtilityPowerNetSettings _currentSettings;

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.Host = _host.Value;
            // Text that doesn't parse leaves port at 0, e.g. "abc" or an empty box saves Port 0.
            int.TryParse(_port.Value, out int port);
            _currentSettings.Port = port;
            // Writes to the storage passed in, not to the one the settings were loaded from; a
            // null storage throws ArgumentNullException.
            return _currentSettings.SaveTo(storage);
        }
        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                _currentSettings = new UtilityPowerNetSettings();
            }
            else
            {
                _currentSettings = await UtilityPowerNetSettings.LoadAsync(storage).ConfigureAwait(false);
            }
            // Overwrites whatever the constructor put in the boxes with the loaded values.
            _host.Value = _currentSettings.Host;
            _port.Value = Convert.ToString(_currentSettings.Port);
        }
        private void CreateControls()
        {
            _host = new TextBox
            {
                Label = "Call Handler Host",
                Value = _currentSettings?.Host ?? ""
            };
            _port = new TextBox
            {
                Label = "Call Handler Port",
                Value = Convert.ToString(_currentSettings?.Port) ?? "8300"
            };

            // Clearing first keeps the list at exactly these two controls if this runs again.
            _controls.Clear();
            _controls.AddRange(new BaseControl[]
            {
                _host,
                _port,
            });
        }

        public UtilityPowerNetConfig(UtilityPowerNetAddin addin)
            : base(addin)
        {
            CreateControls();
        }
    }
}
