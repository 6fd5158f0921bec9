using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace IXRIRIX.Common.Windows.Controls
{
    // A label drawn on a rounded rectangle of RoundedColor.
    public class RoundedLabel : Label
    {
        public Color RoundedColor { get; set; } = SystemColors.Control;

        protected override void OnPaint(PaintEventArgs e)
        {
            var r = ClientRectangle;
            var d = System.Math.Max(2, System.Math.Min(10, System.Math.Min(r.Width, r.Height) - 1));
            using (var path = new GraphicsPath())
            using (var brush = new SolidBrush(RoundedColor))
            {
                path.AddArc(r.X, r.Y, d, d, 180, 90);
                path.AddArc(r.Right - d - 1, r.Y, d, d, 270, 90);
                path.AddArc(r.Right - d - 1, r.Bottom - d - 1, d, d, 0, 90);
                path.AddArc(r.X, r.Bottom - d - 1, d, d, 90, 90);
                path.CloseFigure();
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                e.Graphics.FillPath(brush, path);
            }

            base.OnPaint(e);
        }
    }
}
