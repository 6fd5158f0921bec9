/*
 * Supplies credentials, licences and a profile from a signed JWT given in the environment's
 * PartnerUser value. ProvideCredentials and GetLicences both validate that token against the
 * branding's partner public keys, and each failure logs an error, flushes the log targets and
 * aborts the platform. Credentials use the token's uuid claim as username, first moving stored
 * user data from a previous user to it. Licences map the token's license claim through the
 * branding licence map. Device profiles are returned empty and password change is not supported.
 */
using System;
using System.Threading.Tasks;
using System.IdentityModel.Tokens.Jwt;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Utils;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;

namespace IXRIRIX.Common.Core.Providers
{
    public class DalmetroProvider: IProfileProvider, ICredentialsProvider, ILicenseProvider
    {
        public const string ProviderId = "DalmetroProvider";

        private readonly IKeyValueStorageFactory _factory;

        public string Id => ProviderId;

        public DalmetroProvider(IKeyValueStorageFactory factory)
        {
            _factory = factory;
        }

        public Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword)
        {
            throw new NotImplementedException();
        }

        public Task<DeviceProfile[]> GetDeviceProfiles(LoginCredentials credentials)
        {
            return Task.FromResult(new DeviceProfile[0]);
        }

        /// <summary>
        /// Tries each parsed key in turn and returns the first token that validates; if none does,
        /// it aborts the platform and returns null.
        /// </summary>
        private JwtSecurityToken ParseTokenOrDie()
        {
            foreach (var key in JwtUtils.ParseKeys(Branding.Branding.Other.PartnerPublicKey.Value))
            {
                if (JwtUtils.TryValidate(UcEnvironment.PartnerUser, key, out var token))
                {
                    return (JwtSecurityToken)token;
                }
            }
            Logger.Error("Invalid/expired JWT token");
            Logger.FlushAllTargets();
            Platform.Platform.Current.Abort();
            return null;
        }

        public Task<License[]> GetLicences(LoginCredentials credentials, string providerId)
        {
            if (!ParseTokenOrDie().Payload.TryGetValue("license", out var licValue))
            {
                Logger.Error("Invalid JWT token");
                Logger.FlushAllTargets();
                Platform.Platform.Current.Abort();
                return Task.FromResult<License[]>(null);
            }
            // The claim value is the key into the branding licence map, and an empty entry there
            // also counts as failure.
            var lic = Branding.Branding.License.LicensesMap.Value[licValue.ToString()];
            if (lic.IsNullOrEmpty())
            {
                Logger.Error($"license not found in JWT token: {licValue}");
                Logger.FlushAllTargets();
                Platform.Platform.Current.Abort();
                return Task.FromResult<License[]>(null);
            }

            return Task.FromResult(new[] {new License(lic, licValue.ToString())});
        }

        public Task<UserProfile> GetUserProfile(LoginCredentials credentials)
        {
            // When no partner phone number is set, the external number falls back to a plus sign
            // followed by the credentials' country code.
            return Task.FromResult(new UserProfile {Name = "", UserId = credentials.Username, ExternalTel = UcEnvironment.PartnerTel ?? "+" + credentials.CountryPhoneCode});
        }

        public Task<LoginCredentials> ProvideCredentials(LoginCredentials creds, string partnerId, bool auto)
        {
            Logger.Trace("");
            if (UcEnvironment.PartnerUser.IsNullOrEmpty())
            {
                Logger.Error("User is not provided via command-line args. Terminating.");
                Logger.FlushAllTargets();
                Platform.Platform.Current.Abort();
                return Task.FromResult<LoginCredentials>(null);
            }

            if (!ParseTokenOrDie().Payload.TryGetValue("uuid", out var uuid))
            {
                Logger.Error("uuid not found in JWT token");
                Logger.FlushAllTargets();
                Platform.Platform.Current.Abort();
                return Task.FromResult<LoginCredentials>(null);
            }

            // Moving storage only when a previous user is named lets data kept under that name
            // carry over to the uuid; a failed move is only logged and login still proceeds.
            if (!UcEnvironment.PartnerPreviousUser.IsNullOrEmpty())
            {
                try
                {
                    _factory.MoveUserStorage(UcEnvironment.PartnerPreviousUser, uuid.ToString());
                }
                catch
                {
                    Logger.Error("Could not move configuration.");
                }
            }

            return Task.FromResult(new LoginCredentials {Server = "", Username = uuid.ToString()});
        }
    }
}
