using System;

namespace IXRIRIX.Common.Utils
{
    public static class DateTimeUtils
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long GetCurrentUnixTimestampMillis() => (long)(DateTime.UtcNow - Epoch).TotalMilliseconds;

        public static long GetCurrentUnixTimestampSeconds() => (long)(DateTime.UtcNow - Epoch).TotalSeconds;

        public static DateTime DateTimeFromUnixTimestampMillis(long millis) => Epoch.AddMilliseconds(millis);

        public static long DateTimeToUnixTimestampSeconds(DateTime dateTime) => (long)(dateTime.ToUniversalTime() - Epoch).TotalSeconds;
    }
}
