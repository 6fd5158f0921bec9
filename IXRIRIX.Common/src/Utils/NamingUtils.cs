/*
 * Derives image names from a base name and a PlatformDensity, either as an @Nx suffix from the
 * enum's integer value or as an underscore plus the lowercased member name.
 */
using System;

namespace IXRIRIX.Common.Utils
{
    public static class NamingUtils
    {
        public static string GetAltImageName(string baseName, PlatformDensity platformDensity = PlatformDensity.Unknown)
        {
            var densityValue = (int)platformDensity;
            if (densityValue < 100) return null;

            // Integer division: a value of 250 gives 2, so "name@2x"; any value from 100 to 199
            // gives 1 and returns the bare name.
            var multiplier = densityValue/100;
            if (multiplier <= 1) return baseName;

            return $"{baseName}@{multiplier}x";
        }
        public static string GetImageName(string baseName, PlatformDensity platformDensity = PlatformDensity.Unknown)
        {
            if (platformDensity == PlatformDensity.Unknown) return baseName;
            return baseName + "_" + platformDensity.ToString().ToLower();
        }
    }
}
