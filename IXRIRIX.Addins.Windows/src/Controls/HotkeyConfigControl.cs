using System.Linq;
using System.Windows.Forms;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Windows.Misc;
using Configuration = IXRIRIX.Common.Addin.Hotkey.Configuration;

namespace IXRIRIX.Addins.Windows.Controls
{
    // The hot key add-in's settings page: a key for making a call to the clipboard's number, answering and hanging up.
    public class HotkeyConfigControl : UserControl, IAddinConfigControl
    {
        private readonly ComboBox _makeCall = Picker(0);
        private readonly ComboBox _answer = Picker(30);
        private readonly ComboBox _hangup = Picker(60);

        public HotkeyConfigControl(HotkeyAddin addin)
        {
            Controls.AddRange(new Control[] { _makeCall, _answer, _hangup });
        }

        private static ComboBox Picker(int top)
        {
            var box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Top = top };
            box.Items.Add("");
            box.Items.AddRange(Hotkey.AvailableShortcuts.Select(s => (object)s.Id).ToArray());
            return box;
        }

        public void Disable() => Enabled = false;

        public void LoadConfig(string config)
        {
            var c = config.IsNullOrEmpty() ? new Configuration() : Configuration.Load(config);
            _makeCall.SelectedItem = c.MakeCallHotkey ?? "";
            _answer.SelectedItem = c.AnswerHotkey ?? "";
            _hangup.SelectedItem = c.HangupHotkey ?? "";
        }

        public string SaveConfig() => new Configuration
        {
            MakeCallHotkey = _makeCall.SelectedItem as string,
            AnswerHotkey = _answer.SelectedItem as string,
            HangupHotkey = _hangup.SelectedItem as string,
        }.Save();

        public void Destroy() => Dispose();
    }
}
