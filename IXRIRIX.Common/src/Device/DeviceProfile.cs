using System;
using System.Collections.Generic;
using IXRIRIX.Common.Core;

namespace IXRIRIX.Common.Device
{
    /// <summary>
    /// Serializable, but AudioInfo, NetworkInfo and AccessToken are marked NonSerialized, so a
    /// deserialized profile has them null and they must be set again.
    /// </summary>
    [Serializable]
    public class DeviceProfile
    {
        /// <summary>
        /// Id has no setter, so the identity of a profile is fixed at construction.
        /// </summary>
        public DeviceProfile(string id)
        {
            this.Id = id;
        }

        /// <summary>
        /// Holds connector-specific settings keyed by the CommonCustomData constants; starts empty
        /// rather than null.
        /// </summary>
        public Dictionary<string, string> CustomData { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Gets the DeviceId uniquely identifying this profile in the namespace of the <see cref="CanonicalPlatform"/>.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Gets and sets the device class, determining protocol and variant.
        /// </summary>
        public DeviceClass DeviceClass { get; set; }

        public DeviceType DeviceType { get; set; }

        public string DeviceName { get; set; }

        public string PlatformVersion { get; set; }

        /// <summary>
        /// Optional email domain.
        /// </summary>
        public string Domain { get; set; }

        /// <summary>
        /// Connector specfic meaning.
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// Gets and sets the optional access token identifier.
        /// </summary>
        public string AccessTokenProviderId { get; set; }

        /// <summary>
        /// Optional path e.g. for XMPP messagging directory (bosh-xmpp)
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Optional port
        /// </summary>
        public int? Port { get; set; }

        /// <summary>
        /// Optional username
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Optional DN or Broadworks extension (alias 1 in Cisco XML)
        /// </summary>
        public string Extension { get; set; }

        /// <summary>
        /// Gets and sets the password. Optional or required, dependant on device class type and user registration type.
        /// <para/>
        /// Corresponds to the SIP Proxy/Digest/Password field in the CP portal and alias 2 in Cisco XML.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets and sets the country code.
        /// </summary>
        public string CountryPhoneCode { get; set; }

        /// <summary>
        /// This is actually not part of profile...
        /// It instructs the device manager to restrict the number of device to the one specific by Id, removing all others in SDK.
        /// </summary>
        public bool Restricted { get; set; }

        /// <summary>
        /// The AudioInfo (if provided) determins the mode of URA and other audio settings.
        /// </summary>
        [field: NonSerialized]
        public AudioInfo AudioInfo { get; set; }

        /// <summary>
        /// Fluent helper that replaces AudioInfo with the value read from preferences and returns
        /// this profile for chaining.
        /// </summary>
        public DeviceProfile WithAudioInfo()
        {
            this.AudioInfo = Device.AudioInfo.FromPreferences();
            return this;
        }

        /// <summary>
        /// The NetworkInfo (if provided) determins desired network interface (IP per interface).
        /// </summary>
        [field: NonSerialized]
        public NetworkInfo NetworkInfo { get; set; }

        /// <summary>
        /// Fluent helper; NetworkInfo.FromPreferences returns null when no interface preference
        /// exists, so this can clear NetworkInfo.
        /// </summary>
        public DeviceProfile WithNetworkInfo()
        {
            this.NetworkInfo = Device.NetworkInfo.FromPreferences();
            return this;
        }

        /// <summary>
        /// Gets and sets the optional dialing endpoints, supersede any other connector specfic mechanism. Doesn't contain XSI None Line Id.
        /// </summary>
        public DialingEndpointInfo[] DialingEndpoints { get; set; }

        /// <summary>
        /// Gets and sets the access token required to make requests against the CP portal.
        /// </summary>
        [field: NonSerialized]
        public AccessToken AccessToken { get; set; }

        /// <summary>
        /// Formats as "Id (DeviceType, DeviceClass)"; only identifying fields are included, never
        /// credentials.
        /// </summary>
        public override string ToString()
        {
            return $"{Id} ({DeviceType}, {DeviceClass})";
        }

        /// <summary>
        /// Key names for CustomData. Each value is the string stored in the dictionary, so renaming
        /// a value breaks lookups of data already stored under the old key.
        /// </summary>
        public static class CommonCustomData
        {
            /// <summary>
            /// Holds SIP location in unified format (host[:[optional-port-number-as-senseless-int] where host is ipv4 or domain name)
            /// </summary>
            public const string SipLocation = @"SipLocation";

            /// <summary>
            /// Holds SIP transport information
            /// </summary>
            public const string SipTransportType = @"SipTransportType";

            /// <summary>
            /// Holds SIP DNS SRV flag
            /// </summary>
            public const string SipDnsSrv = @"SipDnsSrv";

            /// <summary>
            /// Holds SIP User-Agent header addition
            /// </summary>
            public const string SipUserAgent = @"SipUserAgent";

            /// <summary>
            /// Holds device BLF user
            /// </summary>
            public const string BlfUser = @"BlfUser";

            /// <summary>
            /// Flags if SIP dialer should remove 'tel:' suffix
            /// </summary>
            public const string DigitsOnly = @"RemoveTelSuffix";

            /// <summary>
            /// Holds SIP domain used for endpoint's SIP URI composition
            /// </summary>
            public const string SipDomain = @"SipDomain";

            /// <summary>
            /// Holds if encription isdenabled for SIP RTP media
            /// </summary>
            public const string SipRtpSecure = @"SipRtpSecure";

            /// <summary>
            /// SIP RTP Codecs through |
            /// </summary>
            public const string SipRtpCodecs = @"SipRtpCodecs";

            /// <summary>
            /// RTP Port range start
            /// </summary>
            public const string SipRtpPortStart = @"SipRtpPortStart";

            /// <summary>
            /// RTP Port range end
            /// </summary>
            public const string SipRtpPortEnd = @"SipRtpPortEnd";

            /// <summary>
            /// Gets and sets the group call pickup code.
            /// </summary>
            public const string PickupCode = @"PickupCode";

            /// <summary>
            /// XSI refresh token.
            /// </summary>
            public const string XsiRefreshToken = @"XsiRefreshToken";
        }
    }
}
