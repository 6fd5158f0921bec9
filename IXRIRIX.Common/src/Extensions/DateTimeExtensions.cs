using System;
using System.Globalization;

namespace IXRIRIX.Common.Extensions
{
    public static class DateTimeExtensions
    {
        public static bool IsMidnight(this DateTime dt) => dt.TimeOfDay == TimeSpan.Zero;

        // "Today" / "Yesterday" for those dates, else the date in the given format.
        public static string ToStringTodayYesterday(this DateTime dt, string format, CultureInfo culture = null)
        {
            if (dt.Date == DateTime.Today) return "Today".Translate();
            if (dt.Date == DateTime.Today.AddDays(-1)) return "Yesterday".Translate();
            return culture == null ? dt.ToString(format) : dt.ToString(format, culture);
        }
    }
}
