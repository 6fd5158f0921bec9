using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;

namespace IXRIRIX.Common.Utils
{
    public static class LocalizationUtils
    {
        private static readonly Regex Parameter = new Regex(@"\{([A-Za-z_][A-Za-z0-9_]*)\}");

        // The culture of a language; AutoDetect and languages with no culture give the current UI culture.
        public static CultureInfo CreateCultureInfo(Localization.Language language) =>
            CreateCultureInfo(typeof(Localization.Language).GetField(language.ToString())?.GetCustomAttribute<CultureNameAttribute>()?.Name);

        public static CultureInfo CreateCultureInfo(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return CultureInfo.CurrentUICulture;
            }

            try
            {
                return CultureInfo.CreateSpecificCulture(name);
            }
            catch (CultureNotFoundException)
            {
                return CultureInfo.CurrentUICulture;
            }
        }

        // Each phrase paired with its translation; "{name}" parameters are filled from getParameter where it has a value.
        public static IEnumerable<KeyValuePair<string, string>> TranslatePhrases(this IEnumerable<string> phrases, Func<string, object> getParameter = null)
        {
            return phrases.Distinct().Select(p =>
            {
                var translated = p.Translate();
                if (getParameter != null && translated != null)
                {
                    translated = Parameter.Replace(translated, m => getParameter(m.Groups[1].Value)?.ToString() ?? m.Value);
                }
                return new KeyValuePair<string, string>(p, translated);
            }).ToArray();
        }
    }
}
