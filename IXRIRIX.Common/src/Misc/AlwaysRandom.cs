/*
 * Gives each thread its own Random, seeded from a shared counter that starts at the tick count and
 * is raised atomically. Threads that start at the same moment therefore get distinct seeds.
 */
using System;
using System.Linq;
using System.Threading;

namespace IXRIRIX.Common.Misc
{
    public static class AlwaysRandom
    {
        private static int Seed = Environment.TickCount;

        private static readonly ThreadLocal<Random> Random =
            new ThreadLocal<Random>(() => new Random(Interlocked.Increment(ref Seed)));

        public static int Next(
            int min,
            int max)
        {
            return Random.Value.Next(min, max);
        }

        public static string RandomNumericString(
            int length)
        {
            const string chars = "0123456789";

            // Each digit is drawn on its own; a length of zero gives an empty string.
            return new string(Enumerable
                .Repeat(chars, length)
                .Select(s => s[Next(0, s.Length)])
                .ToArray());
        }
    }
}
