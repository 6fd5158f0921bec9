/*
 * Supplies credentials, a user profile and device profiles for a telephony platform reached
 * through T2600HzClient. ProvideCredentials authenticates with account name, username and
 * password, then stores the returned token plus AccountId and UserId in CustomData. GetUserProfile
 * and GetDeviceProfiles rely on those two keys and open a fresh client for each call. The device
 * list has one forwarding profile listing the user's dialable devices, followed by one SIP profile
 * per softphone and one Teams profile per Teams device. Password change is not supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Device.T2600Hz.Client;
using Device.T2600Hz.Client.DTO;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.OAuth;

namespace Device.T2600Hz
{
    public class T2600HzProvider : ICredentialsProvider, IProfileProvider
    {
        public const string Tag = "T2600Hz";

        public string Id
        {
            get { return "T2600HzProvider"; }
        }

        private static bool CanCreateSip
        {
            get
            {
                return Branding.Current.GetString("VelnoRelSoftphoneCanCreateBoolean").ToSafe(true);
            }
        }

        public static OAuthParams GetOAuthParams()
        {
            return OAuthParams.FromBranding();
        }

        public async Task<UserProfile> GetUserProfile(LoginCredentials credentials)
        {
            // Requires the AccountId and UserId entries that ProvideCredentials puts into
            // CustomData.
            using (var client = new T2600HzClient(credentials.AccessToken.Value, credentials.CustomData["AccountId"], UcEnvironment.Server))
            {
                var userId = credentials.CustomData["UserId"];
                var user = (await client.GetUser(userId)).User;
                var defaultCountryCode = Branding.Current.TryGetStringOrDefault("GeneralDefaultCountryCodeString", "");
                return new UserProfile
                {
                    UserId = userId,
                    InternalTel = user.CallerId.Internal.Number,
                    ExternalTel = defaultCountryCode,
                    Name = string.Join(" ", user.FirstName, user.LastName),
                    Email = user.Email
                };
            }
        }

        public async Task<DeviceProfile[]> GetDeviceProfiles(LoginCredentials credentials)
        {
            var hasSoftphone = false;

            using (var client = new T2600HzClient(credentials.AccessToken.Value, credentials.CustomData["AccountId"], UcEnvironment.Server))
            {
                var accountId = credentials.CustomData["AccountId"];
                var userId = credentials.CustomData["UserId"];

                var userDevicesDtoArray = (await client.GetUserDevices(userId)).UserDevices;
                var uri = new Uri(credentials.Server);
                // A branded proxy of the form host:port is split, e.g. "sip.host:5080" gives host
                // "sip.host" and port 5080. A value without exactly one colon is used whole as the
                // host with port 5060. If the port text does not parse, TryParse sets port to 0.
                var proxy = Branding.Current.TryGetStringOrDefault("SipProxyString", "");
                var port = 5060;
                var platformVersion = string.Empty;

                if (!proxy.IsNullOrEmpty())
                {
                    var strArray = proxy.Split(':');
                    if (strArray.Length == 2)
                    {
                        proxy = strArray[0];
                        int.TryParse(strArray[1], out port);
                    }
                }
                else
                {
                    // Without a branded proxy, the host of credentials.Server is used with the
                    // default SIP port 5060.
                    proxy = uri.Host;
                    port = 5060;
                }

                var deviceProfiles = new List<DeviceProfile>();
                var ordinal = 0;
                Dictionary<string, DialingEndpointInfo> dialEndpoints = null;


                // Every user device starts as a dialing endpoint keyed by device id, with ordinals
                // in list order, e.g. three devices get 0, 1 and 2. Cellphones are classed Mobile,
                // all others ForwardingProfile, and the constructor's last argument is true only
                // for the latter. ToDictionary throws if two devices share an id.
                dialEndpoints = userDevicesDtoArray.ToDictionary(d => d.Id, d =>
                {
                    var deviceClass = DeviceClass.ForwardingProfile;
                    if (d.DeviceType == "cellphone")
                    {
                        deviceClass = DeviceClass.Mobile;
                    }

                    return new DialingEndpointInfo(d.Id, d.Username, d.Name, deviceClass, deviceClass == DeviceClass.ForwardingProfile)
                    {
                        Ordinal = ordinal++
                    };
                });

                // AddRange enumerates the Select at once, so the Remove calls below finish before
                // dialEndpoints.Values is read for the forwarding profile. Teams devices and
                // softphones therefore never appear as dialing endpoints.
                deviceProfiles.AddRange(userDevicesDtoArray.Select<UserDevicesDto, DeviceProfile>(delegate (UserDevicesDto s)
                {
                    if (s.DeviceType == "teams_device")
                    {
                        dialEndpoints.Remove(s.Id);
                        return new DeviceProfile(s.Id)
                        {
                            DeviceClass = DeviceClass.UcMobile,
                            DeviceType = DeviceType.Teams,
                            Username = credentials.Username
                        };
                    }

                    // Device types other than Teams and softphone yield null and are filtered out
                    // below; they stay only as dialing endpoints.
                    if (s.DeviceType != "softphone")
                    {
                        return null;
                    }

                    hasSoftphone = true;
                    dialEndpoints.Remove(s.Id);
                    // Each softphone needs its SIP password, which only the full device record
                    // has, so that record is fetched synchronously through .Result inside the
                    // lambda.
                    var deviceDto = client.GetDevice(s.Id).Result.Device;
                    return new DeviceProfile(s.Id)
                    {
                        Username = s.Username,
                        Password = deviceDto.Sip.Password,
                        Server = proxy,
                        Port = new int?(port),
                        Domain = proxy,
                        Extension = s.Username,
                        DeviceType = DeviceType.Sip,
                        DeviceClass = DeviceClass.UcDesktop,
                        CustomData = { { "RemoveTelSuffix", bool.TrueString } }
                    }.WithAudioInfo().WithNetworkInfo();
                }).Where(delegate (DeviceProfile w)
                {
                    return w != null;
                }));

                // The forwarding profile is inserted at index 0 so it comes before every device
                // profile. It carries the access token and the dialing endpoints that were not
                // removed.
                deviceProfiles.Insert(0, new DeviceProfile(Tag)
                {
                    Username = userId,
                    Domain = accountId,
                    Server = credentials.Server,
                    AccessToken = credentials.AccessToken,
                    DeviceClass = DeviceClass.ForwardingProfile,
                    DeviceType = DeviceType.T2600Hz,
                    DialingEndpoints = dialEndpoints?.Values.ToArray(),
                    PlatformVersion = platformVersion,
                    CustomData = { { "SipDomain", proxy } }
                });

                return deviceProfiles.ToArray();
            }
        }



        public Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword)
        {
            // Always throws; this provider offers no password change.
            throw new NotSupportedException();
        }

        public async Task<LoginCredentials> ProvideCredentials(LoginCredentials creds, string providerId, bool auto)
        {
            // The client is built with a null token and account because Authenticate sends no auth
            // header and builds no account URL.
            using (var client = new T2600HzClient(null, null, UcEnvironment.Server))
            {
                var authenticateResponseDto = await client.Authenticate(creds.AccountName, creds.Username, creds.Password);
                var authToken = authenticateResponseDto.AuthToken;
                var accountId = authenticateResponseDto.Data.AccountId;
                var ownerId = authenticateResponseDto.Data.OwnerId;
                // The input credentials are cloned and left unchanged. CustomData is replaced
                // whole, so entries the input already had are not carried over.
                var loginCredentials = (LoginCredentials)creds.Clone();
                loginCredentials.AccessToken = AccessToken.Permanent(authToken);
                loginCredentials.CustomData = new Dictionary<string, string>
                {
                    { "AccountId", accountId },
                    { "UserId", ownerId }
                };

                return loginCredentials;
            }
        }
    }
}
