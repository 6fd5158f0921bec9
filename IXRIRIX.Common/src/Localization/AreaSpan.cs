/*
 * Carries the result of Area.Difference; its setters are internal, so only this assembly fills it
 * in.
 */
using System;

namespace IXRIRIX.Common.Localization
{
    public class AreaSpan
    {
        public int DistanceKM { get; internal set; }

        public TimeSpan DistanceTime { get; internal set; }
        public bool SameLanguage { get; internal set; }
        public bool SameCountry { get; internal set; }
    }
}
