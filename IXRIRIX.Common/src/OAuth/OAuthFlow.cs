using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Logging;

namespace IXRIRIX.Common.OAuth
{
    /// <summary>
    /// Sign-in for providers whose tokens live in the user's preferences ("OAuth.&lt;tag&gt;"): the
    /// stored token is used (refreshed when stale) and a new sign-in runs only when that fails.
    /// </summary>
    public static class OAuthFlow
    {
        private static string Key(string tag) => "OAuth." + tag.Trim();

        private static OAuthResult Load(string tag)
        {
            var json = Preferences.Preferences.Default?.GetString(Key(tag));
            return string.IsNullOrEmpty(json) ? null : new OAuthResult(null, JObject.Parse(json));
        }

        private static void Save(string tag, OAuthResult result) =>
            Preferences.Preferences.Default?.SetString(Key(tag), result?.Json?.ToString(Newtonsoft.Json.Formatting.None));

        private static AccessToken ToToken(OAuthResult r)
        {
            var expiresAt = (long?)r.Json?["expires_at"];
            return expiresAt.HasValue
                ? new AccessToken(r.AccessToken, r.RefreshToken, DateTimeOffset.FromUnixTimeSeconds(expiresAt.Value).UtcDateTime)
                : AccessToken.FromOAuthResult(r);
        }

        // The stored token as it is (null when none is stored).
        public static AccessToken LoadTokenFromPreferences(string tag) => Load(tag) is OAuthResult r ? ToToken(r) : null;

        public static void SaveAcessTokenToPreferences(AccessToken token, string tag) =>
            Save(tag, new OAuthResult(null, new JObject { ["access_token"] = token.Value, ["refresh_token"] = token.RefreshToken,
                ["expires_at"] = new DateTimeOffset(DateTime.SpecifyKind(token.ExpiresAt, DateTimeKind.Utc)).ToUnixTimeSeconds() }));

        public static async Task<AccessToken> RefreshTokenFromPreferences(OAuthParams p, string tag)
        {
            var stored = Load(tag) ?? throw new InvalidOperationException("No stored token for " + tag);
            var refreshed = await OAuthProvider.Default.RequestRefreshToken(p, stored.RefreshToken).ConfigureAwait(false);
            Save(tag, refreshed);
            return ToToken(refreshed);
        }

        public static async Task<T> ExecuteWithOAuthTokenFromPreferences<T>(Func<AccessToken, Task<T>> action, OAuthParams p, string tag,
            bool forceNew = false, Func<OAuthResult, Task> onResult = null)
        {
            var stored = forceNew ? null : Load(tag);
            if (stored?.AccessToken != null)
            {
                try
                {
                    var token = ToToken(stored);
                    if (token.IsExpired && token.RefreshToken != null)
                    {
                        stored = await OAuthProvider.Default.RequestRefreshToken(p, token.RefreshToken).ConfigureAwait(false);
                        token = ToToken(stored);
                    }
                    if (!token.IsExpired)
                    {
                        var res = await action(token).ConfigureAwait(false);
                        Save(tag, stored);
                        return res;
                    }
                }
                catch (Exception e)
                {
                    Logger.Warning($"Stored {tag} token could not be used, signing in again: {e.Message}");
                }
            }

            var result = await OAuthProvider.Default.PerformOAuth(null, null, p, OAuthResponseMethod.Query).ConfigureAwait(false);
            if (result?.AccessToken == null)
                throw new OperationCanceledException("Sign-in was not completed" + (result?.Error != null ? ": " + result.Error : "."));
            if (onResult != null)
                await onResult(result).ConfigureAwait(false);
            var ret = await action(ToToken(result)).ConfigureAwait(false);
            Save(tag, result);
            return ret;
        }
    }
}
