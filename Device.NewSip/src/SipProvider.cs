/*
 * Supplies SIP login data without any remote lookup. Credentials pass through unchanged, the
 * policy list is empty, and the user profile is built straight from credential fields.
 * GetDeviceProfiles first proves the credentials by loading a SipClient and then unloading it.
 * Only after that does it return one "sip" audio device profile carrying the resolved username and
 * domain. Password changes are not supported.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using Device.NewSip.Client;

namespace Device.NewSip
{
    public class SipProvider : IPolicyProvider, IProvider, ICredentialsProvider, IProfileProvider
    {
        private const string ProviderId = "SipProvider";

        public string Id => ProviderId;

        public Task<LoginCredentials> ProvideCredentials(LoginCredentials creds, string partnerId, bool auto)
        {
            return Task.FromResult(creds);
        }

        public Task<Policy[]> GetPolicies(LoginCredentials credentials, string partnerId)
        {
            // Always an empty array, and nothing here raises PoliciesChanged.
            return Task.FromResult(new Policy[0]);
        }

        public event EventHandler PoliciesChanged;

        public Task<UserProfile> GetUserProfile(LoginCredentials credentials)
        {
            // ExternalTel holds only "+" and the country code, not a full number. A code of "44"
            // gives "+44".
            return Task.FromResult(new UserProfile
            {
                Name = credentials.Username,
                UserId = credentials.Username,
                InternalTel = credentials.Extension,
                ExternalTel = "+" + credentials.CountryPhoneCode
            });
        }

        public Task<DeviceProfile[]> GetDeviceProfiles(LoginCredentials credentials)
        {
            if (credentials.Server.IsNullOrEmpty())
                throw new UserFriendlyException("Server is missing!");

            string username;
            string domain;
            if (!credentials.Username.SplitEmailString(out username, out domain))
            {
                username = credentials.Username;
                domain = credentials.Server;
            }

            var sip = new SipClient(Branding.Sip.LicenseKey19.Value);
            try
            {
                // Load serves as the credential check. Its exception is logged and rethrown, so no
                // profile is returned for bad settings. The finally block unloads the client on
                // both paths.
                sip.Load(new SipClientLoadInfo()
                {
                    Password = credentials.Password,
                    Domain = domain,
                    DisplayName = "test",
                    Proxy = credentials.Server,
                    Username = username,
                    Ext = credentials.Extension
                });
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                throw;
            }
            finally
            {
                sip.Unload();
            }

            // The profile keeps the plain password from the credentials, along with the server and
            // split login parts.
            return Task.FromResult(new[]{new DeviceProfile("sip")
            {
                DeviceClass = DeviceClass.Audio,
                DeviceType = DeviceType.Sip,
                Username = username,
                Domain = domain,
                Extension = credentials.Extension,
                CountryPhoneCode = credentials.CountryPhoneCode,
                Server = credentials.Server,
                Password = credentials.Password,
            }.WithAudioInfo().WithNetworkInfo()});
        }

        public Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword)
        {
            // Always throws, whatever the arguments.
            throw new NotSupportedException();
        }
    }
}
