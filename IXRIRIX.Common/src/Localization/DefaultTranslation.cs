using System;
using System.Collections.Generic;

namespace IXRIRIX.Common.Localization
{
    // Dictionary lookup by TranslationInfo.PreparedString; values fill the numbered parameters ("<1>").
    public class DefaultTranslation : ITranslation
    {
        private readonly Dictionary<string, string> _dict;

        public Language Language { get; }

        public DefaultTranslation(Language lang, Dictionary<string, string> dict)
        {
            Language = lang;
            _dict = dict ?? new Dictionary<string, string>();
        }

        public virtual bool Translate(ref string inputStr, bool isAccelerator, params object[] values)
        {
            if (string.IsNullOrEmpty(inputStr)) return false;
            var info = new TranslationInfo(Language, inputStr, isAccelerator);
            var found = _dict.TryGetValue(info.PreparedString, out var translated) && !string.IsNullOrEmpty(translated);
            if (found)
                info.ApplyTo(ref translated);
            // A phrase with no translation keeps its English text, its parameters filled in all the same.
            inputStr = Format(found ? translated : inputStr, values);
            return found;
        }

        protected static string Format(string str, object[] values)
        {
            if (values == null || values.Length == 0) return str;
            // Parameters are numbered from 1: "<1>" is the first value.
            return System.Text.RegularExpressions.Regex.Replace(str, @"<(\d+)>", m =>
                int.Parse(m.Groups[1].Value) is var i && i >= 1 && i <= values.Length ? Convert.ToString(values[i - 1]) : m.Value);
        }
    }
}
