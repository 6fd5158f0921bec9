using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Xml.Schema;
using System.Xml.Serialization;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Utils;
using DataDirection = IXRIRIX.Common.DataDirection;
using Device.Goto.Client.DTO;
using Device.Goto.Client.WsDTO;
using Device.Goto;
using Device.Goto.Client;

namespace Device.Goto
{
    #region Goto Provider Class

    /// <summary>
    ///     GoTo credentials provider
    /// </summary>
    public class GotoProvider : ICredentialsProvider, IProvider, IProfileProvider
    {
        /// <summary>
        ///     Provider tag used for self identification and matching with <see cref="DeviceProfile.Tag" /> property
        /// </summary>
        public const string Tag = "Goto";

        /// <summary>
        ///     Provider identifier
        /// </summary>
        public string Id => "GotoProvider";

        #region Array

        /// <summary>
        /// Maps a line's region code to the country dialing prefix, matched case-insensitively, so
        /// "gb" and "GB" both give "+44". Several regions can share a prefix, as US and CA both
        /// give "+1".
        /// </summary>
        private static readonly Dictionary<string, string> RegionMap = new Dictionary<string, string>(
            StringComparer.OrdinalIgnoreCase)
        {
            {"GB", "+44"}, //UK
            {"US", "+1"}, //US
            {"CA", "+1"}, //CA
            {"MX", "+52"}, //MX
            {"DE", "+49"}, //DE
            {"IE", "+353"}, //IE
            {"BR", "+55"}, //BR
            {"ES", "+34"}, //ES
            {"FR", "+33"}, //FR
            {"RO", "+40"}, //RO
            {"AU", "+61"}, //AU
            {"BE", "+32"}, //BE
            {"HR", "+385"}, //HR
            {"PL", "+48"}, //PL
            {"SE", "+46"}, //SE
            {"LV", "+371"}, //LV
            {"IL", "+972"}, //IL
            {"HU", "+36"}, //HU
            {"FI", "+358"}, //FI
            {"SG", "+65"} //SG
        };

        #endregion

        /// <summary>
        ///     Gets OAuth params for Desktop login
        /// </summary>
        /// <returns>Ready OAuth params instance</returns>
        public static OAuthParams GetOAuthParams()
        {
            return OAuthParams.FromBranding();
        }

        /// <summary>
        /// Every request and response passing through the returned client is written to the data
        /// log under the Goto device type. When a refresh delegate is passed, the client can renew
        /// an expired token itself.
        /// </summary>
        public static GotoClient CreateClient(AccessToken t, RefreshTokenDelegate refreshTokenDelegate = null)
        {
            return new GotoClient(t, refreshTokenDelegate, "https://api.jive.com", "https://realtime.jive.com",
                HttpClientFactory.Default.CreateHttpClient(handler =>
                {
                    //wrap the supplied handler in a logger
                    return new HttpClientLoggingHandler2(handler,
                        rq => { DataLogger.Log(DeviceType.Goto.ToString(), DataDirection.Sent, rq); },
                        rp => { DataLogger.Log(DeviceType.Goto.ToString(), DataDirection.Received, rp); });
                }));
        }

        /// <summary>
        ///     Perform login to GoTo API and get a user profile
        /// </summary>
        /// <param name="credentials">User credentials to use upon login</param>
        /// <returns>User profile instance</returns>
        public Task<UserProfile> GetUserProfile(LoginCredentials credentials)
        {
            // The token handed to this callback is ignored. The client is built from the access
            // token already stored in the credentials.
            return OAuthFlow.ExecuteWithOAuthTokenFromPreferences(async token =>
            {
                using (var c = CreateClient(credentials.AccessToken))
                {

                    // The user data lookup needs the username from the identity service, so these
                    // two calls have to run in this order.
                    var me = await c.GetMe();
                    var user = await c.GetUserData(me.UserName);

                    var lineResponse = await c.GetLines();

                    //pickn the line that is primary
                    var line = lineResponse.Items.First(f => f.Primary);

                    // When the user belongs to several PBXes the last one is used. If there are
                    // none, pbx is null and UserId becomes null.
                    var pbx = user.Data.Tenants.Pbxes.LastOrDefault();


                    // An unknown or null region leaves the prefix empty. The branded default
                    // country code is used then, and "+1" if branding has none.
                    var region = RegionMap.GetValueOrDefault(line.Region);
                    if (region.IsNullOrEmpty())
                        region = Branding.Current.TryGetStringOrDefault("GeneralDefaultCountryCodeString", "+1");

                    return new UserProfile
                    {
                        UserId = pbx?.UserInfo.UserId,
                        ExternalTel = region,
                        InternalTel = line.Number,
                        Name = line.Name
                    };
                }
            }, GetOAuthParams(), Tag);
        }

        /// <param name="creds">Credentials being activated</param>
        /// <returns>
        ///     Device profile of type <see cref="DeviceProfile" /> based on login token data and device settings
        ///     data fetched from backend
        /// </returns>
        public Task<DeviceProfile[]> GetDeviceProfiles(LoginCredentials creds)
        {
            // The callback token is unused here as well, because the client runs on
            // creds.AccessToken.
            return OAuthFlow.ExecuteWithOAuthTokenFromPreferences(async (token) =>
            {
                using (var c = CreateClient(creds.AccessToken))
                {
                    var linesResponse = await c.GetLines();
                    var ordinal = 0;

                    //HACK: explictly typed to Dictionary to deal with a limitation in this dotnet/csharp implementation
                    Dictionary<string, DialingEndpointInfo> dic = null;
                    // ToDictionary throws if two lines share an Id. Each Ordinal records the
                    // line's position in the response, so the first line gets 0, the next 1, and
                    // so on.
                    dic = linesResponse.Items.ToDictionary(d => d.Id, d =>
                    {
                        const DeviceClass dc = DeviceClass.Phone;
                        // The last argument is always true, since dc is the constant Phone.
                        return new DialingEndpointInfo(d.Number,
                            d.Id,
                            d.Name,
                            dc,
                            dc == DeviceClass.Phone) { Ordinal = ordinal++ };
                    });


                    // Only one device profile is returned, and it holds every line as a dialing
                    // endpoint.
                    return new[]
                    {
                        new DeviceProfile(Tag)
                        {
                            Username = creds.Username,
                            Server = creds.Server,
                            AccessToken = creds.AccessToken,
                            DeviceClass = DeviceClass.Phone,
                            DeviceType = DeviceType.Goto,
                            DialingEndpoints = dic.Values.ToArray(),
                        }
                    };
                }
            }, GetOAuthParams(), Tag);
        }

        /// <summary>
        ///     Core provider function that performs login.
        ///     Performs OAuth login and fills the authentication token and username
        ///     within a copy of the credentials instance.
        ///     The following part of login stage (requesting user profile and device profiles)
        ///     is covered by <see cref="GetUserProfile" /> and <see cref="GetDeviceProfiles" /> methods respectively.
        /// </summary>
        /// <param name="creds">Login credentials, server may also be optionally specified</param>
        /// <param name="providerId">Id of calling provider (for example, "RC")</param>
        /// <param name="auto">true is automatic login is being performed, false if it's an explicit user login request</param>
        public Task<LoginCredentials> ProvideCredentials(LoginCredentials creds, string providerId, bool auto)
        {
            // Unlike the other calls, this one uses the token supplied by the OAuth flow. The
            // token is then saved into the cloned credentials, so later profile calls read it from
            // there.
            return OAuthFlow.ExecuteWithOAuthTokenFromPreferences(async (token) =>
            {
                using (var c = CreateClient(token))
                {
                    var me = await c.GetMe();
                    // A clone is made so the caller's credentials object is not changed.
                    var newCreds = (LoginCredentials)creds.Clone();
                    newCreds.Username = me.UserName;
                    newCreds.LicensingUsername = me.UserName;
                    newCreds.AccessToken = token;
                    return newCreds;
                }
            }, GetOAuthParams(), Tag);
        }

        public Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword)
        {
            throw new NotSupportedException();
        }
    }

    #endregion Goto Provider Class

}
