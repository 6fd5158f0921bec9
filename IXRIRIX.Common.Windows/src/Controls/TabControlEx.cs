using System.Drawing;
using System.Windows.Forms;

namespace IXRIRIX.Common.Windows.Controls
{
    // A flat TabControl: tabs drawn on the control's background, the selected one in bold.
    public class TabControlEx : TabControl
    {
        public TabControlEx()
        {
            DrawMode = TabDrawMode.OwnerDrawFixed;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            var selected = e.Index == SelectedIndex;
            using (var back = new SolidBrush(selected ? Color.White : BackColor))
                e.Graphics.FillRectangle(back, e.Bounds);
            using (var font = new Font(Font, selected ? FontStyle.Bold : FontStyle.Regular))
                TextRenderer.DrawText(e.Graphics, TabPages[e.Index].Text, font, e.Bounds, ForeColor);
            base.OnDrawItem(e);
        }
    }
}
