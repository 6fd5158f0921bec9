using System.Drawing;
using System.Windows.Forms;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Windows.Controls
{
    // Lets the user tick which related data types are fetched; OK writes the ticks back to Enabled.
    public class RelatedDataTypePickerForm : Form
    {
        private readonly CheckedListBox _listBox = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false };
        private CrmRelatedDataRecordTypeViewModel[] _types = new CrmRelatedDataRecordTypeViewModel[0];

        public RelatedDataTypePickerForm()
        {
            Text = "Select data types";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ClientSize = new Size(300, 320);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(_listBox);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            ok.Click += (s, e) =>
            {
                for (var i = 0; i < _types.Length; i++)
                    _types[i].Enabled = _listBox.GetItemChecked(i);
            };
        }

        public void Setup(CrmRelatedDataRecordTypeViewModel[] types)
        {
            _types = types ?? new CrmRelatedDataRecordTypeViewModel[0];
            _listBox.Items.Clear();
            foreach (var t in _types)
                _listBox.Items.Add($"{t.AddinName}: {t.Name}", t.Enabled);
        }
    }
}
