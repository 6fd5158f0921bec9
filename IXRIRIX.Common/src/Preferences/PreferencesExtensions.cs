using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Preferences
{
    public static class PreferencesExtensions
    {
        // Encrypted values carry this prefix; values without it are legacy plain text.
        private const string EncryptedPrefix = "enc:";

        private static readonly string[] TokenKeys = { "Login.AccessToken", "Login.RefreshToken", "Login.ExpiresAt" };

        public static string GetString(this IPreferences prefs, string key, string tag) =>
            prefs.GetString(PreferencesKey.Tagged(key, tag));

        public static void SetString(this IPreferences prefs, string key, string value, string tag) =>
            prefs.SetString(PreferencesKey.Tagged(key, tag), value);

        // A key read or written under a tag, at revision limit.
        public static string GetString(this IPreferences prefs, PreferencesKey key, string tag, int limit) =>
            prefs.GetString(new PreferencesKey(key.Key, tag, limit));

        public static void SetString(this IPreferences prefs, PreferencesKey key, string value, string tag, int limit) =>
            prefs.SetString(new PreferencesKey(key.Key, tag, limit), value);

        public static string GetStringOrDefault(this IPreferences prefs, PreferencesKey key, string defaultValue = null) =>
            prefs.GetString(key) ?? defaultValue;

        public static string GetStringOrDefault(this IPreferences prefs, string key, string defaultValue, string tag, int rev) =>
            prefs.GetString(new PreferencesKey(key, tag, rev)) ?? defaultValue;

        public static string[] GetStringArray(this IPreferences prefs, PreferencesKey key) =>
            prefs.GetString(key).ToStringArray();

        public static void SetStringArray(this IPreferences prefs, PreferencesKey key, IEnumerable<string> values) =>
            prefs.SetString(key, values == null ? null : string.Join(",", values));

        public static DateTime? GetDateTime(this IPreferences prefs, string key, string tag = null)
        {
            var s = prefs.GetString(PreferencesKey.Tagged(key, tag));
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var d) ? d : null;
        }

        public static void SetDateTime(this IPreferences prefs, string key, DateTime value, string tag = null) =>
            prefs.SetString(PreferencesKey.Tagged(key, tag), value.ToString("o", CultureInfo.InvariantCulture));

        public static void SetEncryptedString(this IPreferences prefs, PreferencesKey key, string value) =>
            prefs.SetString(key, value == null ? null : EncryptedPrefix + value.Encrypt(Platform.Platform.Current.EncryptionKey));

        // Reads an encrypted value, or a legacy plain one (re-saved encrypted when writeEncrypted);
        // a value that no longer decrypts is removed and null returned.
        public static string GetEncryptedOrLegacyStringOrDie(this IPreferences prefs, PreferencesKey key, bool writeEncrypted)
        {
            var raw = prefs.GetString(key);
            if (raw == null) return null;
            if (!raw.StartsWith(EncryptedPrefix, StringComparison.Ordinal))
            {
                if (writeEncrypted) prefs.SetEncryptedString(key, raw);
                return raw;
            }
            try
            {
                return raw.Substring(EncryptedPrefix.Length).Decrypt(Platform.Platform.Current.EncryptionKey);
            }
            catch (Exception)
            {
                prefs.SetString(key, null);
                return null;
            }
        }

        public static string TryGetEncryptedOrUnencryptedString(this IPreferences prefs, PreferencesKey key)
        {
            var raw = prefs.GetString(key);
            if (raw == null || !raw.StartsWith(EncryptedPrefix, StringComparison.Ordinal)) return raw;
            try
            {
                return raw.Substring(EncryptedPrefix.Length).Decrypt(Platform.Platform.Current.EncryptionKey);
            }
            catch (Exception)
            {
                return null;
            }
        }

        // Drops stored sign-in tokens (any tag) so the next login starts afresh.
        public static void ClearTokens(this IPreferences prefs)
        {
            foreach (var key in prefs.EnumerateKeys().ToArray())
            {
                var name = key.ToString().Split('@')[0];
                if (TokenKeys.Contains(name) || name.StartsWith("Login.Session.", StringComparison.Ordinal))
                    prefs.SetString(key, null);
            }
        }
    }
}
