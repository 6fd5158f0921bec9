/*
 * Issues random tokens and tracks each one's UTC expiry in a concurrent dictionary. Check
 * validates a token, and TryRefresh swaps a live token for a new one. The default lifespan is two
 * hours.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Addin.Api
{
    public class TokenKeeper
    {
        public TimeSpan TokenLifespan { get; set; } = TimeSpan.FromHours(2);

        public bool Check(string token)
        {
            if (_tokens.TryGetValue(token, out var expiration))
            {
                // A token is still valid at the exact moment it expires; once that moment has
                // passed, it is removed and rejected.
                if (expiration < DateTime.UtcNow)
                {
                    _tokens.TryRemove(token, out _);
                    return false;
                }

                return true;
            }

            return false;
        }


        private readonly ConcurrentDictionary<string, DateTime> _tokens = new ConcurrentDictionary<string, DateTime>();

        public KeyValuePair<string, DateTime>? TryRefresh(string oldToken)
        {
            // The old token is removed whether or not it has expired, so it cannot be refreshed
            // twice; unknown or expired tokens give null.
            if (_tokens.TryRemove(oldToken, out var expiration) && expiration >= DateTime.UtcNow)
            {
                return Issue();
            }
            else
            {
                return null;
            }
        }

        public KeyValuePair<string, DateTime> Issue()
        {
            var str = GenerateToken();
            var exp = DateTime.UtcNow.Add(TokenLifespan);

            _tokens[str] = exp;
            return new KeyValuePair<string, DateTime>(str, exp);
        }

        private static string GenerateToken()
        {
            var bytes = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }

            // The 16 random bytes become 32 lowercase hex characters; for example, the bytes 0A FF
            // give "0aff".
            return BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
        }
    }
}
