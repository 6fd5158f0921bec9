/*
 * Turns a client id and secret into a signed-in user. An OAuth token is obtained first. The user's
 * contact record and click-to-call devices are then fetched once per client id and cached. That
 * cached pair feeds the login credentials, the user profile and the device profiles.
 * ProvideCredentials checks the token before the first lookup, and GetUserProfile and
 * GetDeviceProfiles read the same cache entry.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Device.Caltetix;
using ConnectSDK;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.LocaleFormats;
using IXRIRIX.Common.Misc;

namespace Device.Caltetix
{
    public class CaltetixProvider : ICredentialsProvider, IProfileProvider
    {
        /// <summary>
        /// Pairs the contact record and the device list fetched for one client id; one instance is
        /// cached per key in _sessions.
        /// </summary>
        public class UserAndDevices
        {
            
            public ConnectSDK.AddressBook.Models.V3.Contact Contact;
            public ConnectSDK.Voice.Models.V2.Calls.DevicesResponse Devices;
        }
        
        public const string Tag = "Caltetix";
        private readonly AsyncDuplicateLock _lock = new AsyncDuplicateLock();
        public string Id => "CaltetixProvider";

        /// <summary>
        /// Cache of fetched lookups, keyed by client id, or by "default" when the id is null;
        /// entries are added by GetUserAndDevices and are not removed in this class.
        /// </summary>
        private readonly ConcurrentDictionary<string, UserAndDevices> _sessions = new ConcurrentDictionary<string, UserAndDevices>();

        public const string ClientIdCustomData = "CaltetixClientId";
        public const string ClientSecretCustomData = "CaltetixClientSecret";
        
        /// <summary>
        /// Runs the token check, which may authorize or refresh. It then returns a clone of the
        /// input with AccessToken set and Username replaced by the contact's email, so the caller's
        /// object is left unchanged.
        /// </summary>
        public async Task<LoginCredentials> ProvideCredentials(LoginCredentials creds, string providerId, bool auto)
        {
            var p = new SimpleAuthorizationTokenProvider(creds.ClientId, creds.ClientSecret);
            await p.CheckToken();
            
            var newCreds = (LoginCredentials)creds.Clone();
            newCreds.AccessToken = p.Token;
            // This lookup builds its own token provider, which starts from the token stored under
            // the same preference tag as the one just checked.
            var d = await GetUserAndDevices(newCreds);
            newCreds.Username = d.Contact.Email;
         
            return newCreds;
        }

        public static string Server => Branding.Current.GetString("ProfileServerString");

        private async Task<UserAndDevices> GetUserAndDevices(LoginCredentials c)
        {
            // A null ClientId shares the "default" entry, while an empty string becomes its own
            // key.
            var key = c.ClientId ?? "default";
            // The cache check and the fill both happen inside the lock taken for this key, so
            // later calls with the same key return the cached pair without new server requests.
            using (await _lock.LockAsync(key))
            {
                if (_sessions.TryGetValue(key, out var existing))
                    return existing;
            
                var tokenProvider =
                    new SimpleAuthorizationTokenProvider(c.ClientId, c.ClientSecret);

                var unifiedClient = new UnifiedClient(tokenProvider);

                var me = await unifiedClient.AddressBookClient.GetUserDetails();
                var devices = await unifiedClient.VoiceClient.CallsClient.GetDevices();
                
                var s = new UserAndDevices
{
    Contact = me,
    Devices = devices
};

_sessions[key] = s;

return s;
            }
        }

        public async Task<UserProfile> GetUserProfile(LoginCredentials credentials)
        {
            var userAndDevices = await GetUserAndDevices(credentials);

            // Example: a branding value of "+44" becomes "44" here and is used below as "+44"; a
            // missing value gives just "+".
            var defaultCountryCode = Branding.Current.TryGetStringOrDefault("GeneralDefaultCountryCodeString", "")
                .StripPrefix("+", StringComparison.OrdinalIgnoreCase);
            // Only the first phone number is used; an empty list gives null and the fallback
            // below.
            var internationalNumber = userAndDevices.Contact.PhoneNumbers.FirstOrDefault()?.InternationalFormatNumber;

            return new UserProfile()
            {
                UserId = userAndDevices.Contact.Id,
                Department = userAndDevices.Contact.Department,
                InternalTel = userAndDevices.Contact.Pbx.Extension,
                ExternalTel = internationalNumber.IsNullOrEmpty() ? "+" + defaultCountryCode : internationalNumber,
                Email = userAndDevices.Contact.Email,
                Name = userAndDevices.Contact.DisplayName
            };
        }

        public async Task<DeviceProfile[]> GetDeviceProfiles(LoginCredentials credentials)
        {
            var userAndDevices = await GetUserAndDevices(credentials);
        
            // The default flag is computed in the constructor call before the initializer
            // increments ordinal, so the first named device gets Ordinal 0 and is the default.
            // Example: devices A, B (unnamed) and C give A ordinal 0 as the default and C ordinal
            // 1.
            var ordinal = 0;
            // Devices with empty names are dropped; two devices with the same Id make ToDictionary
            // throw.
            var dic = userAndDevices.Devices.ClickToCallDevices
                .Where(w => !w.Name.IsNullOrEmpty()).ToDictionary(
                    d => d.Id,
                    d => new DialingEndpointInfo(d.Id, d.Id, d.Name, DeviceClass.HardwarePhone, ordinal == 0)
                    {
                        Ordinal = ordinal++
                    });

            var list = new List<DeviceProfile>();
            // A single profile is returned, carrying the client id and secret in CustomData under
            // the keys declared above.
            list.Add(new DeviceProfile(Tag)
            {
                AccessToken = credentials.AccessToken,
                DeviceType = DeviceType.Caltetix,
                DeviceClass = DeviceClass.HardwarePhone,
                Server = credentials.Server,
                DialingEndpoints = dic?.Values.ToArray(),
                CustomData = new Dictionary<string, string>()
                {
                    {ClientIdCustomData, credentials.ClientId},
                    {ClientSecretCustomData, credentials.ClientSecret}
                }
            });
            
            return list.ToArray();
        }

        public Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword)
        {
            throw new NotImplementedException();
        }
    }
}
