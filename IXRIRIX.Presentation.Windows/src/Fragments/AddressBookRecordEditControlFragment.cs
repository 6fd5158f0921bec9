using System.Windows.Forms;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Windows.Fragments
{
    // An address book record's fields, one row each: its name and a text box that edits its value.
    public class AddressBookRecordEditControlFragment : UserControl
    {
        private readonly TableLayoutPanel _table = new TableLayoutPanel { Dock = DockStyle.Fill, AutoSize = true, ColumnCount = 2 };
        private AddressBookRecordViewModel _recordViewModel;

        public AddressBookRecordEditControlFragment()
        {
            Controls.Add(_table);
        }

        public AddressBookRecordViewModel RecordViewModel
        {
            get => _recordViewModel;
            set
            {
                _recordViewModel = value;
                _table.Controls.Clear();
                foreach (var f in value.Fields)
                {
                    var box = new TextBox { Text = f.EditValue?.ToString() ?? string.Empty, Width = 250 };
                    box.TextChanged += (s, e) => f.EditValue = box.Text;
                    _table.Controls.Add(new Label { Text = f.TranslatedName ?? f.Name, AutoSize = true, Anchor = AnchorStyles.Left });
                    _table.Controls.Add(box);
                }
            }
        }
    }
}
