/*
 * Wraps a System.Drawing GraphicsPath behind IPath and converts each UcRectF to RectangleF before
 * adding a shape.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using IXRIRIX.Common.Graphics.Default.Extensions;
using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Common.Graphics.Default
{
    public class DefaultPath : IPath, IDisposable
    {
        public GraphicsPath GraphicsPath { get; }

        public DefaultPath(GraphicsPath graphicsPath)
        {
            // The wrapper takes ownership, and disposing it disposes this path.
            GraphicsPath = graphicsPath;
        }

        public void Dispose()
        {
            GraphicsPath?.Dispose();
        }

        public void AddEllipse(UcRectF rect)
        {
            GraphicsPath.AddEllipse(rect.ToRectangleF());
        }
        public void AddRectangle(UcRectF rect)
        {
            GraphicsPath.AddRectangle(rect.ToRectangleF());
        }
    }
}
