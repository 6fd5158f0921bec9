/*
 * Converts between System.Drawing sizes, points and rectangles and their CoreGraphics
 * counterparts, so AppKit geometry can pass to and from the platform-neutral code.
 */
using System.Drawing;

namespace MyWebWindow.Mac.Extensions;

public static class MacExtensions
{
    public static CoreGraphics.CGSize ToCGSize(this Size rect)
    {
        return new CoreGraphics.CGSize(rect.Width, rect.Height);
    }
    public static Size ToSize(this CoreGraphics.CGSize sz)
    {
        // Casting to int drops the fraction, so a width of 99.7 becomes 99.
        return new Size((int)sz.Width, (int)sz.Height);
    }

    public static Point ToPoint(this CoreGraphics.CGPoint p)
    {
        return new Point((int)p.X, (int)p.Y);
    }

    public static Rectangle ToRect(this CoreGraphics.CGRect rect)
    {
        // No y-axis flip happens here; the rectangle keeps CoreGraphics coordinates.
        return new Rectangle((int)rect.Left, (int)rect.Top, (int)rect.Width, (int)rect.Height);
    }
    public static CoreGraphics.CGPoint ToCGPoint(this Point point)
    {
        return new CoreGraphics.CGPoint(point.X, point.Y);
    }
}
