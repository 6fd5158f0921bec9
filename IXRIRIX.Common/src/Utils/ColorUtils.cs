using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Common.Utils
{
    // Presence, hook-state and name colours shared by the views and add-ins.
    public static class ColorUtils
    {
        private static readonly int[] InitialsColors =
        {
            -3352167, -4861197, -804386, -6431843, -7423838, -25129, -4285509, -5268004,
            -7434610, -8333868, -6896393, -6968373, -1267307, -2322781, -620408
        };

        public static UcColor? GetConceptualColor(ConceptualColor color)
        {
            switch (color)
            {
                case ConceptualColor.Event:
                    return UcColor.FromArgb(-14836921);
                case ConceptualColor.Best:
                case ConceptualColor.Red:
                case ConceptualColor.Busy:
                    return UcColor.Red;
                case ConceptualColor.Normal:
                    return UcColor.Gray;
                case ConceptualColor.Warning:
                case ConceptualColor.Yellow:
                    return UcColor.Yellow;
                case ConceptualColor.Emergency:
                    return UcColor.OrangeRed;
                case ConceptualColor.White:
                    return UcColor.White;
                case ConceptualColor.Fancy:
                    return UcColor.FromArgb(255, 180, 0, 158);
                default:
                    return null;
            }
        }

        public static ConceptualColor GetConceptualColorForHookState(HookState hookState)
        {
            switch (hookState)
            {
                case HookState.OnHook:
                    return ConceptualColor.White;
                case HookState.OffHook:
                case HookState.InCall:
                case HookState.Busy:
                case HookState.Conference:
                case HookState.VoiceMail:
                    return ConceptualColor.Red;
                case HookState.Ringing:
                    return ConceptualColor.Emergency;
                case HookState.Held:
                    return ConceptualColor.Yellow;
                case HookState.DoNotDisturb:
                    return ConceptualColor.Busy;
                case HookState.Offline:
                case HookState.Failed:
                case HookState.FailedCall:
                case HookState.NoLicense:
                case HookState.NoMonitor:
                    return ConceptualColor.Normal;
                default:
                    return ConceptualColor.Unknown;
            }
        }

        // The hook state wins while a call is up; otherwise the presence decides.
        public static ConceptualColor PickConceptualColor(this HookState hookState, Availability availability)
        {
            var byHookState = GetConceptualColorForHookState(hookState);
            if (byHookState != ConceptualColor.White && byHookState != ConceptualColor.Unknown && byHookState != ConceptualColor.Normal)
            {
                return byHookState;
            }

            switch (availability)
            {
                case Availability.Online:
                case Availability.Available:
                case Availability.AvailableIdle:
                case Availability.Free:
                    return ConceptualColor.Event;
                case Availability.Away:
                case Availability.BeRightBack:
                case Availability.Inactive:
                case Availability.Break:
                case Availability.LunchBreak:
                case Availability.OffWork:
                case Availability.NotWorkTime:
                case Availability.Traveling:
                    return ConceptualColor.Warning;
                case Availability.DoNotDisturb:
                case Availability.UrgentInterruptionsOnly:
                    return ConceptualColor.Busy;
                case Availability.OutOfOffice:
                    return ConceptualColor.Fancy;
                case Availability.Offline:
                case Availability.NotAvailable:
                case Availability.Invisible:
                    return ConceptualColor.Normal;
                case Availability.None:
                case Availability.Unknown:
                case Availability.Undefined:
                case Availability.NotUsed:
                case Availability.Loading:
                case Availability.Failed:
                    return byHookState;
                default:
                    return ConceptualColor.Red;
            }
        }

        public static UcColor? GetColorForHookStateAndAvailability(HookState hookState, Availability availability, bool isRinging) =>
            isRinging ? null : GetConceptualColor(PickConceptualColor(hookState, availability));

        public static UcColor? GetHookStateColor(HookState hookState) => GetConceptualColor(GetConceptualColorForHookState(hookState));

        // A stable colour per name; null or empty names get the first one.
        public static UcColor GetColorByName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return UcColor.FromArgb(InitialsColors[0]);
            }

            var code = 0;
            for (var i = name.Length - 1; i >= 0; i--)
            {
                var b = i % 8;
                code = code ^ (name[i] << b) + (name[i] >> 8 - b);
            }

            return UcColor.FromArgb(InitialsColors[code % InitialsColors.Length]);
        }

        public static UcColor GetRecordTypeColor(string name) => GetColorByName(name).ChangeBrightness(-0.5f);

        public static UcColor GetContactTypeColor(string name) => GetColorByName(name).ChangeBrightness(0.5f);

        public static UcColor GetLogLevelColor(LogLevel level)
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
