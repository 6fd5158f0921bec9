using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace IXRIRIX.Common.Localization
{
    // Splits a UI string into its lookup key (PreparedString) and the decorations (accelerator, leading/trailing
    // blanks and punctuation, initial capital) that ApplyTo puts back on the translation.
    public class TranslationInfo
    {
        private static readonly Regex Decoration = new Regex(@"^(?<pre>[\s]*)(?<body>.*?)(?<post>[\s:.…!?]*)$", RegexOptions.Singleline);
        private static readonly char[] TokenSeparators = { ',', '(', ')', '/', ';' };

        private readonly string _prefix;
        private readonly string _suffix;
        private readonly bool _capitalized;

        public Language Language { get; }
        public string OriginalString { get; }
        public bool IsAccelerator { get; }
        public string PreparedString { get; }
        // Prepared token -> the token as written in the original string.
        public Dictionary<string, string> PreparedTokens { get; }

        public TranslationInfo(Language language, string inputStr, bool isAccelerator)
        {
            Language = language;
            OriginalString = inputStr ?? "";
            IsAccelerator = isAccelerator;
            var str = isAccelerator ? Regex.Replace(OriginalString, "&(.)", "$1") : OriginalString;
            var m = Decoration.Match(str);
            _prefix = m.Groups["pre"].Value;
            _suffix = m.Groups["post"].Value;
            var body = m.Groups["body"].Value;
            _capitalized = body.Length > 0 && char.IsUpper(body[0]);
            PreparedString = Prepare(body);
            PreparedTokens = new Dictionary<string, string>();
            foreach (var token in body.Split(TokenSeparators).Select(t => t.Trim()).Where(t => t.Length > 0))
            {
                var key = Prepare(token);
                if (!PreparedTokens.ContainsKey(key)) PreparedTokens.Add(key, token);
            }
        }

        public static TranslationInfo Invariant(string inputStr) => new TranslationInfo(Language.English, inputStr, false);

        // Puts the original decorations back on a translated body.
        public void ApplyTo(ref string translated)
        {
            if (translated == null) return;
            var t = translated.Trim();
            if (_capitalized && t.Length > 0) t = char.ToUpper(t[0]) + t.Substring(1);
            if (IsAccelerator && t.Length > 0 && !t.Contains("&")) t = "&" + t;
            translated = _prefix + t + _suffix;
        }

        private static string Prepare(string s) => Regex.Replace(s.Trim(), @"\s+", " ").ToLowerInvariant();
    }
}
