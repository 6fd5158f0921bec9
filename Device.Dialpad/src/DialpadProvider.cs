#pragma warning restore

using System;
using System.Linq;
using System.Threading.Tasks;
using Device.Dialpad.Client;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.OAuth;

namespace Device.Dialpad
{
    // ReSharper disable once UnusedMember.Global
    /// <summary>
    /// Represents an UC.Common provider, capable of providing login credentials, user profiles and device profiles.
    /// </summary>
    public class DialpadProvider : ICredentialsProvider, IProvider, IProfileProvider
    {
        public const string Tag = "Dialpad";

        /// <summary>
        /// Id is computed from ah.bb.A() on every access instead of being held in a field.
        /// </summary>
        public string Id => ah.bb.A();

        /// <summary>
        /// The parameters are rebuilt from branding on each call, and all three token-using methods
        /// pass them to OAuthFlow together with ah.bb.a().
        /// </summary>
        public static OAuthParams GetOAuthParams()
        {
            return OAuthParams.FromBranding();
        }

        public Task<UserProfile> GetUserProfile(LoginCredentials credentials)
        {
            // OAuthFlow supplies a token from preferences to the lambda, and the lambda's result
            // becomes the task's result.
            return OAuthFlow.ExecuteWithOAuthTokenFromPreferences(async token =>
                {
                    // This client uses the token that the OAuth flow supplies, as in
                    // ProvideCredentials.
                    using var client = new DialpadClient(
                        token,
                        null,
                        ah.bb.R(),
                        null
                    );
                    var user = await client.GetUser(ah.bb.r());
                    // The first number is used as both the external and the internal number; a user
                    // with no phone number gets no number instead of failing the profile.
                    var phone = user.PhoneNumbers.ToEnumerableWithNullCheck().FirstOrDefault();
                    // string.Join treats a null name part as empty, so a user with only a first
                    // name gets that name followed by the ah.bb.g() separator; Email is the first
                    // entry of Emails.
                    return new UserProfile
                    {
                        UserId = user.Id,
                        ExternalTel = phone,
                        InternalTel = phone,
                        Name = string.Join(ah.bb.g(), user.FirstName, user.LastName),
                        Email = user.Emails[0]
                    };
                },
                GetOAuthParams(),
                ah.bb.a()
            );
        }

        public Task<DeviceProfile[]> GetDeviceProfiles(LoginCredentials creds)
        {
            return OAuthFlow.ExecuteWithOAuthTokenFromPreferences(async token =>
                {
                    // The using declaration disposes the client when the async lambda finishes,
                    // which is after the awaited device request has returned.
                    using var client = new DialpadClient(
                        token,
                        null,
                        ah.bb.R(),
                        null
                    );
                    var devices = await client.GetUserDevices(ah.bb.r());
                    // The array holds exactly one profile, which also carries the OAuth token, and
                    // each device becomes one SIP endpoint whose Id fills both identifier
                    // arguments.
                    return new[] {
                        new DeviceProfile(ah.bb.a())
                        {
                            Username = creds.Username,
                            Server = creds.Server,
                            AccessToken = token,
                            DeviceClass = DeviceClass.SipUa,
                            DeviceType = DeviceType.DialpadPhone,
                            DialingEndpoints = devices.Items.ToEnumerableWithNullCheck()
                                .Select(d => new DialingEndpointInfo(d.Id, d.Id,
                                        TypeToSource(d.Type, d.DisplayName), DeviceClass.SipUa,
                                        false
                                    )
                                )
                                .ToArray()
                        }
                    };
                },
                GetOAuthParams(),
                ah.bb.a()
            );
        }

        /// <summary>
        /// The type is compared with ordinal, case-sensitive equality: the ah.bb.B() type gets
        /// ah.bb.C(), the display name passed through Left(3), and ah.bb.c(); the ah.bb.b() type
        /// gets ah.bb.D(), the full display name, and ah.bb.c(); any other type returns the display
        /// name as it is.
        /// </summary>
        private string TypeToSource(string type, string displayName)
        {
            if (type == ah.bb.B())
                return ah.bb.C() + displayName.Left(3) + ah.bb.c();
            if (type == ah.bb.b())
                return ah.bb.D() + displayName + ah.bb.c();
            return displayName;
        }

        public Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword)
        {
            throw new NotImplementedException();
        }

        public Task<LoginCredentials> ProvideCredentials(LoginCredentials creds, string providerId, bool auto)
        {
            return OAuthFlow.ExecuteWithOAuthTokenFromPreferences(async token =>
                {
                    using var client = new DialpadClient(
                        token,
                        null,
                        ah.bb.R(),
                        null
                    );
                    var user = await client.GetUser(ah.bb.r());
                    // The result starts from creds.Clone(), so only Username and AccessToken are
                    // set here and every other field keeps what the clone carries.
                    var result = (LoginCredentials)creds.Clone();
                    // The first email becomes the login name, which is the same value
                    // GetUserProfile stores as Email.
                    result.Username = user.Emails[0];
                    result.AccessToken = token;
                    return result;
                },
                GetOAuthParams(),
                ah.bb.a()
            );
        }
    }
}
