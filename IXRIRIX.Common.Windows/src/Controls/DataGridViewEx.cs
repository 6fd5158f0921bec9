using System.Linq;
using System.Windows.Forms;

namespace IXRIRIX.Common.Windows.Controls
{
    // A DataGridView whose row selection can be switched off and that can tell the height showing all rows.
    public class DataGridViewEx : DataGridView
    {
        public bool SelectionEnabled { get; set; } = true;

        public event System.EventHandler RowCountChanged;

        // Header plus every visible row plus the borders, so no vertical scrollbar is needed.
        public int CalcRecommendedHeight()
        {
            var rows = Rows.Cast<DataGridViewRow>().Where(r => r.Visible).Sum(r => r.Height);
            var header = ColumnHeadersVisible ? ColumnHeadersHeight : 0;
            return header + rows + (Height - ClientSize.Height) + 1;
        }

        protected override void OnRowsAdded(DataGridViewRowsAddedEventArgs e)
        {
            base.OnRowsAdded(e);
            RowCountChanged?.Invoke(this, System.EventArgs.Empty);
        }

        protected override void OnRowsRemoved(DataGridViewRowsRemovedEventArgs e)
        {
            base.OnRowsRemoved(e);
            RowCountChanged?.Invoke(this, System.EventArgs.Empty);
        }

        protected override void OnSelectionChanged(System.EventArgs e)
        {
            if (!SelectionEnabled)
                ClearSelection();
            base.OnSelectionChanged(e);
        }
    }
}
