using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXRIRIX.Common.Windows.Controls
{
    // A label whose text is drawn in its font scaled to fill the label, placed by Alignment and LineAlignment.
    public class FontScalingLabel : Control
    {
        public FontScalingLabel()
        {
            ResizeRedraw = true;
        }

        public StringAlignment Alignment { get; set; }

        public StringAlignment LineAlignment { get; set; }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (string.IsNullOrEmpty(Text))
                return;

            var size = e.Graphics.MeasureString(Text, Font);
            var scale = Math.Min(ClientSize.Width / size.Width, ClientSize.Height / size.Height);
            using (var font = new Font(Font.FontFamily, Math.Max(1, Font.Size * scale), Font.Style, Font.Unit))
            using (var brush = new SolidBrush(ForeColor))
            using (var format = new StringFormat { Alignment = Alignment, LineAlignment = LineAlignment })
                e.Graphics.DrawString(Text, font, brush, ClientRectangle, format);
        }
    }
}
