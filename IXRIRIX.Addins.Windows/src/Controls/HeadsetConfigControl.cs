using System.Windows.Forms;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json;

namespace IXRIRIX.Addins.Windows.Controls
{
    // The headset add-in's settings page: call control by the headset's buttons on or off.
    public class HeadsetConfigControl : UserControl, IAddinConfigControl
    {
        private readonly CheckBox _enabled = new CheckBox { Text = "Control calls with the headset's buttons", AutoSize = true };

        public HeadsetConfigControl(HeadsetAddin addin)
        {
            Controls.Add(_enabled);
        }

        public void Disable() => _enabled.Enabled = false;

        public void LoadConfig(string config) =>
            _enabled.Checked = !config.IsNullOrEmpty() && JsonConvert.DeserializeObject<HeadsetAddin.Configuration>(config).Enabled;

        public string SaveConfig() => JsonConvert.SerializeObject(new HeadsetAddin.Configuration { Enabled = _enabled.Checked });

        public void Destroy() => Dispose();
    }
}
