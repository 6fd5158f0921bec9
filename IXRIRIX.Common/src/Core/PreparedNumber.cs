using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace IXRIRIX.Common.Core
{
    // A number ready to dial: the text as given, with formatting characters removed.
    [Serializable]
    public sealed class PreparedNumber
    {
        // A "+" or digit, then digits and the separators people write numbers with; at least three digits in all.
        private static readonly Regex NumberPattern = new Regex(@"(?<![\w+])(\+|\d)[\d\s\-\.\(\)/]*\d(?!\w)|[*#]\d[\d*#]*", RegexOptions.Compiled);
        private static readonly Regex Formatting = new Regex(@"[\s\-\.\(\)/]", RegexOptions.Compiled);

        public PreparedNumber(string text)
        {
            Text = text ?? "";
            DialString = Formatting.Replace(Text.Trim(), "");
        }

        public string Text { get; }
        public string DialString { get; }

        public static implicit operator PreparedNumber(string str) => str == null ? null : new PreparedNumber(str);

        // Every phone number found in free text.
        public static IEnumerable<PreparedNumber> ParseSimpleText(string text)
        {
            if (string.IsNullOrEmpty(text)) return Enumerable.Empty<PreparedNumber>();
            return NumberPattern.Matches(text).Cast<Match>()
                .Where(m => m.Value.Count(char.IsDigit) >= 3)
                .Select(m => new PreparedNumber(m.Value))
                .ToArray();
        }

        // True when the whole text (trimmed, "tel:"/"sip:" prefixes allowed) is one number or SIP address.
        public static bool TryParseSimpleText(string text, out PreparedNumber number)
        {
            number = null;
            var t = (text ?? "").Trim();
            if (t.StartsWith("tel:", StringComparison.OrdinalIgnoreCase)) t = t.Substring(4);
            if (t.Length == 0) return false;
            var m = NumberPattern.Match(t);
            var isSip = t.StartsWith("sip:", StringComparison.OrdinalIgnoreCase) && t.Length > 4;
            if (!isSip && !(m.Success && m.Index == 0 && m.Length == t.Length)) return false;
            number = new PreparedNumber(t);
            return true;
        }

        public override string ToString() => DialString;
    }
}
