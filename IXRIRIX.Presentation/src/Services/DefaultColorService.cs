/*
 * Maps chat, log and hook concepts to UcColor values and picks a stable color for each name. Names
 * are hashed into a fixed 15-entry palette, so the same string always gets the same color. Record
 * and contact types reuse that pick, shifted by a negative or positive brightness change. Hook
 * states go through ColorUtils to a ConceptualColor and then through the same switch as any other
 * ConceptualColor.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Presentation.Services
{
    public class DefaultColorService : IColorService
    {
        public UcColor GetConceptualColorColor(ConceptualColor color)
        {
            // Several concepts share a color: Best and Red both give Red, and Warning and Yellow
            // both give Yellow. Any value not listed falls back to SemiTransparent.
            switch (color)
            {
                case ConceptualColor.Event:
                    return UcColor.FromArgb(-14836921);
                case ConceptualColor.Best:
                case ConceptualColor.Red:
                    return UcColor.Red;
                case ConceptualColor.Normal:
                    return UcColor.Gray;
                case ConceptualColor.Warning:
                    return UcColor.Yellow;
                case ConceptualColor.Emergency:
                    return UcColor.OrangeRed;
                case ConceptualColor.White:
                    return UcColor.White;
                case ConceptualColor.Yellow:
                    return UcColor.Yellow;
                case ConceptualColor.Fancy:
                    return UcColor.FromArgb(255, 180, 0, 158);
                default:
                    return UcColor.SemiTransparent;
            }
        }

        public UcColor GetHookStateColor(HookState hookState)
        {
            return GetConceptualColorColor(ColorUtils.GetConceptualColorForHookState(hookState));
        }

        /// <summary>
        /// Palette indexed by GetColorByName. Changing its length or order changes the color that
        /// every existing name maps to.
        /// </summary>
        private static readonly UcColor[] InitialsColor =
        {
            UcColor.FromArgb(-3352167),
            UcColor.FromArgb(-4861197),
            UcColor.FromArgb(-804386),
            UcColor.FromArgb(-6431843),
            UcColor.FromArgb(-7423838),
            UcColor.FromArgb(-25129),
            UcColor.FromArgb(-4285509),
            UcColor.FromArgb(-5268004),
            UcColor.FromArgb(-7434610),
            UcColor.FromArgb(-8333868),
            UcColor.FromArgb(-6896393),
            UcColor.FromArgb(-6968373),
            UcColor.FromArgb(-1267307),
            UcColor.FromArgb(-2322781),
            UcColor.FromArgb(-620408)
        };

        public UcColor GetColorByName(string displayName)
        {
            // Null and empty names both get the first palette entry.
            if (string.IsNullOrEmpty(displayName))
            {
                return InitialsColor[0];
            }
            var code = 0;
            // Each character, read from last to first, is shifted left by its index mod 8, added
            // to itself shifted right by the remainder of 8, and XORed into code. Example: "A"
            // (65) at index 0 adds 65 + 0, so code is 65, and 65 % 15 = 5. Character codes stay
            // below 2^16, so code never goes negative and the index stays in range.
            for (var i = displayName.Length - 1; i >= 0; i--)
            {
                var c = System.Convert.ToInt32(displayName[i]);
                var b = i % 8;
                code = code ^ (c << b) + (c >> 8 - b);
            }
            return InitialsColor[code % InitialsColor.Length];
        }

        public UcColor GetRecordTypeColor(string name)
        {
            return GetColorByName(name).ChangeBrightness(-0.5f);
        }

        public UcColor GetContactTypeColor(string name)
        {
            return GetColorByName(name).ChangeBrightness(0.5f);
        }

        public UcColor GetLogLevelColor(LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Debug:
                    return UcColor.LightGray;
                case LogLevel.Error:
                    return UcColor.Red;
                case LogLevel.Info:
                    return UcColor.Green;
                case LogLevel.Trace:
                    return UcColor.WhiteSmoke;
                default:
                    return UcColor.Transparent;
            }
        }
    }
}
