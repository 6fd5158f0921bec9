using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;

namespace IXRIRIX.Common.Utils
{
    public static class LocalizationUtils
    {
        private static readonly Regex Parameter = new Regex(@"\{([A-Za-z_][A-Za-z0-9_]*)\}");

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
