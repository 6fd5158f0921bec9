using System;
using System.Globalization;
using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Common.Graphics.Utils
{
    public static class FontUtils
    {
        // Reads a branding font string "family;size[;style]", e.g. "Alef;13".
        public static IFont LoadFromString(string value)
        {
            var parts = (value ?? string.Empty).Split(';');
            var size = parts.Length > 1 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var s) ? s : 10f;
            return GraphicsEngine.Default.CreateFont(parts[0].Trim(), parts.Length > 2 ? parts[2].Trim() : null, size);
        }

        // The same font sized so that text just fits into size.
        public static IFont Scale(this IFont font, string text, UcSizeF size)
        {
            var measured = GraphicsEngine.Default.MeasureString(text, font);
            if (measured.Width <= 0 || measured.Height <= 0)
            {
                return font;
            }

            var factor = Math.Min(size.Width / measured.Width, size.Height / measured.Height);
            return GraphicsEngine.Default.CreateFont(font.Family, font.Style, font.Size * factor);
        }
    }
}
