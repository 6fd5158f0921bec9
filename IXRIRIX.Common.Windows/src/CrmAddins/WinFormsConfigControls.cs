using System;
using System.Linq;
using System.Windows.Forms;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Windows.Extensions;
using CrmButton = IXRIRIX.Common.CrmAddin.Button;
using CrmTextBox = IXRIRIX.Common.CrmAddin.TextBox;
using CrmTreeNode = IXRIRIX.Common.CrmAddin.TreeList.TreeNode;

namespace IXRIRIX.Common.Windows.CrmAddins
{
    // Builds the WinForms control for one control of a CRM add-in's settings page and keeps the two in step.
    public static class WinFormsConfigControls
    {
        // ts says whether the control's text is UI text (translatable) or data; grow whether it fills the row.
        public static Control CreateControl(BaseControl ctrl, out TranslatableState ts, out bool grow)
        {
            Control c;
            ts = TranslatableState.NotTranslatable;
            grow = true;
            switch (ctrl)
            {
                case Tip tip:
                    var label = new Label { Text = tip.Value ?? tip.Label, AutoSize = true, MaximumSize = new System.Drawing.Size(400, 0) };
                    if (tip.IsSubHeading)
                        label.Font = new System.Drawing.Font(label.Font, System.Drawing.FontStyle.Bold);
                    Bind(tip, nameof(Tip.Value), () => label.Text = tip.Value);
                    ts = TranslatableState.TranslatableStatic;
                    c = label;
                    break;
                case CrmTextBox tb:
                    var textBox = new System.Windows.Forms.TextBox { Text = tb.Value, UseSystemPasswordChar = tb.IsPassword, ReadOnly = tb.IsLocked };
                    textBox.TextChanged += (s, e) => tb.Value = textBox.Text;
                    Bind(tb, nameof(CrmTextBox.Value), () => { if (textBox.Text != tb.Value) textBox.Text = tb.Value; });
                    c = textBox;
                    break;
                case CrmButton b:
                    var button = new System.Windows.Forms.Button { Text = b.Label ?? b.Value, AutoSize = true };
                    button.Click += (s, e) => b.OnClick();
                    ts = TranslatableState.TranslatableStatic;
                    grow = b.IsWide;
                    c = button;
                    break;
                case OptionButton ob:
                    ButtonBase check = ob.Type == OptionButton.OptionButtonType.Radio
                        ? new RadioButton { Text = ob.Label, Checked = ob.Selected, AutoSize = true }
                        : new CheckBox { Text = ob.Label, Checked = ob.Selected, AutoSize = true };
                    EventHandler changed = (s, e) => ob.Selected = check is RadioButton r ? r.Checked : ((CheckBox)check).Checked;
                    if (check is RadioButton rb) rb.CheckedChanged += changed; else ((CheckBox)check).CheckedChanged += changed;
                    Bind(ob, nameof(OptionButton.Selected), () =>
                    {
                        if (check is RadioButton r) r.Checked = ob.Selected; else ((CheckBox)check).Checked = ob.Selected;
                    });
                    ts = TranslatableState.TranslatableStatic;
                    c = check;
                    break;
                case OptionList ol:
                    c = CreateList(ol);
                    break;
                case Progress p:
                    var bar = new ProgressBar();
                    Action update = () =>
                    {
                        bar.Style = p.Indeterminate ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous;
                        bar.Minimum = p.Min;
                        bar.Maximum = Math.Max(p.Min, p.Max);
                        bar.Value = Math.Min(bar.Maximum, Math.Max(bar.Minimum, p.Value));
                    };
                    update();
                    p.PropertyChanged += (s, e) => bar.SmartInvoke(update);
                    c = bar;
                    break;
                case FilePicker fp:
                    c = CreateFilePicker(fp);
                    break;
                case TreeList tl:
                    c = CreateTree(tl);
                    break;
                case FieldMap fm:
                    var grid = new DataGridView { AutoGenerateColumns = true, DataSource = fm.Mappings, Height = 200, AllowUserToAddRows = true };
                    c = grid;
                    break;
                default:
                    c = new Label { Text = ctrl.Value, AutoSize = true };
                    break;
            }

            c.Enabled = ctrl.Enabled;
            c.Visible = ctrl.Visible;
            Bind(ctrl, nameof(BaseControl.Enabled), () => c.Enabled = ctrl.Enabled);
            Bind(ctrl, nameof(BaseControl.Visible), () => c.Visible = ctrl.Visible);
            return c;
        }

        private static void Bind(BaseControl ctrl, string property, Action apply)
        {
            ctrl.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == property)
                    apply();
            };
        }

        private static Control CreateList(OptionList ol)
        {
            var items = ol.Items.Cast<object>().ToArray();
            switch (ol.ListType)
            {
                case OptionList.OptionListType.Grid:
                    var checkedList = new CheckedListBox { CheckOnClick = true, Height = 120 };
                    checkedList.Items.AddRange(items);
                    for (var i = 0; i < ol.Items.Count; i++)
                        checkedList.SetItemChecked(i, ol.Items[i].Selected);
                    checkedList.ItemCheck += (s, e) => ol.Items[e.Index].Selected = e.NewValue == CheckState.Checked;
                    return checkedList;
                case OptionList.OptionListType.SelectionBox:
                    var list = new ListBox { Height = 120 };
                    list.Items.AddRange(items);
                    list.SelectedIndex = ol.Items.IndexOf(ol.Items.FirstOrDefault(i => i.Selected));
                    list.SelectedIndexChanged += (s, e) => Select(ol, list.SelectedIndex);
                    return list;
                default:
                    var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
                    combo.Items.AddRange(items);
                    combo.SelectedIndex = ol.Items.IndexOf(ol.Items.FirstOrDefault(i => i.Selected));
                    combo.SelectedIndexChanged += (s, e) => Select(ol, combo.SelectedIndex);
                    ol.Items.ListChanged += (s, e) => combo.SmartInvoke(() =>
                    {
                        combo.Items.Clear();
                        combo.Items.AddRange(ol.Items.Cast<object>().ToArray());
                        combo.SelectedIndex = ol.Items.IndexOf(ol.Items.FirstOrDefault(i => i.Selected));
                    });
                    return combo;
            }
        }

        // Single selection: the chosen item becomes the only selected one.
        private static void Select(OptionList ol, int index)
        {
            for (var i = 0; i < ol.Items.Count; i++)
                ol.Items[i].Selected = i == index;
        }

        private static Control CreateFilePicker(FilePicker fp)
        {
            var panel = new TableLayoutPanel { ColumnCount = 2, RowCount = 1, AutoSize = true, Margin = Padding.Empty };
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            var text = new System.Windows.Forms.TextBox { Text = fp.Value, Dock = DockStyle.Fill };
            var browse = new System.Windows.Forms.Button { Text = "...", AutoSize = true };
            text.TextChanged += (s, e) => fp.Value = text.Text;
            Bind(fp, nameof(FilePicker.Value), () => { if (text.Text != fp.Value) text.Text = fp.Value; });
            browse.Click += (s, e) =>
            {
                using (var dlg = new OpenFileDialog { Filter = fp.Filter ?? string.Empty, InitialDirectory = Environment.GetFolderPath(fp.InitialDirectory), FileName = fp.Value ?? string.Empty })
                {
                    if (dlg.ShowDialog(panel.FindForm()) == System.Windows.Forms.DialogResult.OK)
                        text.Text = dlg.FileName;
                }
            };
            panel.Controls.Add(text, 0, 0);
            panel.Controls.Add(browse, 1, 0);
            return panel;
        }

        private static Control CreateTree(TreeList tl)
        {
            var tree = new TreeView { CheckBoxes = tl.WithCheckBoxes, Height = 200, HideSelection = false };
            Action<CrmTreeNode> add = n =>
            {
                var nodes = tree.Nodes;
                System.Windows.Forms.TreeNode tn = null;
                foreach (var part in n.Path.Split('\\'))
                {
                    tn = nodes.Cast<System.Windows.Forms.TreeNode>().FirstOrDefault(x => x.Text == part) ?? nodes.Add(part, part);
                    nodes = tn.Nodes;
                }
                tn.Tag = n;
                tn.Checked = n.Selected;
            };
            foreach (var n in tl.Nodes)
                add(n);
            tl.NodeAdded += (s, e) => tree.SmartInvoke(() => add(e.Node));
            tl.NodesCleared += (s, e) => tree.SmartInvoke(() => tree.Nodes.Clear());
            tl.NodeRemoved += (s, e) => tree.SmartInvoke(() =>
            {
                var found = tree.Nodes.Find(e.Node.Label, true).FirstOrDefault(x => x.Tag == e.Node);
                found?.Remove();
            });
            tree.AfterCheck += (s, e) =>
            {
                if (e.Node.Tag is CrmTreeNode n)
                    tl.SelectNode(n.Path, e.Node.Checked);
            };
            tree.AfterSelect += (s, e) =>
            {
                if (!tl.WithCheckBoxes && e.Node.Tag is CrmTreeNode n)
                    tl.SelectNode(n.Path, true);
            };
            tree.AfterExpand += (s, e) =>
            {
                if (e.Node.Tag is CrmTreeNode n)
                    tl.OnNodeExpanded(n);
            };
            return tree;
        }
    }
}
