using System;
using System.Windows.Forms;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json;

namespace IXRIRIX.Addins.Windows.Controls
{
    // The inactivity add-in's settings page: idle seconds before Away, and the availability set while the session is locked.
    public class InactivityConfigControl : UserControl, IAddinConfigControl
    {
        private readonly NumericUpDown _timeout = new NumericUpDown { Minimum = 1, Maximum = 86400, Top = 0 };
        private readonly ComboBox _availability = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Top = 30, DataSource = Enum.GetValues(typeof(Availability)) };

        public InactivityConfigControl(InactivityAddin addin)
        {
            Controls.AddRange(new Control[] { _timeout, _availability });
        }

        public void Disable() => Enabled = false;

        public void LoadConfig(string config)
        {
            var c = config.IsNullOrEmpty() ? new InactivityAddin.InactivityConfiguration() : JsonConvert.DeserializeObject<InactivityAddin.InactivityConfiguration>(config);
            _timeout.Value = Math.Max(_timeout.Minimum, Math.Min(_timeout.Maximum, c.TimeoutSeconds));
            _availability.SelectedItem = c.UserAvailability;
        }

        public string SaveConfig() => JsonConvert.SerializeObject(new InactivityAddin.InactivityConfiguration
        {
            TimeoutSeconds = (int)_timeout.Value,
            UserAvailability = _availability.SelectedItem is Availability a ? a : Availability.Break,
        });

        public void Destroy() => Dispose();
    }
}
