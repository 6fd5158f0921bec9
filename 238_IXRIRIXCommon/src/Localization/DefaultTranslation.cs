using System;
using System.Collections.Generic;

namespace IXRIRIX.Common.Localization
{
    // Dictionary lookup by TranslationInfo.PreparedString; values are formatted with string.Format.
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
            if (!_dict.TryGetValue(info.PreparedString, out var translated) || string.IsNullOrEmpty(translated))
                return false;
            info.ApplyTo(ref translated);
            inputStr = Format(translated, values);
            return true;
        }

        protected static string Format(string str, object[] values)
        {
            if (values == null || values.Length == 0) return str;
            try
            {
                return string.Format(str, values);
            }
            catch (FormatException)
            {
                return str;
            }
        }
    }
}
