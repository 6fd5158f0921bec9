/*
 * Static extension helpers for strings. They cover pattern checks, conversion to and from
 * primitive types, enums, JSON, XML and Base64, and substring, padding and trimming variants that
 * accept short or null input. They also extract initials, phone digits and words, and do bulk
 * replacements. The only shared state is a set of static readonly lookup tables and precompiled
 * regular expressions, which are never written after initialization, so the methods are
 * independent calls in any order. Several helpers build on each other: Ellipsis relies on
 * SafeSubstring, ToNameValueCollection on SplitLeft and SplitRight, FormatWithCallback on
 * ReplaceAll, and ReplaceIgnoreCase on ToSafeString. Null handling differs from method to method
 * and is noted at each one.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;

using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Utils;
using Formatting = Newtonsoft.Json.Formatting;

namespace IXRIRIX.Common.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Pairs of two-character sequences and the single accented letter each is replaced with by
        /// FixBrokenChars. Keys begin with either "Ã" or "ä", and both spellings are listed for
        /// most letters.
        /// </summary>
        private static readonly Dictionary<string, string> FixMapping =
            new Dictionary<string, string>
            {
                {"Ã§", "ç"},
                {"ä§", "ç"},
                {"Ã©", "é"},
                {"ä©", "é"},
                {"Ã¨", "è"},
                {"ä¨", "è"},
                {"Ãª", "ê"},
                {"äª", "ê"},
                {"Ã«", "ë"},
                {"ä«", "ë"},
                {"ÃŠ", "Ê"},
                {"äŠ", "Ê"},
                {"Ã‹", "Ë"},
                {"ä‹", "Ë"},
                {"Ã®", "î"},
                {"ä®", "î"},
                {"Ã¯", "ï"},
                {"ä¯", "ï"},
                {"Ã¬", "ì"},
                {"ÃŽ", "Î"},
                {"äŽ", "Î"},
                {"Ã²", "ò"},
                {"ä²", "ò"},
                {"Ã´", "ô"},
                {"ä´", "ô"},
                {"Ã¶", "ö"},
                {"ä¶", "ö"},
                {"Ãµ", "õ"},
                {"Ã³", "ó"},
                {"Ã¸", "ø"},
                {"äµ", "õ"},
                {"ä³", "ó"},
                {"ä¸", "ø"},
                {"Ã\"", "Ô"},
                {"ä\"", "Ô"},
                {"Ã–", "Ö"},
                {"ä–", "Ö"},
                {"Ã ", "à"},
                {"ä ", "à"},
                {"Ã¢", "â"},
                {"ä¢", "â"},
                {"Ã¤", "ä"},
                {"ä¤", "ä"},
                {"Ã¥", "å"},
                {"ä¥", "å"},
                {"Ã‚", "Â"},
                {"ä‚", "Â"},
                {"Ã„", "Ä"},
                {"ä„", "Ä"},
                {"Ã¹", "u"},
                {"Ã»", "û"},
                {"Ã¼", "ü"},
                {"ä¼", "ü"},
                {"Ã›", "Û"},
                {"Ãœ", "Ü"},
                {"ä¹", "u"},
                {"ä»", "û"},
                {"ä›", "Û"},
                {"äœ", "Ü"},
                {"Ã±", "ñ"}
            };

        /// <summary>
        /// Reverse table for UnfixBrokenChars. Each value here is also a key of FixMapping that
        /// maps back to the same letter, but only the "Ã"-prefixed forms appear.
        /// </summary>
        private static readonly Dictionary<string, string> UnfixMapping =
            new Dictionary<string, string>
            {
                {"ç", "Ã§"},
                {"é", "Ã©"},
                {"è", "Ã¨"},
                {"ê", "Ãª"},
                {"ë", "Ã«"},
                {"Ê", "ÃŠ"},
                {"Ë", "Ã‹"},
                {"î", "Ã®"},
                {"ï", "Ã¯"},
                {"ì", "Ã¬"},
                {"Î", "ÃŽ"},
                {"ò", "Ã²"},
                {"ô", "Ã´"},
                {"ö", "Ã¶"},
                {"õ", "Ãµ"},
                {"ó", "Ã³"},
                {"ø", "Ã¸"},
                {"Ô", "Ã\""},
                {"Ö", "Ã–"},
                {"à", "Ã "},
                {"â", "Ã¢"},
                {"ä", "Ã¤"},
                {"å", "Ã¥"},
                {"Â", "Ã‚"},
                {"Ä", "Ã„"},
                {"û", "Ã»"},
                {"ü", "Ã¼"},
                {"Û", "Ã›"},
                {"Ü", "Ãœ"},
                {"ñ", "Ã±"}
            };

        /// <summary>
        /// Requires exactly one "@" with at least one non-whitespace, non-"@" character on each
        /// side. A dot is not required, so "a@b" matches.
        /// </summary>
        private static readonly Regex EmailRegex = new Regex(
            @"^[^@\s]+@[^@\s]+(\.[^@\s]+)?$", RegexOptions.Compiled);

        /// <summary>
        /// Captures the text inside one pair of braces. The captured text cannot contain a closing
        /// brace, so "{a}b}" matches only "{a}".
        /// </summary>
        private static readonly Regex CurlyBracketRegex = new Regex(@"\{([^\}]+)\}", RegexOptions.Compiled);

        /// <summary>
        /// Accepts an optional leading "+" followed only by digits, spaces and parentheses. Dashes
        /// make the match fail.
        /// </summary>
        private static readonly Regex TelephoneRegex = new Regex(@"^\+?(\d|\ |\(|\))+$", RegexOptions.Compiled);

        /// <summary>
        /// "\r\n" and "\n\r" are listed before the single characters, so each of those pairs is
        /// replaced as one line ending rather than two.
        /// </summary>
        private static readonly Regex LineEndingsRegex = new Regex(@"\r\n|\n\r|\n|\r", RegexOptions.Compiled);

        /// <summary>
        /// Whole groups of four Base64 characters, optionally ending in one group padded with "="
        /// or "==". The empty string also matches this pattern.
        /// </summary>
        private static readonly Regex Base64CheckRegex = new Regex(
            @"^([A-Za-z0-9+/]{4})*([A-Za-z0-9+/]{3}=|[A-Za-z0-9+/]{2}==)?$", RegexOptions.Compiled);

        /// <summary>
        /// Matches "&lt;N&gt;" or "&lt;N style&gt;". Group 2 is everything between the digits and
        /// "&gt;", including any leading space.
        /// </summary>
        private static readonly Regex ParametrizerRegex = new Regex(@"<(\d+)([^>]*)?>");

        public static byte[] ToUtf8ByteArray(this string str) => Encoding.UTF8.GetBytes(str);

        /// <summary>
        ///     Find all indexes of
        /// </summary>
        /// <see cref="http://stackoverflow.com/questions/716887/c-sharp-find-string-inside-string-and-get-the-index-value" />
        public static IEnumerable<int> AllIndexesOf(this string str, string value, StringComparison ct)
        {
            // An empty search value would match at the same index forever, so the sequence ends
            // immediately instead.
            if (string.IsNullOrEmpty(value))
            {
                yield break;
            }

            var index = 0;
            // The loop runs lazily, one match per enumeration step. A null str throws only when
            // enumeration starts, not when the method is called.
            while (true)
            {
                if ((index = str.IndexOf(value, index, ct)) == -1)
                {
                    break;
                }
                yield return index;
                // Resuming after the whole match makes the results non-overlapping: "aaaa"
                // searched for "aa" yields 0 and 2, not 0, 1 and 2.
                index += value.Length;
            }
        }

        /// <summary>
        ///     Check for telephony keys
        /// </summary>
        /// <see cref="http://stackoverflow.com/questions/15526717/check-string-is-in-telephone-number-with-regex" />
        public static bool ContainsOnlyTelephonyKeys(this string s) =>
            (!RemoveSpaces(s).IsNullOrEmpty()) && s.All(a => a == ' ' || "1234567890+*#-".Contains(a));

        /// <summary>
        /// Returns null for null input. Otherwise each key of FixMapping is replaced across the
        /// whole text.
        /// </summary>
        public static string FixBrokenChars(this string input)
        {
            if (input == null)
            {
                return null;
            }

            var b = new StringBuilder(input);
            // Replacements run one key at a time over the full text, in the dictionary's
            // enumeration order. Text produced by one replacement can therefore be matched again
            // by a later key.
            foreach (var m in FixMapping)
            {
                b = b.Replace(m.Key, m.Value);
            }
            return b.ToString();
        }

        /// <summary>
        /// Expands each listed accented letter into its two-character form. Null input returns
        /// null.
        /// </summary>
        public static string UnfixBrokenChars(this string input)
        {
            if (input == null)
            {
                return null;
            }

            var b = new StringBuilder(input);
            foreach (var m in UnfixMapping)
            {
                b = b.Replace(m.Key, m.Value);
            }
            return b.ToString();
        }

        /// <summary>
        /// Uses the same string on both sides: "x".SurroundWith("*") gives "*x*".
        /// </summary>
        public static string SurroundWith(this string @this, string s) => @this.SurroundWith(s, s);

        public static string SurroundWith(this string @this, string l, string r) => l + @this + r;

        /// <summary>
        /// Keeps digits and "+". When allowPunctuation is true it also keeps characters such as
        /// "(", ")" and "-". "+1 (23)-4" gives "+1234" by default and "+1(23)-4" with punctuation
        /// allowed. A null str throws.
        /// </summary>
        public static string DigitsOnly(this string str, bool allowPunctuation = false) =>
            string.Join(string.Empty,
                str.Where(w => char.IsDigit(w) || w == '+' || (allowPunctuation && char.IsPunctuation(w))));

        /// <summary>
        /// Delegates to the Type overload and casts the boxed result. On failure, result is
        /// default(T) rather than any partially built object.
        /// </summary>
        public static bool TryDeserializeJson<T>(this string @this, out T result)
        {
            if (!TryDeserializeJson(@this, typeof (T), out var t))
            {
                result = default;
                return false;
            }
            result = (T) t;
            return true;
        }

        /// <summary>
        /// Null or empty text returns false with the type's default value. Otherwise every
        /// serializer error is recorded in success instead of being thrown.
        /// </summary>
        public static bool TryDeserializeJson(this string @this, Type type, out object result)
        {
            if (@this.IsNullOrEmpty())
            {
                result = type.GetDefaultValue();
                return false;
            }

            var success = true;
            // Setting Handled lets deserialization continue after an error, and the captured
            // success flag reports it. MissingMemberHandling.Error makes a JSON property with no
            // matching member count as a failure too.
            var settings = new JsonSerializerSettings
            {
                Error = (_, args) =>
                {
                    success = false;
                    args.ErrorContext.Handled = true;
                },
                MissingMemberHandling = MissingMemberHandling.Error
            };

            // The result may be a partially populated object even when false is returned, because
            // errors are swallowed rather than aborting.
            result = JsonConvert.DeserializeObject(@this, type, settings);
            return success;
        }

        /// <summary>
        /// Rejects anything not wrapped in {} or [] after trimming, before attempting a full parse.
        /// Bare JSON values such as "1" or "\"x\"" are therefore reported as invalid, and a null
        /// input throws at Trim.
        /// </summary>
        public static bool IsValidJson(this string strInput)
        {
            strInput = strInput.Trim();
            if ((!strInput.StartsWith("{") || !strInput.EndsWith("}")) &&
                (!strInput.StartsWith("[") || !strInput.EndsWith("]")))
            {
                return false;
            }

            try
            {
                // JToken.Parse is used only for its exception. Parse errors are written to the
                // console and turned into false.
                var obj = JToken.Parse(strInput);
                return true;
            }
            catch (JsonReaderException jex)
            {
                //Exception in parsing json
                Console.WriteLine(jex.Message);
                return false;
            }
            catch (Exception ex) //some other exception
            {
                Console.WriteLine(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Appends "=" until the length is a multiple of four. A length of 6 gives (4 - 2) % 4 = 2
        /// pad characters; a length of 8 gives (4 - 0) % 4 = 0, so nothing is added.
        /// </summary>
        public static string PadBase64(this string base64) => base64.PadRight(
            base64.Length + (4 - base64.Length % 4) % 4, '=');

        /// <summary>
        /// Reinterprets the signed hash as unsigned, so negative hashes become large positive ids.
        /// </summary>
        public static uint ToQuickId(this string id) => (uint) id.GetStableHashCode();

        /// <summary>
        /// Computes a hash that depends only on the characters, unlike string.GetHashCode. Two
        /// accumulators each start at 5381 and take the even- and odd-indexed characters
        /// respectively.
        /// </summary>
        public static int GetStableHashCode(this string str)
        {
            var hash1 = 5381;
            var hash2 = hash1;

            // Hashing stops at the end of the string or at the first '\0' character, so "ab\0c"
            // hashes the same as "ab".
            for (var i = 0; i < str.Length && str[i] != '\0'; i += 2)
            {
                hash1 = ((hash1 << 5) + hash1) ^ str[i];
                // For an odd length, the last character feeds only hash1 and the loop ends before
                // hash2 would read past the end.
                if (i == str.Length - 1 || str[i + 1] == '\0')
                {
                    break;
                }
                hash2 = ((hash2 << 5) + hash2) ^ str[i + 1];
            }

            // Combines the two streams. In C#'s default unchecked context the shifts, additions
            // and this multiplication wrap on overflow instead of throwing. An empty string
            // returns 5381 + 5381 * 1566083941 after wrapping.
            return hash1 + hash2*1566083941;
        }

        /// <summary>
        /// Parses text like "a=1;b=2" into a collection with a = "1" and b = "2". Each part is
        /// split at its first nameValueDelimiter.
        /// </summary>
        public static NameValueCollection ToNameValueCollection(this string str, string nameValueDelimiter = "=",
            string delimiter = ";")
        {
            // Null input produces an empty collection. An empty string still yields one empty
            // part, giving one entry whose name and value are both empty.
            var parts = str?.Split(new[] {delimiter}, StringSplitOptions.None) ?? new string[0];
            var result = new NameValueCollection();

            foreach (var part in parts)
            {
                var name = part.SplitLeft(nameValueDelimiter);
                var value = part.SplitRight(nameValueDelimiter);
                // A part with no nameValueDelimiter gets an empty value. A repeated name
                // overwrites the earlier value, because the indexer sets rather than adds.
                result[name] = value;
            }

            return result;
        }

        /// <summary>
        /// The ellipsis counts toward length: "abcdefgh" with length 5 gives SafeSubstring(0, 2) +
        /// "..." = "ab...". If length is smaller than the ellipsis, the negative count makes
        /// SafeSubstring return the whole text, so the ellipsis is appended to the untruncated
        /// string.
        /// </summary>
        public static string Ellipsis(this string text, int length, string ellipsis = "...") => string.IsNullOrEmpty(text)
            ? text
            : text.Length > length ? text.SafeSubstring(0, length - ellipsis.Length) + ellipsis : text;

        public static bool IsBase64(this string text)
        {
            if (text.IsNullOrEmpty())
            {
                return false;
            }

            // The empty check comes first because the pattern alone would accept an empty string.
            return Base64CheckRegex.IsMatch(text);
        }

        public static string FixLineEndings(this string text) => LineEndingsRegex.Replace(text, Environment.NewLine);

        /// <summary>
        /// Replaces only the first occurrence. IndexOf(string) without a comparison argument uses
        /// current-culture comparison.
        /// </summary>
        public static string ReplaceFirst(this string text, string search, string replace)
        {
            var pos = text.IndexOf(search);

            if (pos < 0)
            {
                return text;
            }

            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }

        /// <summary>
        /// Returns defaultValue for null or empty input and for any parse failure, since all
        /// exceptions are swallowed. Parsing is case-sensitive and, through Enum.Parse, accepts
        /// numeric strings.
        /// </summary>
        public static T ToSafeEnum<T>(this string value, T defaultValue = default)
        {
            try
            {
                return value.IsNullOrEmpty() ? defaultValue : value.ToEnum<T>();
            }
            catch
            {
                // ignored
            }
            return defaultValue;
        }

        /// <summary>
        /// Enum.TryParse also accepts numeric text, so "42" returns true even when no member has
        /// that value.
        /// </summary>
        public static bool IsEnum<T>(this string value) where T : struct => Enum.TryParse(value, out T _);

        /// <summary>
        /// Same as ToSafeEnum but non-generic with optional case-insensitivity. Null or empty
        /// input, or any exception, leaves result null and returns false.
        /// </summary>
        public static bool TryToEnum(this string value, Type enumType, bool ignoreCase, out object result)
        {
            try
            {
                if (!value.IsNullOrEmpty())
                {
                    result = Enum.Parse(enumType, value, ignoreCase);
                    return true;
                }
            }
            catch
            {
                // swallow all exceptions
            }
            result = null;
            return false;
        }

        public static bool TryToEnum<T>(this string value, out T result) where T : struct =>
            Enum.TryParse(value, out result);

        /// <summary>
        /// Throws on null, empty or unmatched input. Callers that need a fallback use ToSafeEnum or
        /// TryToEnum.
        /// </summary>
        public static object ToEnum(this string value, Type t) => Enum.Parse(t, value);

        public static T ToEnum<T>(this string value) => (T) value.ToEnum(typeof (T));

        /// <summary>
        /// Replaces runs of characters that are invalid in file names with "_". Trailing dots,
        /// together with any invalid characters just before them, also become "_".
        /// </summary>
        public static string MakeValidFileName(this string name)
        {
            // See http://en.wikipedia.org/wiki/Filename#Reserved_characters_and_words
            var invalidChars = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
            // The first alternative handles trailing dots and the second handles runs elsewhere.
            // "a:b." becomes "a_b_": ":" is replaced as a run, and the final "." is replaced as a
            // trailing dot.
            var invalidRegex = string.Format(@"([{0}]*\.+$)|([{0}]+)", invalidChars);
            return Regex.Replace(name, invalidRegex, "_");
        }

        /// <summary>
        /// A null source makes the lifted comparison null &gt;= 0, which evaluates to false instead
        /// of throwing.
        /// </summary>
        public static bool Contains(this string source, string toCheck,
            StringComparison comp) => source?.IndexOf(toCheck, comp) >= 0;

        /// <summary>
        /// Splits on commas and trims each piece. Empty pieces are removed before trimming, so "a,
        /// ,b" yields "a", "" and "b".
        /// </summary>
        public static string[] ToStringArray(this string str) => str.IsNullOrEmpty()
            ? new string[0]
            : str.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();

        /// <summary>
        /// Like To, but any conversion exception returns defaultValue.
        /// </summary>
        public static object ToSafe(this string s, Type type, object defaultValue)
        {
            try
            {
                return s.To(type, defaultValue);
            }
            catch
            {
                // ignored
            }
            return defaultValue;
        }

        public static T ToSafe<T>(this string s, T defaultValue = default(T)) =>
            (T) s.ToSafe(typeof (T), defaultValue);

        /// <summary>
        /// Converts through Convert.ChangeType, which uses the current culture for numbers and
        /// dates. Null or empty input returns defaultValue, or the type's default when defaultValue
        /// is null.
        /// </summary>
        public static object To(this string s, Type t, object defaultValue = null)
        {
            if (string.IsNullOrEmpty(s))
            {
                return defaultValue ?? t.GetDefaultValue();
            }

            // This is for cases when we want to convert 1/0 to True/False
            if (t == typeof (bool))
            {
                // Only the exact strings "1" and "0" are mapped. Other text such as "yes" is
                // passed to ChangeType unchanged and fails there.
                if (s == "1")
                {
                    s = bool.TrueString;
                }
                else if (s == "0")
                {
                    s = bool.FalseString;
                }
            }

            return Convert.ChangeType(s, t);
        }

        public static T To<T>(this string s, T defaultValue = default(T)) => (T) s.To(typeof (T), defaultValue);

        /// <summary>
        /// Clamps to the string length, so "ab".Left(5) is "ab". A negative length throws.
        /// </summary>
        public static string Left(this string s, int length) => s.Substring(0, Math.Min(s.Length, length));

        public static string Mid(this string s, int start) => s.Substring(start);

        public static string Mid(this string s, int start, int length) => s.Substring(start, length);

        /// <summary>
        /// Unlike SafeRight, a length greater than the string's length throws.
        /// </summary>
        public static string Right(this string s, int length) => s.Substring(s.Length - length);

        public static string Translate(this string s, bool translate) => translate ? Translate(s) : s;

        /// <summary>
        /// Relies on TranslatedString's conversions from and to string to produce the translated
        /// text.
        /// </summary>
        public static string Translate(this string s) => (string) (TranslatedString) s;

        /// <summary>
        /// Builds at most two uppercase initials from a name. The steps are: drop parenthesized
        /// parts, strip listed punctuation and symbol ranges, collapse whitespace, then choose
        /// first letters by word count.
        /// </summary>
        public static string ExtractInitialsByAlex(this string s)
        {
            var copyChars = true;
            var A = "";

            // Appending or prepending "x" keeps Left and Right from throwing on an empty string.
            // This branch runs only when s starts with "(" and ends with ")".
            if ((s + "x").Left(1) == "(" && ("x" + s).Right(1) == ")")
            {
                A = s.Mid(2, s.Length - 2);
            }
            else
            {
                // Copies characters outside parentheses. An opening parenthesis stops copying, and
                // copying resumes after the matching closing one, which is itself skipped.
                for (var n = 0; n < s.Length; n++)
                {
                    if (s.Mid(n, 1) == "(")
                    {
                        copyChars = false;
                    }

                    if (copyChars)
                    {
                        A = A + s.Mid(n, 1);
                    }

                    if (s.Mid(n, 1) == ")")
                    {
                        copyChars = true;
                    }
                }
                // Each pass turns double spaces into single ones; any remaining whitespace runs
                // are collapsed by the regex below.
                A = A.Replace("  ", " ");
                A = A.Replace("  ", " ");
            }

            // Remove Latins
            A = A.Trim();
            A = Regex.Replace(A, @"\([^)]*\)|[\0-\u001F\!-/:-@\[-`\{-\u00BF\u0250-\u036F\uD800-\uFFFF]", "");
            A = Regex.Replace(A, @"\s+", " ").Trim();

            var initials = "";
            // Two words give both first letters, and three words give the first and last, so
            // "alpha beta gamma" yields "AG". Any other count gives only the first word's initial.
            // An empty name splits into one empty word and returns "".
            var a = A.Split(' ');
            if (a.Length == 2)
            {
                initials = initials + a[0].Left(1).ToUpperInvariant();
                initials = initials + a[1].Left(1).ToUpperInvariant();
            }
            else if (a.Length == 3)
            {
                initials = initials + a[0].Left(1).ToUpperInvariant();
                initials = initials + a[2].Left(1).ToUpperInvariant();
            }
            else if (a.Length > 0)
            {
                initials = initials + a[0].Left(1).ToUpperInvariant();
            }

            return initials;
        }

        /// <summary>
        /// Returns up to two uppercase initials. Text starting with "ext " (any case) returns "✱",
        /// and null or empty returns "".
        /// </summary>
        public static string ExtractInitials(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return "";
            }

            if (s.StartsWith("ext ", StringComparison.OrdinalIgnoreCase))
            {
                return "✱";
            }

            // снимаем символы форматирования и знаки пунктуации
            var result = Regex.Replace(s, @"[\p{P}\p{S}\p{C}\p{N}]+", "");

            // заменяем несколько пробелов на 1
            result = Regex.Replace(result, @"\p{Z}+", " ");

            // убираем хвост с одной-тремя римскими (или двумя буквенными) цифрами;
            // часть подтипа/должности игнорируется
            result = Regex.Replace(result.Trim(), @"\s+(?:[JS]R|I{1,3}|I[VX]|VI{0,3})$", "",
                RegexOptions.IgnoreCase);

            // берём первую букву первого слова
            // затем, если есть хотя бы три слова длиной в 3+ буквы, берём первую букву последнего слова
            // иначе, если есть два слова длиной в 3+ буквы, берём первую букву второго слова
            // часть подтипа/должности игнорируется
            result = Regex
                .Replace(result,
                    @"^(\p{L})[^\s]*(?:\s+(?:\p{L}+\s+(?=\p{L}))?(?:(\p{L})\p{L}*)?)?$",
                    m => m.Groups[1].Value + m.Groups[2].Value)
                .Trim();

            var length = result.Length;
            if (length > 2)
            {
                result = result.Substring(0, 2);
            }
            // If cleaning removed everything, as with "123", the first character of the original
            // input is used instead.
            if (result.IsNullOrEmpty())
            {
                result = s[0].ToString();
            }
            return result.ToUpperInvariant();
        }

        /// <summary>
        /// Null passes through as null. Invalid Base64 throws a FormatException.
        /// </summary>
        public static byte[] FromBase64(this string s) => s == null ? null : Convert.FromBase64String(s);

        /// <summary>
        /// Decodes Base64 and then reads the bytes as UTF-8, the inverse of ToBase64.
        /// </summary>
        public static string FromBase64String(this string s) => Encoding.UTF8.GetString(s.FromBase64());

        /// <summary>
        /// Encodes the string's UTF-8 bytes, so non-ASCII text round-trips through
        /// FromBase64String.
        /// </summary>
        public static string ToBase64(this string s) =>
            s == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(s));

        /// <summary>
        ///     Converts a string to nullable type
        /// </summary>
        public static T? ToNullable<T>(this string s) where T : struct
        {
            // Starts as null, which is returned for null, empty or whitespace-only input.
            var result = new T?();
            try
            {
                if (!string.IsNullOrEmpty(s) && s.Trim().Length > 0)
                {
                    // Uses the component-model converter for T. Any conversion failure is
                    // swallowed and null is returned.
                    var conv = TypeDescriptor.GetConverter(typeof (T));
                    result = (T?) conv.ConvertFrom(s);
                }
            }
            catch
            {
                // ignored
            }
            return result;
        }

        /// <summary>
        ///     Returns string.Empty if string have a null value
        /// </summary>
        public static string ToStringEmptyIfNull(this string str) => str ?? string.Empty;

        /// <summary>
        ///     Removes any spaces
        /// </summary>
        public static string RemoveSpaces(this string str) => str.Replace(" ", string.Empty).Trim();

        public static void ExtractHostPort(this string str, out string host, out int port)
        {
            port = -1;
            // The scheme is stripped first so the colon in "://" is not taken as the port
            // separator.
            var index = str.IndexOf("://", StringComparison.OrdinalIgnoreCase);
            if (index >= 0)
            {
                str = str.Substring(index + "://".Length);
            }

            host = str;
            // The last colon is used, so everything after it must be an integer. Text like
            // "host:80/path" makes Convert.ToInt32 throw.
            index = str.LastIndexOf(':');
            if (index < 0)
            {
                return;
            }

            host = str.Substring(0, index).Trim();
            port = Convert.ToInt32(str.Substring(index + 1, str.Length - index - 1).Trim());
        }

        /// <summary>
        /// Splits at the first separator only: "a: b: c" gives key "a" and value "b: c". Both sides
        /// are trimmed, and false leaves both outputs null.
        /// </summary>
        public static bool ExtractKeyValue(this string str, out string key, out string value, string separator = ":")
        {
            key = null;
            value = null;
            var index = str.IndexOf(separator, StringComparison.OrdinalIgnoreCase);
            if (index < 0)
            {
                return false;
            }

            key = str.Substring(0, index).Trim();
            value = str.Substring(index + separator.Length).Trim();
            return true;
        }

        public static string Encrypt(this string str, string key) => EncryptionUtils.EncryptString(str, key);

        /// <summary>
        /// Expects Base64 ciphertext, decrypts it with ArrayExtensions.Decrypt, and reads the bytes
        /// as UTF-8.
        /// </summary>
        public static string Decrypt(this string str, string key, byte[] iv = null) =>
            Encoding.UTF8.GetString(ArrayExtensions.Decrypt(Convert.FromBase64String(str), key, iv));

        /// <summary>
        ///     Добавляет префикс к строке, если его еще нет
        /// </summary>
        /// <param name="str">Строка, к которой необходимо добавить префикс</param>
        /// <param name="prefix">Префикс</param>
        /// <param name="cmp">Способ сравнения строк</param>
        /// <returns>Строка с префиксом (с учётом исходного регистра)</returns>
        public static string AddPrefix(this string str, string prefix,
            StringComparison cmp = StringComparison.OrdinalIgnoreCase) =>
            str?.StartsWith(prefix, cmp) ?? true ? str : prefix + str;

        /// <summary>
        ///     Добавляет суффикс к строке, если его еще нет
        /// </summary>
        /// <param name="str">Строка, к которой необходимо добавить суффикс</param>
        /// <param name="suffix">Суффикс</param>
        /// <param name="cmp">Способ сравнения строк</param>
        /// <returns>Строка с суффиксом (с учётом исходного регистра)</returns>
        public static string AddSuffix(this string str, string suffix,
            StringComparison cmp = StringComparison.OrdinalIgnoreCase) =>
            str?.EndsWith(suffix, cmp) ?? true ? str : str + suffix;

        /// <summary>
        ///     Удаляет суффикс из строки, если он есть
        /// </summary>
        /// <param name="str">Строка, из которой необходимо удалить суффикс</param>
        /// <param name="suffix">Суффикс</param>
        /// <param name="cmp">Способ сравнения строк</param>
        /// <returns>Строка без суффикса (с учётом исходного регистра)</returns>
        public static string StripSuffix(this string str, string suffix,
            StringComparison cmp = StringComparison.OrdinalIgnoreCase)
        {
            // Throws when str is null.
            if (!str.EndsWith(suffix, cmp))
            {
                return str;
            }

            return str.Substring(0, str.Length - suffix.Length);
        }

        /// <summary>
        ///     Удаляет префикс из строки, если он есть
        /// </summary>
        /// <param name="str">Строка, из которой необходимо удалить префикс</param>
        /// <param name="prefix">Префикс</param>
        /// <param name="result">Результат</param>
        /// <param name="cmp">Способ сравнения строк</param>
        /// <returns>Строка без префикса (с учётом исходного регистра)</returns>
        public static bool TryStripPrefix(this string str, string prefix, out string result,
            StringComparison cmp = StringComparison.OrdinalIgnoreCase)
        {
            // result stays null when the prefix is absent, so callers must check the return value
            // before using it.
            result = null;
            if (str.StartsWith(prefix, cmp))
            {
                result = str.Substring(prefix.Length);
                return true;
            }

            return false;
        }

        /// <summary>
        ///     Удаляет префикс из строки, если он есть
        /// </summary>
        /// <param name="str">Строка, из которой необходимо удалить префикс</param>
        /// <param name="prefix">Префикс</param>
        /// <param name="cmp">Способ сравнения строк</param>
        /// <returns>Строка без префикса (с учётом исходного регистра)</returns>
        public static string StripPrefix(this string str, string prefix,
            StringComparison cmp = StringComparison.OrdinalIgnoreCase)
        {
            if (!str.StartsWith(prefix, cmp))
            {
                return str;
            }

            return str.Substring(prefix.Length);
        }

        /// <summary>
        ///     Interpolates a string with matching item number with specified arguments.
        ///     <see cref="http://www.codeproject.com/Articles/291590/Named-Placeholders-for-string-Format-in-Csharp" />
        /// </summary>
        public static string Parametrize(this string str, object[] values,
            OnParametrizedTextDelegate callback = null)
        {
            // With no values the text is returned untouched, placeholders included.
            if (values == null || !values.Any())
            {
                return str;
            }

            return ParametrizerRegex.Replace(str, m =>
            {
                // Placeholders are 1-based: "<1>" takes values[0]. An index of 0 or greater than
                // values.Length throws.
                var index = Convert.ToInt32(m.Groups[1].Value);
                var style = m.Groups[2].Value;
                var value = values[index - 1];
                if (string.IsNullOrEmpty(style))
                {
                    // A callback returning null falls back to the value's plain string form.
                    return callback?.Invoke(index, style, value) ?? Convert.ToString(value);
                }

                var t = style;
                if (callback != null)
                {
                    t = callback.Invoke(index, style, value);
                }

                // The style is printed after the value with one extra space. With values {3}, "<1
                // item>" has style " item" and becomes "3  item", with two spaces. A callback can
                // replace the style text.
                return string.Format("{0} {1}", value, t);
            });
        }

        /// <summary>
        ///     ToXDocument
        /// </summary>
        public static XDocument ToXDocument(this string value) => XDocument.Parse(value);

        /// <summary>
        ///     ToXmlDocument
        /// </summary>
        public static XmlDocument ToXmlDocument(this string value)
        {
            var doc = new XmlDocument();
            doc.LoadXml(value);
            return doc;
        }

        // The document written as text with the given settings (e.g. indented).
        public static string Print(this XmlDocument doc, XmlWriterSettings settings)
        {
            // The writer must be disposed before reading the builder so its buffered output is
            // flushed into it.
            var sb = new StringBuilder();
            using (var writer = XmlWriter.Create(sb, settings))
                doc.Save(writer);
            return sb.ToString();
        }

        public static bool TryDeserialize<T>(this string value, out T result)
        {
            var r = value.TryDeserialize(typeof(T), out var o);
            // result is default(T) unless the deserialized object is actually a T.
            result = o is T typed ? typed : default;
            return r;
        }

        /// <summary>
        ///     TryDeserialize
        /// </summary>
        public static bool TryDeserialize(this string value, Type t, out object result)
        {
            // A new XmlSerializer is created for each call.
            var s = new XmlSerializer(t);
            result = null;
            using (TextReader reader = new StringReader(value))
            using (var xmlReader = XmlReader.Create(reader))
            {
                try
                {
                    // CanDeserialize checks that the root element fits the type. A mismatched root
                    // returns false without an exception.
                    if (s.CanDeserialize(xmlReader))
                    {
                        result = s.Deserialize(xmlReader);
                        return true;
                    }
                }
                catch (XmlException)
                {
                    // Only malformed XML is turned into false. Errors raised by the serializer
                    // itself still propagate.
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        ///     Deserialize as JSON string to object
        /// </summary>
        public static T DeserializeFromJson<T>(this string value) => JsonConvert.DeserializeObject<T>(value);

        /// <summary>
        ///     DeserializeFromXml
        /// </summary>
        public static object DeserializeFromXml(this string value, Type type)
        {
            // Unlike TryDeserialize there is no root check or exception handling, so any failure
            // propagates to the caller.
            var s = new XmlSerializer(type);
            using (TextReader reader = new StringReader(value))
            using (var xmlReader = XmlReader.Create(reader))
            {
                return s.Deserialize(xmlReader);
            }
        }

        /// <summary>
        ///     DeserializeFromXml
        /// </summary>
        public static T DeserializeFromXml<T>(this string value) => (T) value.DeserializeFromXml(typeof (T));

        /// <see
        ///     cref="https://stackoverflow.com/questions/244531/is-there-an-alternative-to-string-replace-that-is-case-insensitive" />
        public static string ReplaceIgnoreCase(this string text, string findWhat, string replaceWith) =>
            Regex.Replace(text, Regex.Escape(findWhat), replaceWith.ToSafeString().Replace("$", "$$"),
                RegexOptions.IgnoreCase);

        /// <summary>
        /// Applies each pair in dictionary enumeration order over the whole builder, so a later key
        /// can match text inserted by an earlier one.
        /// </summary>
        public static string ReplaceAll(this string text, Dictionary<string, string> dict,
            Func<string, string> format = null)
        {
            var sb = new StringBuilder(text);
            foreach (var kvp in dict)
            {
                // format transforms each value before insertion. If it returns null, the raw value
                // is used.
                sb.Replace(kvp.Key, format?.Invoke(kvp.Value) ?? kvp.Value);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Replaces every occurrence of each string in what with the same replacement.
        /// </summary>
        public static string ReplaceAll(this string text, IEnumerable<string> what, string with) =>
            text.ReplaceAll(what, callback => with);

        /// <summary>
        /// The callback receives the search string, not the match position, and is called once per
        /// search string.
        /// </summary>
        public static string ReplaceAll(this string text, IEnumerable<string> strs, Func<string, string> callback)
        {
            var sb = new StringBuilder(text);
            foreach (var s in strs)
            {
                sb.Replace(s, callback.Invoke(s));
            }
            return sb.ToString();
        }

        public static bool IsInBrackets(this string text, string openedBracket = "(", string closedBracket = ")") =>
            text.StartsWith(openedBracket) && text.EndsWith(closedBracket);

        /// <summary>
        /// Wraps only when the text is not already both opened and closed: "(a)" stays "(a)", while
        /// "(a" becomes "((a)".
        /// </summary>
        public static string Brackets(this string text, string openedBracket = "(", string closedBracket = ")") =>
            !text.IsInBrackets(openedBracket, closedBracket) ? openedBracket + text + closedBracket : text;

        /// <summary>
        /// Decides whether search text looks like a phone number. Whitespace is skipped, digits are
        /// counted, and any letter or listed symbol rejects the text; other characters such as "+",
        /// "-" and parentheses are ignored.
        /// </summary>
        public static bool IsTelephoneNumberForSearching(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            var allowedSymbols = new[] {'$', '%', '@', '&', '£', '₽', ','};
            var count = 0;
            foreach (var c in text)
            {
                if (char.IsWhiteSpace(c))
                {
                    continue;
                }
                if (char.IsDigit(c))
                {
                    count++;
                    continue;
                }
                if (char.IsLetter(c) || allowedSymbols.Contains(c))
                {
                    return false;
                }
            }
            // At least three digits are required: "+1 (23)" returns true, "12" returns false.
            return count > 2;
        }

        [Obsolete]
        public static bool IsTelephoneNumber(this string text) =>
            !string.IsNullOrEmpty(text) && TelephoneRegex.IsMatch(text);

        public static bool IsEmailString(this string text) =>
            !string.IsNullOrEmpty(text) && EmailRegex.IsMatch(text);

        public static string ToEmailString(this string text, string domain) =>
            !text.IsEmailString() ? string.Join("@", text, domain) : text;

        /// <summary>
        /// Succeeds only with exactly one "@" and non-empty parts on both sides. On a wrong count
        /// both outputs stay null.
        /// </summary>
        public static bool SplitEmailString(this string text, out string user, out string host)
        {
            user = host = null;
            var splitted = text.Split('@');

            if (splitted.Length != 2)
            {
                return false;
            }

            user = splitted[0];
            host = splitted[1];

            if (user.IsNullOrEmpty() || host.IsNullOrEmpty())
            {
                return false;
            }

            return true;
        }

        public static string LettersAndDigitsOnly(this string text) =>
            new string(text.Where(c => char.IsLetterOrDigit(c)).ToArray());

        /// <summary>
        /// Splits on whitespace and trims from each word only the punctuation characters that occur
        /// in this text. "Hi, there!" gives "Hi" and "there"; symbols such as "$" are kept.
        /// </summary>
        public static string[] WordsOnly(this string text)
        {
            var punctuation = text.Where(char.IsPunctuation).Distinct().ToArray();
            return text.Split()
                .Select(x => x.Trim(punctuation)).Where(w => !w.IsNullOrEmpty()).ToArray();
        }

        /// <summary>
        /// Adds "s" unless the count is 1 or -1 or the text already ends in "s". A count of 0 is
        /// treated as plural.
        /// </summary>
        public static string Pluralize(this string text, int count) =>
            Math.Abs(count) != 1 && !text.EndsWith("s") ? text + "s" : text;

        /// <summary>
        /// Passes the text between braces to the callback and substitutes its result: "{name}"
        /// calls callback("name"). Any braces inside the match are stripped too.
        /// </summary>
        public static string FormatWithCallback(this string value, Func<string, string> callback) =>
            CurlyBracketRegex.Replace(value,
                match => callback.Invoke(match.Value.ReplaceAll(new[] {"{", "}"}, string.Empty)));

        public static string FormatWith(this string value, params object[] args) => string.Format(value, args);

        /// <summary>
        /// Null or empty input gives an empty string, not a pair of quotes.
        /// </summary>
        public static string Wrap(this string str, string begin = "'", string end = "'") =>
            string.IsNullOrEmpty(str) ? string.Empty : begin + str + end;

        /// <summary>
        ///     Returns url with new host name
        /// </summary>
        public static string ReplaceHost(this string original, string newHostName) =>
            new UriBuilder(original) {Host = newHostName}.Uri.ToString();

        /// <summary>
        /// Yields each run of letters and digits: "ab-12 c" gives "ab", "12" and "c". Evaluation is
        /// lazy.
        /// </summary>
        public static IEnumerable<string> ExtractText(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                yield break;
            }

            var sb = new StringBuilder();
            foreach (var c in text)
            {
                if (char.IsLetterOrDigit(c))
                {
                    sb.Append(c);
                    continue;
                }
                if (sb.Length > 0)
                {
                    yield return sb.ToString();
                    sb.Clear();
                }
            }
            if (sb.Length > 0)
            {
                yield return sb.ToString();
            }
        }

        /// <summary>
        /// Keeps digits, plus a single "+" only if it comes before any other kept character. "tel:
        /// +1 (234) 56" gives "+123456". Text without digits gives "", and null gives null.
        /// </summary>
        public static string ExtractPhoneNumber(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            var sb = new StringBuilder();
            foreach (var c in text)
            {
                if (char.IsDigit(c))
                {
                    sb.Append(c);
                    continue;
                }
                if (sb.Length == 0 && '+' == c)
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        ///     Extracts string between start and end strings and passes it to the callback.
        /// </summary>
        public static string ExtractBetweenAndReplace(this string str, string begin, string end,
            Func<string, string> callback)
        {
            begin = "(" + Regex.Escape(begin) + ")";
            end = "(" + Regex.Escape(end) + ")";
            // Anchored at both ends, so the whole string must start with begin and end with end.
            // "." does not match newlines, so multi-line text is left unchanged.
            var finder = new Regex("^" + begin + "(.*?)" + end + "$");
            // Group 2 is the text between the delimiters. The callback's result replaces the whole
            // string, delimiters included.
            return finder.Replace(str, m => callback.Invoke(m.Groups[2].Value));
        }

        public static string Sha1(this string str) => HashUtils.Sha1(str);

        /// <summary>
        /// Midpoints round away from zero: 2.345 becomes 2.35 and -2.345 becomes -2.35.
        /// </summary>
        public static decimal RoundCurrencyValue(this decimal value) => decimal.Round(value, 2, MidpointRounding.AwayFromZero);

        public static bool SafeStartsWith(this string str, string value, StringComparison stringComparison) =>
            str != null && str.StartsWith(value, stringComparison);

        /// <summary>
        /// Returns at most length characters from startposition: ("abcdef", 2, 3) gives "cde". A
        /// null string, or a start past the end, gives "".
        /// </summary>
        public static string SafeSubstring(this string stringVal, int startposition, int length)
        {
            if (stringVal == null)
            {
                return string.Empty;
            }
            if (startposition > stringVal.Length - 1)
            {
                return string.Empty;
            }
            // A negative length returns the whole original string, ignoring startposition.
            if (length < 0)
            {
                return stringVal;
            }
            var word = stringVal.Substring(startposition, stringVal.Length - startposition);
            if (word.Length > length)
            {
                word = word.Substring(0, length);
            }
            return word;
        }

        public static string[] SafeSplit(this string str, string separator,
            StringSplitOptions options = StringSplitOptions.None) =>
            str?.Split(new[] {separator}, options);

        /// <summary>
        /// Returns the text before the first separator, or the whole string when the separator is
        /// absent. IndexOf(string) here compares with the current culture.
        /// </summary>
        public static string SplitLeft(this string str, string separator)
        {
            var index = str.IndexOf(separator);
            return index < 0 ? str : str.Substring(0, index);
        }

        /// <summary>
        /// Returns the text after the first separator, or "" when it is absent, the counterpart of
        /// SplitLeft.
        /// </summary>
        public static string SplitRight(this string str, string separator)
        {
            var index = str.IndexOf(separator);
            return index < 0 ? string.Empty : str.Substring(index + separator.Length);
        }

        /// <summary>
        ///     Returns string.Empty if string have a null value and trim string value
        /// </summary>
        public static string SafeTrim(this string stringVal) => stringVal == null ? string.Empty : stringVal.Trim();

        public static string SafeTrim(this string stringVal, int maxLength) =>
            SafeTrim(stringVal).Trim(maxLength);

        /// <summary>
        /// Trims, cuts to length, then trims again, so the result can be shorter than length: "
        /// abc def  " with 4 gives "abc".
        /// </summary>
        public static string Trim(this string stringVal, int length)
        {
            if (string.IsNullOrEmpty(stringVal))
            {
                return string.Empty;
            }
            var output = stringVal.Trim();
            if (output.Length > length)
            {
                output = output.Substring(0, length).Trim();
            }
            return output.Trim();
        }

        public static string PadLengthTo(this string s, int length) => PadLengthTo(s, length, ' ');

        /// <summary>
        /// Null or empty input becomes padChar repeated length times. Otherwise longer text is cut
        /// and shorter text is left-aligned with spaces, not padChar: "ab", 4, '0' gives "ab  ".
        /// </summary>
        public static string PadLengthTo(this string s, int length, char padChar)
        {
            if (string.IsNullOrEmpty(s))
            {
                s = new string(padChar, length);
            }

            if (s.Length > length)
            {
                s = s.Substring(0, length);
            }
            else
            {
                // The format item "{0,-N}" pads on the right to width N.
                s = string.Format("{0," + "-" + length + "}", s);
            }
            return s;
        }

        public static string PadLengthTo(this string s, int length, char padChar, bool trimToLength)
        {
            if (string.IsNullOrEmpty(s))
            {
                s = new string(padChar, length);
            }

            // When trimToLength is false, longer text is kept whole, because format alignment only
            // pads and never cuts.
            if (trimToLength && s.Length > length)
            {
                s = s.Substring(0, length);
            }
            else
            {
                s = string.Format("{0," + "-" + length + "}", s);
            }
            return s;
        }

        public static bool IsNullOrEmpty(this string str) => string.IsNullOrEmpty(str);
        public static bool IsNullOrWhiteSpace(this string str) => string.IsNullOrWhiteSpace(str);

        /// <summary>
        /// Throws for null rather than returning false. Text matching the pattern is passed to the
        /// Guid constructor, which throws if it rejects it.
        /// </summary>
        public static bool GuidTryParse(string s, out Guid result)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s");
            }

            // Accepts three shapes: 32 bare hex digits, the dashed form with optional braces or
            // parentheses, and the brace-wrapped list of hex fields.
            const string GUID_LENIENT_MATCH_PATTERN = @"^[A-Fa-f0-9]{32}$" +
                                                      @"|^({|\()?[A-Fa-f0-9]{8}-([A-Fa-f0-9]{4}-){3}[A-Fa-f0-9]{12}(}|\))?$" +
                                                      @"|^({)?[0xA-Fa-f0-9]{3,10}(, {0,1}[0xA-Fa-f0-9]{3,6}){2}, {0,1}({)([0xA-Fa-f0-9]{3,4}, {0,1}){7}[0xA-Fa-f0-9]{3,4}(}})$";
            var match = new Regex(GUID_LENIENT_MATCH_PATTERN);
            if (match.Match(s).Success)
            {
                result = new Guid(s);
                return true;
            }
            result = Guid.Empty;
            return false;
        }

        public static string ToSafeLower(this string str) => str?.ToLower() ?? string.Empty;

        public static string ToSafeString(this object obj) => obj != null ? obj.ToString() : string.Empty;

        public static string ToSafeUpper(this string str) => str?.ToUpper() ?? string.Empty;

        public static string FixAmpersands(this string str) => str == null ? string.Empty : str.Replace("&", "&&");

        public static void IfNotNullOrEmpty(this string str, Action<string> action)
        {
            if (!str.IsNullOrEmpty())
            {
                action(str);
            }
        }

        /// <summary>
        /// Unlike OrDefaultIfNullOrEmpty, whitespace-only text also returns defaultValue, since it
        /// is trimmed before the check. Text that is not blank is returned untrimmed.
        /// </summary>
        public static string IfNullOrEmptyAssign(this string str, string defaultValue) =>
            str == null ? defaultValue : str.SafeTrim() == string.Empty ? defaultValue : str;

        public static string OrDefaultIfNullOrEmpty(this string str, string defaultValue) =>
            !string.IsNullOrEmpty(str) ? str : defaultValue;

        public static string OrDefaultIfNullOrWhiteSpace(this string str, string defaultValue) =>
            !string.IsNullOrWhiteSpace(str) ? str : defaultValue;

        public static string NullIfEmpty(this string value) => !string.IsNullOrEmpty(value) ? value : null;

        /// <see cref="http://stackoverflow.com/questions/678038/fastest-implementation-for-a-reverse-of-mid-and-left-substr-functions" />
        public static string SafeRight(this string s, int length) => s?.Substring(Math.Max(0, s.Length - length));

        /// <see cref="http://stackoverflow.com/questions/678038/fastest-implementation-for-a-reverse-of-mid-and-left-substr-functions" />
        public static string SafeTake(this string str, int length, out string taken)
        {
            // Moves length characters into taken and returns what is left. Positive lengths take
            // from the start and negative lengths from the end.
            if (str == null)
            {
                taken = null;
                return null;
            }

            var count = length;
            var start = 0;
            if (count < 0)
            {
                // Negative lengths are clamped to the string length: "abcdef" with -2 gives taken
                // "ef" and returns "abcd".
                count = Math.Min(str.Length, -count);
                start = str.Length - count;
            }
            else
            {
                count = Math.Min(str.Length, length);
            }
            // Remove the text to move out and then return.
            taken = str.Substring(start, count);
            // With "abcdef" and 2, taken is "ab" and "cdef" is returned. A length beyond the end
            // takes everything and returns "".
            return length >= 0 ? str.Substring(count) : str.Substring(0, start);
        }

        /// <summary>
        /// With the ellipsis the result is exactly maxLen characters: "abcdef" with 4 gives "abc…".
        /// A maxLen of 0 with the ellipsis throws.
        /// </summary>
        public static string Truncate(this string str, int maxLen, bool withEllipsis = true) =>
            string.IsNullOrEmpty(str) || str.Length <= maxLen
                ? str
                : withEllipsis
                    ? str.Substring(0, maxLen - 1) + "…"
                    : str.Substring(0, maxLen);

        /// <summary>
        /// Keeps the end of the string instead of the start: "abcdef" with 4 gives "…def".
        /// </summary>
        public static string TruncateStart(this string str, int maxLen, bool withEllipsis = true) =>
            string.IsNullOrEmpty(str) || str.Length <= maxLen
                ? str
                : withEllipsis
                    ? "…" + str.Substring(str.Length - maxLen + 1)
                    : str.Substring(str.Length - maxLen);
    }
}
