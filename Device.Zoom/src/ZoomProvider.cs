/*
 * Supplies login and profile data for the Zoom device through OAuth. The profile and credential
 * calls wrap their work in the OAuth flow with a token from stored preferences, build a
 * short-lived REST client from that token, and dispose it when done. ProvideCredentials also
 * requires readable phone settings before returning updated credentials, and GetDeviceProfiles
 * turns credentials into a device profile without any network call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Device.Zoom.Client;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Settings;

namespace Device.Zoom {
    public class ZoomProvider: ICredentialsProvider {
        public const string Tag = "Zoom";

        #region implementation of IProvider

        public string Id
            => nameof(ZoomProvider);

        #endregion

        #region implementation of IProfileProvider

        /// <summary>
        /// Builds fresh parameters from branding on every call and overrides the code exchange. The
        /// form sends grant_type, code and redirect_uri, and the client id and secret go in an HTTP
        /// Basic header as base64 of "id:secret".
        /// </summary>
        public static OAuthParams GetOAuthParams() {
            var oParams = OAuthParams.FromBranding();
            oParams.CustomExchangeTokenParameters = code => new Dictionary<string, string> {
                ["grant_type"] = oParams.GrantType,
                ["code"] = code,
                ["redirect_uri"] = oParams.RedirectUri
            };
            oParams.CustomExchangeHeaders = new Dictionary<string, string> {
                ["Authorization"] = "Basic " + (oParams.ClientId + ":" + oParams.ClientSecret).ToBase64()
            };

            return oParams;
        }

        public Task<UserProfile> GetUserProfile(LoginCredentials credentials) {
            return OAuthFlow.ExecuteWithOAuthTokenFromPreferences(async token => {
                using(var z = new ZoomClient(token)) {
                    var usr = await z.GetUser("me");

                    Client.DTO.PhoneUserSettingsDto res = null;
                    res = await z.GetPhoneUserSettings("me");
                    var tel = res.OutboundCaller.Number;
                    // With no outbound caller number, the external number falls back to a plus
                    // sign and the country code; for example, country code 49 gives "+49".
                    if(tel.IsNullOrEmpty())
                        tel = "+" + res.Country.CountryCode;

                    return new UserProfile {
                        UserId = usr.AccountId,
                        Department = usr.Dept,
                        ExternalTel = tel,
                        InternalTel = res.ExtensionNumber,
                        Name = String.Join(" ", usr.FirstName, usr.LastName),
                        Email = usr.Email
                    };
                }
            }, GetOAuthParams(), Tag);
        }

        #endregion

        #region implementation of ICredentialsProvider

        /// <summary>
        /// Returns exactly one profile, tagged with the provider tag, that copies user name,
        /// server, access token and password from the credentials.
        /// </summary>
        public Task<DeviceProfile[]> GetDeviceProfiles(LoginCredentials creds) {
            return Task.FromResult(new[] {
                new DeviceProfile(Tag) {
                    Username = creds.Username,
                    Server = creds.Server,
                    AccessToken = creds.AccessToken,
                    Password = creds.Password,
                    DeviceClass = DeviceClass.VoipPhone,
                    DeviceType = DeviceType.Zoom
                }
            });
        }

        public Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword) {
            throw new NotImplementedException();
        }

        public Task<LoginCredentials> ProvideCredentials(LoginCredentials creds, string providerId, bool auto) {
            return OAuthFlow.ExecuteWithOAuthTokenFromPreferences(async token => {
                using(var z = new ZoomClient(token)) {
                    var res = await z.GetUser("me");
                    // Any failure reading the phone user settings is replaced by a user-facing
                    // message about a Phone license, and the original exception is dropped.
                    try {
                        await z.GetPhoneUserSettings("me");
                    }
                    catch {
                        throw new UserFriendlyException("Could not log in. Do you have a Phone license?");
                    }

                    // The passed credentials are cloned, and the clone gets the account email as
                    // user name and the token used for these calls.
                    var ret = (LoginCredentials)creds.Clone();
                    ret.Username = res.Email;
                    ret.AccessToken = token;

                    return ret;
                }
            }, GetOAuthParams(), Tag);
        }

        #endregion

    }
}
