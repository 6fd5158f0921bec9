using System;
using System.Globalization;
using System.Reflection;

namespace IXRIRIX.Common.Graphics.Primitives
{
    [Serializable]
    public struct UcColor
    {
        private static readonly Random Rnd = new Random();

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public UcColor(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        public static UcColor FromArgb(int a, int r, int g, int b) => new UcColor((byte)a, (byte)r, (byte)g, (byte)b);
        public static UcColor FromArgb(int argb) => FromArgb((argb >> 24) & 0xFF, (argb >> 16) & 0xFF, (argb >> 8) & 0xFF, argb & 0xFF);
        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;

        public static UcColor Transparent => FromArgb(0, 255, 255, 255);
        public static UcColor SemiTransparent => FromArgb(128, 128, 128, 128);
        public static UcColor White => FromArgb(255, 255, 255, 255);
        public static UcColor WhiteSmoke => FromArgb(255, 245, 245, 245);
        public static UcColor LightGray => FromArgb(255, 211, 211, 211);
        public static UcColor Gray => FromArgb(255, 128, 128, 128);
        public static UcColor Black => FromArgb(255, 0, 0, 0);
        public static UcColor Red => FromArgb(255, 255, 0, 0);
        public static UcColor OrangeRed => FromArgb(255, 255, 69, 0);
        public static UcColor Yellow => FromArgb(255, 255, 255, 0);
        public static UcColor Green => FromArgb(255, 0, 128, 0);
        public static UcColor Magenta => FromArgb(255, 255, 0, 255);

        // A random colour of the base colour's alpha, mixed half and half with the base colour.
        public static UcColor GenerateRandomColor(UcColor mix)
        {
            lock (Rnd)
                return FromArgb(mix.A, (Rnd.Next(256) + mix.R) / 2, (Rnd.Next(256) + mix.G) / 2, (Rnd.Next(256) + mix.B) / 2);
        }

        // Accepts "#RGB", "#RRGGBB", "#AARRGGBB" (with or without '#'), "a,r,g,b", "r,g,b" or a colour name of this type.
        public static UcColor Parse(string s)
        {
            if (s == null) throw new ArgumentNullException(nameof(s));
            s = s.Trim();
            var parts = s.Split(',');
            if (parts.Length == 3 || parts.Length == 4)
            {
                var v = Array.ConvertAll(parts, p => int.Parse(p.Trim(), CultureInfo.InvariantCulture));
                return v.Length == 3 ? FromArgb(255, v[0], v[1], v[2]) : FromArgb(v[0], v[1], v[2], v[3]);
            }
            var prop = typeof(UcColor).GetProperty(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (prop != null && prop.PropertyType == typeof(UcColor)) return (UcColor)prop.GetValue(null);
            var hex = s.TrimStart('#');
            if (hex.Length == 3) hex = new string(new[] { hex[0], hex[0], hex[1], hex[1], hex[2], hex[2] });
            if (hex.Length == 6) hex = "FF" + hex;
            if (hex.Length != 8) throw new FormatException($"Invalid color: {s}");
            return FromArgb(unchecked((int)uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture)));
        }

        // Lightens (correction > 0) or darkens (< 0) by the given fraction, -1..1.
        public UcColor ChangeBrightness(float correction)
        {
            byte Adjust(byte c) => (byte)(correction < 0 ? c * (1 + correction) : c + (255 - c) * correction);
            return new UcColor(A, Adjust(R), Adjust(G), Adjust(B));
        }

        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }
}
