using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IXRIRIX.Common.Windows.Components
{
    // Paints per-side borders (width and colour of each side) onto the controls it is given.
    public class BorderComponent : Component
    {
        private class Border
        {
            public Padding Widths;
            public Color Left = Color.Black, Top = Color.Black, Right = Color.Black, Bottom = Color.Black;
        }

        private readonly Dictionary<Control, Border> _borders = new Dictionary<Control, Border>();

        public BorderComponent(IContainer container)
        {
            container?.Add(this);
        }

        public void SetBorderWidths(Control control, Padding widths) => Get(control).Widths = widths;

        public void SetLeftBorderColor(Control control, Color color) => Get(control).Left = color;

        public void SetTopBorderColor(Control control, Color color) => Get(control).Top = color;

        public void SetRightBorderColor(Control control, Color color) => Get(control).Right = color;

        public void SetBottomBorderColor(Control control, Color color) => Get(control).Bottom = color;

        private Border Get(Control control)
        {
            if (!_borders.TryGetValue(control, out var border))
            {
                _borders[control] = border = new Border();
                control.Paint += ControlOnPaint;
            }

            control.Invalidate();
            return border;
        }

        private void ControlOnPaint(object sender, PaintEventArgs e)
        {
            var c = (Control)sender;
            var b = _borders[c];
            var w = b.Widths;
            var size = c.ClientSize;
            Fill(e.Graphics, b.Left, 0, 0, w.Left, size.Height);
            Fill(e.Graphics, b.Top, 0, 0, size.Width, w.Top);
            Fill(e.Graphics, b.Right, size.Width - w.Right, 0, w.Right, size.Height);
            Fill(e.Graphics, b.Bottom, 0, size.Height - w.Bottom, size.Width, w.Bottom);
        }

        private static void Fill(System.Drawing.Graphics g, Color color, int x, int y, int width, int height)
        {
            if (width <= 0 || height <= 0)
                return;
            using (var brush = new SolidBrush(color))
                g.FillRectangle(brush, x, y, width, height);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var c in _borders.Keys)
                    c.Paint -= ControlOnPaint;
                _borders.Clear();
            }

            base.Dispose(disposing);
        }
    }
}
