/*
 * Settings bag describing one device to load: identity, connection endpoint, credentials, owner
 * details, and optional audio, network and dialing data. All properties are settable. Only Id has
 * a non-default initial value, and UsernameWithDomain is computed from Username and Domain.
 */
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Device
{
    public sealed class DeviceLoadInfo
    {
        /// <summary>
        /// Each new instance gets a fresh GUID string unless it is overwritten.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();

        public DeviceLoadInfo()
        {
        }

        public override string ToString()
        {
            return $"{Id} ({DeviceType}, {DeviceClass})";
        }

        public DeviceClass DeviceClass { get; set; }

        public DeviceType DeviceType { get; set; }

        public string Domain { get; set; }

        public string Host { get; set; }

        /// <summary>
        /// Null means no port was given.
        /// </summary>
        public int? Port { get; set; }

        /// <summary>
        /// User.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Extension.
        /// </summary>
        public string Extension { get; set; }

        public string Password { get; set; }

        public string InternalTel { get; set; }

        public string ExternalTel { get; set; }

        public string OwnerName { get; set; }

        public string TwoLetterCountryCode { get; set; }

        public string Department { get; set; }

        public string Email { get; set; }

        public AccessToken AccessToken { get; set; }

        public bool Restricted { get; set; }

        public string PlatformVersion { get; set; }

        /// <summary>
        /// Username string with domain.
        /// </summary>
        public string UsernameWithDomain
        {
            get
            {
                // When the IsEmailString extension accepts Username, it is used as is; otherwise
                // it is joined with Domain, so u and d give u@d, and a null Domain gives u@.
                if (Username.IsEmailString())
                    return this.Username;
                else
                    return string.Join("@", Username, Domain);
            }
        }

        /// <summary>
        /// Null unless set; no keys are assumed here.
        /// </summary>
        public Dictionary<string, string> CustomData { get; set; }

        public string DeviceName { get; set; }

        public AudioInfo AudioInfo { get; set; }

        public NetworkInfo NetworkInfo { get; set; }

        public DialingEndpointInfo[] DialingEndpoints { get; set; }

        public string UserId { get; set; }

        public string Path { get; set; }

        public string AccessTokenProviderId { get; set; }
    }
}
