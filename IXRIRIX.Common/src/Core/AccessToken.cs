/*
 * Wraps an OAuth access token with its optional refresh token and an absolute expiry instant. The
 * factory methods turn a relative lifetime into that instant, or use DateTime.MaxValue for a token
 * that never expires.
 */
using System;
using IXRIRIX.Common.OAuth;

namespace IXRIRIX.Common.Core
{
    public class AccessToken
    {
        public string Value { get; }
        public string RefreshToken { get; }
        public DateTime ExpiresAt { get; }
        /// <summary>
        /// ExpiresAt is compared with DateTime.UtcNow, so it is read as UTC. With DateTime.MaxValue
        /// the result stays a very large positive number, so IsExpired stays false.
        /// </summary>
        public long ExpiresInSeconds => (long) (this.ExpiresAt - DateTime.UtcNow).TotalSeconds;
        public bool IsExpired => this.ExpiresInSeconds < 0;

        public static AccessToken FromOAuthResult(OAuthResult result)
        {
            // A zero or negative ExpiresIn means no expiry. For example, 3600 gives an ExpiresAt
            // one hour from now.
            if(result.ExpiresIn > 0)
                return new AccessToken(result.AccessToken, result.RefreshToken, TimeSpan.FromSeconds(result.ExpiresIn));
            return new AccessToken(result.AccessToken, result.RefreshToken, DateTime.MaxValue);
        }

        public static AccessToken Permanent(string value)
        {
            return new AccessToken(value, null, DateTime.MaxValue);
        }

        public AccessToken(string value, string refreshToken, DateTime expiresAt)
        {
            this.Value = value;
            this.RefreshToken = refreshToken;
            this.ExpiresAt = expiresAt;
        }

        public AccessToken(string value, string refreshToken, TimeSpan expiresIn)
        {
            this.Value = value;
            this.RefreshToken = refreshToken;
            this.ExpiresAt = DateTime.UtcNow.Add(expiresIn);
        }
    }
}
