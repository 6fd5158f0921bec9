/*
 * Supplies sign-in credentials, the user profile and a single device profile for the FenreRix
 * account type. Sign-in goes through the private ExecuteWithAccessToken, which tries the token
 * stored in preferences, then a refresh-token exchange, then an interactive OAuth form. It saves
 * tokens only after a call succeeds with them. The clients built here get no refresher, so their
 * HTTP errors propagate to that outer fallback.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Preferences;

namespace Device.FenreRix
{
    public class FenreRixProvider : IProfileProvider
    {
        public string Id => "FenreRixProvider";

        // The account signs in through OAuth: its password is not changed from here.
        public Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword) => throw new NotSupportedException();

        public const string Tag = "FenreRix";

        /// <summary>
        /// The token tried comes from preferences, not from creds.AccessToken; the result keeps the
        /// caller's password and server but takes the extension as Username.
        /// </summary>
        public async Task<LoginCredentials> ProvideCredentials(LoginCredentials creds, string providerId, bool auto)
        {
            Logger.Trace($"creds:{creds}, auto:{auto}");
            var result = await ExecuteWithAccessToken(async token =>
            {
                using (var client = new Client.FenreRixClient(token, baseUrl: creds.Server))
                {
                    var presenceDto = await client.GetPresence();
                    // Returns the working token together with the extension, so both reach the
                    // returned credentials.
                    return (token, presenceDto.Entry[0].Extension);
                }
            });

            return new LoginCredentials
            {
                Username = result.Extension,
                Password = creds.Password,
                Server = creds.Server,
                AccessToken = result.token
            };
        }

        public async Task<UserProfile> GetUserProfile(LoginCredentials credentials)
        {
            // Uses the credentials' token with no refresher, so an expired token surfaces as an
            // exception instead of a new login.
            using (var client = new Client.FenreRixClient(credentials.AccessToken, baseUrl: credentials.Server))
            {
                var resp = await client.GetUserDetails();
                var details = resp.GetUserDetailsResponse;
                return new UserProfile
                {
                    Name = details.name,
                    Email = details.email,
                    Department = ""
                };
            }
        }

        public Task<DeviceProfile[]> GetDeviceProfiles(LoginCredentials credentials)
        {
            // Completes synchronously with one PBX profile that mirrors the given credentials.
            return Task.FromResult(new[]
            {
                new DeviceProfile
                    (
                        "4psa"
                    )
                    {
                        Username = credentials.Username,
                        Password = credentials.Password,
                        AccessToken = credentials.AccessToken,
                        DeviceType = DeviceType.FenreRix,
                        DeviceClass = DeviceClass.PBX,
                        Server = credentials.Server
                    }
            });
        }

        [Obsolete("Review and use OAuthFlow instead")]
        private async Task<T> ExecuteWithAccessToken<T>(Func<AccessToken, Task<T>> callback, bool forceOAuth = false)
        {
            // Rebuilt from the two strings saved under Tag, with DateTime.MaxValue as the expiry;
            // only a failing call leads to a refresh.
            var accessToken = new AccessToken(
                Preferences.Default.GetString("Login.AccessToken", Tag),
                Preferences.Default.GetString("Login.RefreshToken", Tag),
                DateTime.MaxValue
            );

            var oauthParams = OAuthParams.FromBranding();

            // An empty stored token goes straight to the interactive form; non-HTTP exceptions
            // from the callback are not caught and propagate.
            if (!accessToken.Value.IsNullOrEmpty())
            {
                try
                {
                    return await callback(accessToken);
                }
                catch (Exception exception) when (exception is HttpResponseException)
                {
                    // Without a refresh token, the HTTP failure also falls through to the form.
                    if (!accessToken.RefreshToken.IsNullOrEmpty())
                    {
                        try
                        {
                            accessToken =
                                AccessToken.FromOAuthResult(
                                    await OAuthProvider
                                        .Default.RequestRefreshToken(oauthParams, accessToken.RefreshToken)
                                );
                            // Tokens are saved only after the retried call succeeds, so a
                            // refreshed token that still fails is never stored.
                            var result = await callback(accessToken);
                            Preferences.Default.SetString("Login.AccessToken", accessToken.Value, Tag);
                            Preferences.Default.SetString("Login.RefreshToken", accessToken.RefreshToken, Tag);
                            return result;
                        }
                        catch (Exception exception2)
                        {
                            // A failed refresh or retry is logged and swallowed, and control
                            // continues to the interactive form.
                            Logger.Exception(exception2);
                        }
                    }
                }
            }

            var oauth = await OAuthProvider.Default.PerformOAuthWithForm(oauthParams);

            if (oauth == null)
            {
                // A null OAuth result ends sign-in with a user-facing exception.
                throw new UserFriendlyException("Failed to perform login");
            }

            accessToken = AccessToken.FromOAuthResult(oauth);
            {
                // If this call throws, the exception propagates and the new tokens are not saved.
                var result = await callback(accessToken);
                Preferences.Default.SetString("Login.AccessToken", oauth.AccessToken, Tag);
                Preferences.Default.SetString("Login.RefreshToken", oauth.RefreshToken, Tag);
                return result;
            }
        }
    }
}
