using System;
using System.Globalization;

namespace IXRIRIX.Common.Graphics.Primitives
{
    [Serializable]
    public struct UcPointF
    {
        public float X { get; set; }
        public float Y { get; set; }

        public UcPointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static UcPointF Parse(string s)
        {
            if (!TryParse(s, out var p)) throw new FormatException($"Invalid point: {s}");
            return p;
        }

        // "x,y" in invariant culture, as written by ToString.
        public static bool TryParse(string s, out UcPointF point)
        {
            point = default;
            var p = s?.Split(',', ';');
            if (p == null || p.Length != 2) return false;
            if (!float.TryParse(p[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var x) ||
                !float.TryParse(p[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var y)) return false;
            point = new UcPointF(x, y);
            return true;
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1}", X, Y);
    }
}
