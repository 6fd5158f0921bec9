using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using IXRIRIX.Common.Localization;

namespace IXRIRIX.Common.Presentation
{
    public abstract partial class TranslatableViewModel
    {
        // Writes the translation of a [Translatable] property into each destination it names.
        // A FormattedString takes "{Property}" placeholders, each filled with that property's translated value.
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
                    text = Regex.Replace(attr.FormattedString, @"\{(\w+)\}", m =>
                    {
                        var p = type.GetProperty(m.Groups[1].Value);
                        if (p == null)
                        {
                            return m.Value;
                        }
                        var value = p.GetValue(target)?.ToString() ?? string.Empty;
                        Translator.Default.Translate(ref value);
                        return value;
                    });
                }

                if (text != null)
                {
                    Translator.Default.Translate(ref text, false, parameters);
                }
                dst.SetValue(target, text);
            }
        }
    }
}
