using System.Collections.Generic;
using System.Windows.Forms;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Windows.CrmAddins;
using IXRIRIX.Common.Windows.Extensions;

namespace CrmAddins.Telleren
{
    // Shows an add-in's configuration controls, one row each, with OK and Cancel.
    public class AddinConfig : Form
    {
        private readonly TableLayoutPanel _table = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2 };

        public AddinConfig()
        {
            var ok = new System.Windows.Forms.Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            var cancel = new System.Windows.Forms.Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            Controls.AddRange(new System.Windows.Forms.Control[] { _table, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public void PopulateConfig(IEnumerable<BaseControl> controls)
        {
            foreach (var ctrl in controls)
            {
                var control = WinFormsConfigControls.CreateControl(ctrl, out _, out var grow);
                var label = ctrl.NeedsLabel ? new Label { Text = ctrl.Label, AutoSize = true } : null;
                _table.AddRowControls(new RowStyle(SizeType.AutoSize), new System.Windows.Forms.Control[] { label, control });
                control.ApplySizingRules(1, 1, grow);
            }
        }
    }
}
