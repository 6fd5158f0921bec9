/*
 * Builds density-specific image names. Unknown returns the base name untouched, and any other
 * density appends an underscore followed by the enum member's name in lower case.
 */
using IXRIRIX.Common;

namespace IXRIRIX.Presentation.Utils
{
    public static class NamingUtils
    {
        public static string GetImageName(string baseName, PlatformDensity platformDensity = PlatformDensity.Unknown)
        {
            if (platformDensity == PlatformDensity.Unknown)
            {
                return baseName;
            }

            return $"{baseName}_{platformDensity.ToString().ToLower()}";
        }
    }
}
