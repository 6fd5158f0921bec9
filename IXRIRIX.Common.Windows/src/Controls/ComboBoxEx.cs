using System.Collections.Generic;
using System.Windows.Forms;

namespace IXRIRIX.Common.Windows.Controls
{
    // A combo box that keeps the full list of its items; setting AllItems fills the list.
    public class ComboBoxEx : ComboBox
    {
        private List<object> _allItems = new List<object>();

        public List<object> AllItems
        {
            get => _allItems;
            set
            {
                _allItems = value ?? new List<object>();
                Items.Clear();
                Items.AddRange(_allItems.ToArray());
            }
        }
    }
}
