/*
 * Wraps a System.Drawing Pen behind IPen and disposes that pen along with the wrapper.
 */
using System;
using System.Drawing;

namespace IXRIRIX.Common.Graphics.Default
{
    public class DefaultPen : IPen, IDisposable
    {
        public Pen Pen { get; }

        public DefaultPen(Pen pen)
        {
            Pen = pen;
        }

        public void Dispose()
        {
            Pen?.Dispose();
        }
    }
}
