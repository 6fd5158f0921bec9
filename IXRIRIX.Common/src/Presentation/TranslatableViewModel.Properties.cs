using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using IXRIRIX.Common.Localization;

namespace IXRIRIX.Common.Presentation
{
    public abstract partial class TranslatableViewModel
    {
        // Writes the translation of a [Translatable] property into each destination it names.
        // A FormattedString takes "{Property}" placeholders, each filled with that property's translated value, and <1>, <2>...
        // for the ParameterProperties.
        protected static void TranslateProperty(object target, PropertyInfo property)
        {
            if (property == null)
            {
                return;
            }

            var type = target.GetType();
            foreach (var attr in property.GetCustomAttributes<TranslatableAttribute>())
            {
                var dst = type.GetProperty(attr.DstPropertyName);
                if (dst == null || !dst.CanWrite)
                {
                    continue;
                }

                var parameters = attr.ParameterProperties?.Select(p => type.GetProperty(p)?.GetValue(target)).ToArray();
                string text;
                if (attr.FormattedString == null)
                {
                    text = property.GetValue(target)?.ToString();
                }
                else
                {
                    text = Regex.Replace(attr.FormattedString, @"\{(\w+)((?:\|\|[^{}]*)?)\}", m =>
                    {
                        var p = type.GetProperty(m.Groups[1].Value);
                        if (p == null)
                        {
                            return m.Value;
                        }
                        var raw = p.GetValue(target);
                        var value = raw?.ToString() ?? string.Empty;
                        // "{Property||condition=>text||...}": the text of the first case that fits ("null", "(TypeName)", the value, or none).
                        foreach (var c in m.Groups[2].Value.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            var arrow = c.IndexOf("=>", StringComparison.Ordinal);
                            var condition = c.Substring(0, arrow).Trim();
                            if (condition.Length == 0 || condition == "null" && raw == null || condition == "(" + raw?.GetType().Name + ")"
                                || string.Equals(condition, value, StringComparison.OrdinalIgnoreCase))
                            {
                                return c.Substring(arrow + 2);
                            }
                        }
                        if (m.Groups[2].Length == 0)
                        {
                            Translator.Default.Translate(ref value);
                        }
                        return value;
                    });
                }

                if (text != null)
                {
                    Translator.Default.Translate(ref text, false, parameters);
                    text = Regex.Replace(text, @"<(\d+)>", n => int.Parse(n.Groups[1].Value) <= (parameters?.Length ?? 0)
                        ? parameters[int.Parse(n.Groups[1].Value) - 1]?.ToString() ?? string.Empty : n.Value);
                }
                dst.SetValue(target, text);
            }
        }
    }
}
