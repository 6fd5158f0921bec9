using System;
using System.Drawing;

namespace IXRIRIX.Common.Graphics.Default
{
    public class DefaultBrush : IBrush, IDisposable
    {
        public Brush Brush { get; }

        public DefaultBrush(Brush brush)
        {
            Brush = brush;
        }

        public void Dispose()
        {
            Brush?.Dispose();
        }
    }
}
