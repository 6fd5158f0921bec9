using System;
using System.Linq;
using System.Text;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Storage;

namespace IXRIRIX.Common.Preferences
{
    /// <summary>
    /// <para>The key of a preference */
    /// Each key is made up out of the untagged key and optionally a tag: 
    /// IXRIRIX.Util.Navigation.CurrentPage or IXRIRIX.Util.Navigation.CurrentPage@5573 
    /// Can be easily translated from string via implicit operator : PreferencesKey pref = "key";
    /// Can be created from a tag : PreferencesKey.Tagged("key", "tag");
    /// Can be created from parsing a string with an '@' char : PreferencesKey.Parse("IXRIRIX.Util.Navigation.CurrentPage@5573");
    /// Back to string using ToString()
    /// </para>
    /// </summary>
    public sealed class PreferencesKey
    {
        /// <summary>
        /// The non-tagged key
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// The tag part of the key, e.g. the @... part
        /// </summary>
        public string Tag { get; }

        /// <summary>
        /// Zero means no revision; ToString writes it only when greater than zero.
        /// </summary>
        public int Revision { get; }

        public static PreferencesKey LoginAccessToken { get; } = "Login.AccessToken";

        public static PreferencesKey LoginNewPassword { get; } = "Login.NewPassword";

        public static PreferencesKey Tagged(string key, string tag, int rev = 0)
        {
            return new PreferencesKey(key, tag, rev);
        }

        public PreferencesKey(string key, string tag = null, int rev = 0)
        {
            Key = key;
            Tag = tag;
            Revision = rev;
        }

        public static PreferencesKey Parse(string str)
        {
            // The last '@' splits key from tag, so "a@b@c" gives key "a@b" and tag "c".
            var idx = str.LastIndexOf('@');
            string tag = null;
            var text = str;
            if (idx >= 0)
            {
                text = str.Substring(0, idx);
                tag = str.Substring(idx + 1);
            }

            // A numeric last dotted segment is read as the revision: "A.B.3@x" gives key "A.B",
            // revision 3, tag "x".
            var parts = text.Split('.');
            int rev;
            // When parsing fails rev is 0, so an unnumbered key keeps revision 0.
            if (int.TryParse(parts.Last(), out rev))
            {
                text = string.Join(".", parts.Take(parts.Length - 1));
            }

            return new PreferencesKey(text, tag, rev);
        }

        public override string ToString()
        {
            var text = new StringBuilder(Key);

            // Mirrors Parse: key, then ".revision", then "@tag", so a positive revision
            // round-trips.
            if (Revision > 0)
            {
                text.Append(".").Append(Revision);
            }

            if (!Tag.IsNullOrEmpty())
            {
                text.Append("@").Append(Tag);
            }

            return text.ToString();
        }

        /// <summary>
        /// A plain string becomes the key as given, with no tag or revision parsed out of it.
        /// </summary>
        public static implicit operator PreferencesKey(string text)
        {
            return new PreferencesKey(text, null);
        }
    }

    public class StringSetEventArgs : System.EventArgs
    {
        public string Key { get; }

        public string Value { get; }

        public string Tag { get; }

        /// <summary>
        /// Revision is not carried into the event arguments.
        /// </summary>
        public StringSetEventArgs(PreferencesKey key, string value)
        {
            Key = key.Key;
            Value = value;
            Tag = key.Tag;
        }
    }
}
