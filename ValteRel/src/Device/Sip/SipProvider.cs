/*
 * Serves the SIP login path as a credentials, policy, user-profile and device-profile provider.
 * Credentials pass through unchanged, the policy list is always empty, and the user profile is
 * filled straight from the credentials. GetDeviceProfiles checks that a server is set and splits
 * the username into user and domain. It then loads a throwaway SipClient with those settings, logs
 * and rethrows any load error, and always unloads the client. Only after a successful load does it
 * return one VoIP SIP device profile. Password changes are not supported.
 */
using Device.Sip.Client;
using System;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.DiagnosticsReport.Report;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

#pragma warning disable 67

namespace Device.Sip
{
    public class SipProvider : IPolicyProvider, IProvider, ICredentialsProvider, IProfileProvider
    {
        const string LogSource = "SipProvider";

        public string Id => Constants.SipProviderId;

        #region Credentials

        /// <summary>
        /// The provider id and auto flag do not affect the result.
        /// </summary>
        public Task<LoginCredentials> ProvideCredentials(LoginCredentials creds, string providerId, bool auto)
        {
            return Task.FromResult(creds);
        }

        #endregion

        #region Policy
        public Task<Policy[]> GetPolicies(LoginCredentials credentials, string providerId)
        {
            return Task.FromResult(new Policy[0]);
        }

        /// <summary>
        /// Never raised in this class, since the policy set is fixed as empty.
        /// </summary>
        public event EventHandler PoliciesChanged;

        #endregion

        #region User Profile

        public Task<UserProfile> GetUserProfile(LoginCredentials credentials)
        {
            // Name and UserId both take the username; ExternalTel is the constant prefix followed
            // by the country phone code.
            var profile = new UserProfile
            {
                Name = credentials.Username,
                UserId = credentials.Username,
                InternalTel = credentials.Extension,
                ExternalTel = Constants.ExternalTelPrefix + credentials.CountryPhoneCode
            };
            return Task.FromResult(profile);
        }
        #endregion

        #region Device Profile

        public Task<DeviceProfile[]> GetDeviceProfiles(LoginCredentials credentials)
        {
            // Checked before any client is created, so an empty server fails with a message meant
            // for the user.
            if (credentials.Server.IsNullOrEmpty())
            {
                throw new IXRIRIX.Common.Exceptions.UserFriendlyException("Sip server is empty");
            }

            // If the username can't be split as an e-mail address, the whole username is used with
            // the server as domain.
            if (!credentials.Username.SplitEmailString(out var userName, out var domain))
            {
                userName = credentials.Username;
                domain = credentials.Server;
            }

            // This client exists only to test that the settings load; a load failure reaches the
            // caller after logging.
            var sip = new SipClient(Branding.Sip.LicenseKey19.Value);
            try
            {
                var loadInfo = new SipClientLoadInfo
                {
                    Password = credentials.Password,
                    Domain = domain,
                    DisplayName = Constants.SipDeviceDisplayName,
                    Proxy = credentials.Server,
                    Username = userName,
                    Ext = credentials.Extension,
                };

                sip.Load(loadInfo);
            }
            catch (Exception e)
            {
                Logger.Exception(e, LogSource, "Load sip error", 69);
                throw;
            }
            finally
            {
                // Runs after success and failure alike, so no loaded client outlives this method.
                sip.Unload();
            }

            // The profile keeps the resolved user and domain, while server, password, extension
            // and country code come straight from the credentials.
            var deviceProfile = new DeviceProfile(Constants.SipDeviceDisplayName)
            {
                DeviceClass = DeviceClass.VoipSip,
                DeviceType = DeviceType.Voip,
                Username = userName,
                Domain = domain,
                Extension = credentials.Extension,
                CountryPhoneCode = credentials.CountryPhoneCode,
                Server = credentials.Server,
                Password = credentials.Password,
            }.WithAudioInfo().WithNetworkInfo();
            return Task.FromResult(new[] { deviceProfile });
        }
        #endregion

        public Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword)
        {
            // Throws at call time instead of returning a faulted task.
            throw new NotSupportedException();
        }
    }
}
