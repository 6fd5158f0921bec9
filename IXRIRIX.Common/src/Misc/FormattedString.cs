using System;
using System.Text.RegularExpressions;
using IXRIRIX.Common.Localization;

namespace IXRIRIX.Common.Misc
{
    // A format such as "{Name} - {Active||false => Disabled||true => Enabled}": each {Field} takes the field's value,
    // or the text of the first case matching it ("null", the value itself, or an empty default), where <1> stands for the value.
    public class FormattedString
    {
        private static readonly Regex Placeholder = new Regex(@"\{(?<name>[^{}|]+)(?<cases>(\|\|[^{}]*)*)\}");

        private readonly string _format;

        private FormattedString(string format)
        {
            _format = format ?? string.Empty;
        }

        public static FormattedString Parse(string format) => new FormattedString(format);

        public string ToStringWithProvider(Func<string, object> valueOf, Func<string, TranslatedString> translate)
        {
            return Placeholder.Replace(_format, m =>
            {
                var value = valueOf(m.Groups["name"].Value.Trim());
                var text = value?.ToString() ?? string.Empty;
                var cases = m.Groups["cases"].Value;
                if (cases.Length == 0)
                {
                    return text;
                }

                foreach (var c in cases.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var arrow = c.IndexOf("=>", StringComparison.Ordinal);
                    var condition = arrow < 0 ? string.Empty : c.Substring(0, arrow).Trim();
                    if (condition.Length == 0 || (condition == "null" ? value == null : string.Equals(condition, text, StringComparison.OrdinalIgnoreCase)))
                    {
                        var result = c.Substring(arrow + 2).Trim();
                        return (translate?.Invoke(result)?.ToString() ?? result).Replace("<1>", text);
                    }
                }

                return text;
            });
        }
    }
}
