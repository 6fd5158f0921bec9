using System;
using System.Globalization;

namespace IXRIRIX.Common.Graphics.Primitives
{
    [Serializable]
    public struct UcSizeF
    {
        public static readonly UcSizeF Size16 = new UcSizeF(16, 16);
        public static readonly UcSizeF Size24 = new UcSizeF(24, 24);
        public static readonly UcSizeF Size32 = new UcSizeF(32, 32);

        public float Width { get; set; }
        public float Height { get; set; }

        public UcSizeF(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public bool IsEmpty => Width == 0 && Height == 0;

        // "w,h" (or "wxh"), invariant culture.
        public static UcSizeF Parse(string s)
        {
            var p = s.Split(',', 'x', 'X', ';');
            if (p.Length != 2) throw new FormatException($"Invalid size: {s}");
            return new UcSizeF(float.Parse(p[0].Trim(), CultureInfo.InvariantCulture), float.Parse(p[1].Trim(), CultureInfo.InvariantCulture));
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1}", Width, Height);
    }
}
