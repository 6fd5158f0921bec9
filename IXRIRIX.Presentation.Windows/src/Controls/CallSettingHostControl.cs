using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using IXRIRIX.Common;
using IXRIRIX.Presentation.ViewModels;
using PropertyViewModel = IXRIRIX.Presentation.ViewModels.ProfileSettingViewModel.ProfileSettingPropertyViewModel;

namespace IXRIRIX.Presentation.Windows.Controls
{
    // The editor of one call setting: a captioned editor per property, writing into the property's EditValue.
    public class CallSettingHostControl : UserControl
    {
        private readonly TableLayoutPanel _table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, AutoScroll = true };

        public CallSettingHostControl()
        {
            _table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            Controls.Add(_table);
        }

        public void Setup(IEnumerable<PropertyViewModel> properties)
        {
            Reset();
            _table.SuspendLayout();
            foreach (var p in properties.OrderBy(o => o.Ordinal))
            {
                AddRow(new Label { Text = p.TranslatedDescription, AutoSize = true, Margin = new Padding(3, 8, 3, 0) });
                AddRow(CreateEditor(p));
            }

            _table.ResumeLayout();
        }

        public void Reset()
        {
            foreach (var c in _table.Controls.OfType<Control>().ToArray())
                c.Dispose();
            _table.Controls.Clear();
            _table.RowStyles.Clear();
            _table.RowCount = 0;
        }

        private void AddRow(Control c)
        {
            _table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            _table.Controls.Add(c, 0, _table.RowCount++);
        }

        private static Control CreateEditor(PropertyViewModel p)
        {
            if (!p.IsSimple)
                return new Label { Text = p.ComplexStringRepresentation, AutoSize = true };

            switch (p.EditorType)
            {
                case ProfileSettingPropertyEditorType.Toggle:
                    var check = new CheckBox { Checked = p.EditValue is bool b && b, AutoSize = true };
                    check.CheckedChanged += (s, e) => p.EditValue = check.Checked;
                    return check;
                case ProfileSettingPropertyEditorType.Choice:
                    var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Anchor = AnchorStyles.Left | AnchorStyles.Right };
                    combo.Items.AddRange(p.ChoiceSource?.Cast<object>().ToArray() ?? new object[0]);
                    combo.SelectedIndex = p.ChoiceIndex;
                    combo.SelectedIndexChanged += (s, e) => p.ChoiceIndex = combo.SelectedIndex;
                    return combo;
                case ProfileSettingPropertyEditorType.Numeric:
                    var number = new NumericUpDown { Minimum = p.MinIntValue ?? int.MinValue, Maximum = p.MaxIntValue ?? int.MaxValue };
                    number.Value = Convert.ToDecimal(p.EditValue ?? 0);
                    number.ValueChanged += (s, e) => p.EditValue = (int)number.Value;
                    return number;
                default:
                    var text = new TextBox { Text = Convert.ToString(p.EditValue), Anchor = AnchorStyles.Left | AnchorStyles.Right };
                    text.TextChanged += (s, e) => p.EditValue = text.Text;
                    return text;
            }
        }
    }
}
