/*
 * Serves user profile, device profiles, policies, a server-stored configuration dictionary and
 * licensing credentials for one account on a REST back end, and every server call goes through
 * ExecuteWithToken. That helper reads cached tokens from Preferences under a tag built from
 * username and server. It then chooses between a fresh login, a token refresh or reuse of the
 * cache, and moves through the branding-built server URIs until the callback succeeds. New tokens,
 * domain and API version are written back to Preferences, so later calls and the static
 * GetAccessToken see them. SaveConfig only writes once InitializeConfig has stored the credentials
 * and subscriber user. Behaviour switches are branding strings parsed as booleans, each with a
 * fallback default.
 */
using Device.VelnoRel.Client;
using Device.VelnoRel.Client.DTO.Json;
using Device.VelnoRel.Common;
using Newtonsoft.Json;
using Nito.AsyncEx;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Preferences;

namespace Device.VelnoRel
{
    /// <summary>
    /// The central interface for all things VelnoRel. With the possible exception of VIP, <br/>
    /// all communication with the <b>data layer</b> <u>must</u> utilize this interface. <br/>
    /// This means that one <b>nor</b> the other <u>shared</u> <i><b>or</b></i> platform specific projects <br/>
    /// should utilize Galnotec or VelnoRel Message Proxy (NdpServices or other), or <br/>
    /// mention Token ever.<br/>
    /// <para/>
    /// This class acts as a wrapper around the entire Data Access layer,<br/>
    /// any actual data services must be moved to a new class.
    /// <para/>
    /// While some callers may find it convenient to access these methods within a UI <br/>
    /// or other thread, you cannot guarantee a successful result. In general all callers <br/>
    /// should use anther thread when calling.
    /// </summary>
    public class VelnoRelProvider : IProfileProvider, IProvider, IPolicyProvider, IConfigurationProvider, ICredentialsProvider
    {
        /// <summary>
        /// Returns the fixed ProviderId, the same string used to tag DataLogger entries.
        /// </summary>
        public string Id => ProviderId;

        /// <summary>
        /// Read from branding on every access, with true as the fallback. Only when it is false
        /// does ProvideCredentials set LicensingUsername to the subscriber's user@domain.
        /// </summary>
        static bool UseLoginForLicensing => // Because of a bug introduced by VelnoRel with the introduction of password login, we must use the extension@domain
            Branding.Current.GetString("VelnoRelUseLoginForLicensingBoolean").ToSafe(defaultValue: true);

        /// <summary>
        /// Consumers may disable the entire SIP Settings menu item (or part of it)
        /// by using this property.
        /// </summary>
        static bool CanCreateSip =>
            Branding.Current.GetString("VelnoRelSoftphoneCanCreateBoolean").ToSafe(defaultValue: true);

        /// <summary>
        /// When this is false, GetDeviceProfiles still builds the dialing endpoints but discards
        /// them before creating the portal profile, so its DialingEndpoints ends up null.
        /// </summary>
        static bool UseDialingEndpoints =>
            Branding.Current.GetString("BehaviorUseDialingEndpoints").ToSafe(defaultValue: true);
        /// <summary>
        /// If <see langword="true"/>, <br/>
        /// then provider will add a "+" prefix (if missing) to all <br/>
        /// session numbers (TEL) as well as callee and/or dialing numbers. <br/>
        /// Then contacts/recents may dial with the proper "+". <br/>
        /// Otherwise, the source should already contain the prefix. <br/>
        /// . <br/>
        /// The gold standard for NANP: https://en.wikipedia.org/wiki/E.164. <br/>
        /// . <br/>
        /// This option is also an alternative for what may be perceived as a limitation <br/>
        /// for recents, which cannot call history with the suffix added. <br/>
        /// </summary>
        public static bool AddInternationalPrefix =>
            Branding.Current.GetString("VelnoRelAddInternationalPrefixBoolean").ToSafe(defaultValue: false);

        /// <summary>
        /// Default suffix for any SoftPhone device. You may override this by branding field VelnoRelSoftphoneSuffixString<br/>
        /// NOTE: There does not appear to a native way (API/SIP) to fetch this suffix<br/>
        /// </summary>
        public static string SipSuffix => Branding.Current.TryGetStringOrDefault("VelnoRelSoftphoneSuffixString", "sp");

        /// <summary>
        /// Read from branding on each access and passed to every Authenticate and RefreshToken
        /// call.
        /// </summary>
        public static string ClientId => Branding.Current.GetString("OAuthClientIdString");

        public static string ClientSecret => Branding.Current.GetString("OAuthClientSecretString");

        #region Teams Connector - NCOMM-9125

        /// <summary>
        /// Devices whose lower-cased user agent starts with this become their own profile class and
        /// are removed from the dialing endpoints.
        /// </summary>
        private const string TeamsConnectorUserAgent = "Teams Connector";

        #endregion

        private const string SipUserAgent = "SIP Softphone";
        /// <summary>
        /// Either of these user-agent prefixes turns a dialing endpoint into PortalSoftphone
        /// instead of the WebPortal default. Both branches give the same class, so their order does
        /// not matter.
        /// </summary>
        private const string SnapMobileWebUserAgent = "SNAPmobile Web";
        private const string SnapMobileUserAgent = "SNAPmobile";
        /// <summary>
        /// Devices with this user-agent prefix are dropped from the dialing endpoints, but they
        /// still go through the softphone suffix check.
        /// </summary>
        private const string VelnoRelVideoUserAgent = "velnorel-video";
        /// <summary>
        /// Holds the configuration loaded by InitializeConfig. Edits made through GetOrAddItem
        /// reach the server only through SaveConfig, which then commits them; DiscardChanges drops
        /// them instead.
        /// </summary>
        private readonly KeyValueItemDictionary _cfg = new KeyValueItemDictionary();
        /// <summary>
        /// Config entry under which the configuration dictionary is read and later written back as
        /// indented JSON.
        /// </summary>
        private const string ConfigName = "GALNOTEC_CONFIGURATION";
        /// <summary>
        /// Config entry whose value selects the NDP server that supplies the SIP proxy host and
        /// port.
        /// </summary>
        private const string NdpServerConfigName = "PORTAL_DEVICE_NDP_SERVER";
        /// <summary>
        /// Config entry whose first value becomes UserProfile.VelnoRelPortalFqdn, or null when no
        /// entry exists.
        /// </summary>
        private const string PortalFqdnConfigName = "PORTAL_FQDN";

        private const string ProviderId = "VelnoRelProvider";

        /// <summary>
        /// Taken in ExecuteWithToken with the preference tag as key, so logins and token writes for
        /// the same username and server do not overlap.
        /// </summary>
        private readonly AsyncDuplicateLock _lock = new AsyncDuplicateLock();

        /// <summary>
        /// Delegates to _cfg. The item lives only in memory until SaveConfig writes the whole
        /// dictionary.
        /// </summary>
        public KeyValueItem GetOrAddItem(string key, string defaultValue = null)
        {
            return _cfg.GetOrAddItem(key, defaultValue);
        }

        /// <summary>
        /// Set only after InitializeConfig succeeds. SaveConfig does nothing while _cfgCredentials
        /// is null, and it writes under _cfgUsername, which is the subscriber's user rather than
        /// the login name.
        /// </summary>
        private LoginCredentials _cfgCredentials;
        private string _cfgUsername;

#pragma warning disable CS0067
        public event EventHandler ConfigurationChanged;
#pragma warning restore CS0067

        private static readonly Regex NameCapture = new Regex(@"sip:\d+(?<symbol>\D*)@\S+", RegexOptions.Compiled);
#pragma warning disable CS0067
        public event EventHandler PoliciesChanged;
#pragma warning restore CS0067
        // The VelnoRel login is deliberately ambiguous. The behind the scenes extension/domain is supplied through payload only.
        public static async Task<RestClient> RefreshToken(string username, string server, RestClient.IUriProvider provider, string refreshToken, HttpClient client = null)
        {
            // Exchanges the refresh token through the given URI provider, sending the cached API
            // version. It stores the new access token, refresh token and UTC expiry (now plus
            // ExpiresInSeconds); the cached domain and version stay as they were.
            var pref = CreatePrefTag(username, server);

            var version = Preferences.Default.GetString("Misc.PlatformVersion", pref);
            var rest = await RestClient.RefreshToken(ClientId, ClientSecret, provider, refreshToken, version, client);

            var platform = rest.StartupInfo;

            Preferences.Default.SetString("Login.AccessToken", platform.AccessToken, pref);
            Preferences.Default.SetString("Login.RefreshToken", platform.RefreshToken, pref);
            Preferences.Default.SetDateTime("Login.ExpiresAt", DateTime.UtcNow.AddSeconds(platform.ExpiresInSeconds), pref);

            //Client properties may not be persisted. Live with it.
            return rest;
        }
        /// <summary>
        /// The username and server are lower-cased before hashing, so "Bob" and "bob" on the same
        /// server share one preference tag; the final ToLower also normalises the hash text.
        /// </summary>
        public static string CreatePrefTag(string username, string server)
        {
            return ("VelnoRel_" + (username + "_" + server).ToLower().Sha1()).ToLower();
        }

        /// <summary>
        /// Reads the cached tokens without contacting the server. A missing expiry becomes
        /// DateTime.MaxValue, so a token saved without one counts as never expiring.
        /// </summary>
        public static AccessToken GetAccessToken(string username, string server)
        {
            var pref = CreatePrefTag(username, server);

            var exp = Preferences.Default.GetDateTime("Login.ExpiresAt", pref) ?? DateTime.MaxValue;
            var token = Preferences.Default.GetString("Login.AccessToken", pref);
            var refreshToken = Preferences.Default.GetString("Login.RefreshToken", pref);

            var create = new AccessToken(token, refreshToken, exp);
            return create;
        }

        /// <summary>
        /// Runs the callback with a RestClient, trying each URI once. On each URI it logs in when
        /// no access token is cached, refreshes when the cached expiry has passed and a refresh
        /// token exists, and otherwise rebuilds a client from the cache. If that attempt fails, it
        /// logs in again on the same URI. InvalidOperationException and 4xx responses end
        /// everything as AuthoritiveFailureException. Other failures are collected and thrown
        /// together as one AggregateException.
        /// </summary>
        private async Task<T> ExecuteWithToken<T>(LoginCredentials credentials, Func<RestClient, Task<T>> callback)
        {
            var prefTag = CreatePrefTag(credentials.Username, credentials.Server);

            // These values are read once, before the loop, so tokens stored while trying one URI
            // are not reloaded for the next URI.
            var accessToken = Preferences.Default.GetString("Login.AccessToken", prefTag);
            var refreshToken = Preferences.Default.GetString("Login.RefreshToken", prefTag);
            var domain = Preferences.Default.GetString("Login.Domain", prefTag);
            var exp = Preferences.Default.GetDateTime("Login.ExpiresAt", prefTag) ?? DateTime.MaxValue;
            var version = Preferences.Default.GetString("Misc.PlatformVersion", prefTag);
            var exceptions = new List<Exception>();

            using (await _lock.LockAsync(prefTag))
            {
                // The URI candidates come from branding for this server, and MoveNext(loop: false)
                // walks them once. If none are yielded, the method throws an AggregateException
                // with no inner exceptions.
                var provider = await VelnoRelUriProvider.CreateFromBranding(credentials.Server);
                while (provider.MoveNext(loop: false))
                {
                    try
                    {
                        RestClient rest;
                        if (accessToken.IsNullOrEmpty())
                        {
                            // Interactive login. The delegate lets Authenticate ask the user for a
                            // two-factor code through a platform dialog.
                            rest = await RestClient.Authenticate(credentials.Username, credentials.Password, ClientId, ClientSecret, provider, () => Platform.Current.ShowInputDialog("Two Factor Authentication", "Please enter the code from your Authenticator application"));

                            var platform = rest.StartupInfo;

                            // Stores everything the reuse branch needs later, including the domain
                            // and API version.
                            Preferences.Default.SetString("Login.AccessToken", platform.AccessToken, prefTag);
                            Preferences.Default.SetString("Login.RefreshToken", platform.RefreshToken, prefTag);
                            Preferences.Default.SetString("Login.Domain", platform.Domain, prefTag);
                            Preferences.Default.SetString("Misc.PlatformVersion", platform.ApiVersion, prefTag);
                            Preferences.Default.SetDateTime("Login.ExpiresAt", DateTime.UtcNow.AddSeconds(platform.ExpiresInSeconds), prefTag);
                        }
                        else if (exp < (DateTime.UtcNow) && !refreshToken.IsNullOrEmpty())
                        {
                            // The refresh path updates tokens and expiry only; the domain and
                            // version are not rewritten.
                            rest = await RefreshToken(credentials.Username, credentials.Server, provider, refreshToken);
                        }
                        else
                        {
                            // Rebuilds the client from the cache, with the lifetime as the seconds
                            // left until the stored expiry; an expiry 10 minutes away gives 600.
                            // If the expiry has passed and no refresh token is stored, this branch
                            // still runs with a negative value.
                            var sd = new RestClient.ClientStartupInfo
                            {
                                AccessToken = accessToken,
                                RefreshToken = refreshToken,
                                Domain = domain,
                                ExpiresInSeconds = (long)(exp - DateTime.UtcNow).TotalSeconds,
                                ApiVersion = version,
                            };
                            rest = new RestClient(sd, provider, null);
                        }

                        // Logs the version read from preferences before this call, even if a fresh
                        // login has just stored a different one.
                        DataLogger.Log(ProviderId, DataDirection.Received, "Version: " + version);

                        // The client is disposed once the callback finishes, whichever branch
                        // created it.
                        using (rest)
                        {
                            return await callback(rest);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An InvalidOperationException from any step, the callback included, stops
                        // all further attempts as an Unauthorized failure.
                        if (ex is InvalidOperationException)
                        {
                            throw new AuthoritiveFailureException(AuthoritiveFailureException.FailureType.Unauthorized, null);
                        }
                        // Subsequent tries do not use the token.

                        try
                        {
                            // The retry ignores the cache and logs in again. Unlike the first
                            // login branch, it does not store the API version.
                            using (var rest = await RestClient.Authenticate(credentials.Username, credentials.Password, ClientId, ClientSecret, provider, () => Platform.Current.ShowInputDialog("Two Factor Authentication", "Please enter the code from your Authenticator application")))
                            {
                                var platform = rest.StartupInfo;

                                Preferences.Default.SetString("Login.AccessToken", platform.AccessToken, prefTag);
                                Preferences.Default.SetString("Login.RefreshToken", platform.RefreshToken, prefTag);
                                Preferences.Default.SetString("Login.Domain", platform.Domain, prefTag);

                                Preferences.Default.SetDateTime("Login.ExpiresAt", DateTime.UtcNow.AddSeconds(platform.ExpiresInSeconds), prefTag);

                                // Because the callback runs again here, a callback that failed
                                // partway through the first attempt can run twice.
                                return await callback(rest);
                            }
                        }
                        catch(Exception ex2)
                        {
                            if (ex2 is InvalidOperationException)
                            {
                                throw new AuthoritiveFailureException(AuthoritiveFailureException.FailureType.Unauthorized, null);
                            }

                            // Any 4xx response ends the whole operation without trying further
                            // URIs. Only a 403 carries the user-facing text in martian; other 4xx
                            // responses wrap the original exception.
                            if (ex2 is HttpResponseException httpResponse && (int)httpResponse.StatusCode >= 400 && (int)httpResponse.StatusCode <= 499)
                            {

                                // Could return "Could not find account using username <name>"
                                // or "Password for user <name> is incorrect or user does not exist"
                                var martian = "Username or password is invalid. Please try again.";
                                if (httpResponse.StatusCode == HttpStatusCode.Forbidden)
                                {
                                    throw new AuthoritiveFailureException(AuthoritiveFailureException.FailureType.Unauthorized, martian, ex2);
                                }

                                //Other 400s? No credential update.
                                throw new AuthoritiveFailureException(AuthoritiveFailureException.FailureType.Unauthorized, ex2);
                            }
                            // A non-4xx failure of the retry is kept and the loop moves on to the
                            // next URI. The exception from the first attempt on that URI is not
                            // kept.
                            exceptions.Add(ex2);
                        }
                    }
                }
            }
            throw new AggregateException(exceptions);
        }
        /// <summary>
        /// Uses the first subscriber returned for the login name. An empty result makes the
        /// indexing throw, which ExecuteWithToken handles like any other failure by logging in
        /// again and retrying.
        /// </summary>
        public Task<UserProfile> GetUserProfile(LoginCredentials credentials)
        {
            return ExecuteWithToken(credentials, async rest =>
            {
                var subscribers = await rest.GetSubscriber(credentials.Username);
                var subscriber = subscribers[0];
                var configPortalFqdn = await rest.ReadUiConfig(subscriber.User, PortalFqdnConfigName);
                var countryCode = Branding.Current.TryGetStringOrDefault("GeneralDefaultCountryCodeString", "");
                // The branding country code and the caller ID both lose a leading "+", and the
                // code is stripped from the caller ID so it is not doubled. With "+1" and
                // "+15551234567", the caller ID becomes "5551234567" and ExternalTel is
                // "+15551234567".
                countryCode = countryCode.StripPrefix("+", StringComparison.OrdinalIgnoreCase);
                var callerId = subscriber.CallidNmbr.ToSafeString();
                callerId = callerId.StripPrefix("+", StringComparison.OrdinalIgnoreCase).StripPrefix(countryCode, StringComparison.OrdinalIgnoreCase);
                var result = new UserProfile
                {
                    UserId = credentials.Username,
                    Name = $"{subscriber.FirstName} {subscriber.LastName}".Trim(),
                    Department = subscriber.Group,
                    InternalTel = subscriber.User,
                    ExternalTel = "+" + countryCode + callerId,
                    Email = subscriber.Email,
                    VelnoRelPortalFqdn = configPortalFqdn.FirstOrDefault()?.ConfigValue
                };
                return result;
            });
        }

        /// <summary>
        /// Policy names are matched ignoring case; both names listed here map to the same single
        /// feature.
        /// </summary>
        public static readonly Dictionary<string, ControlledFeature[]> PolicyNameToPolicyFeatureMap = new Dictionary<string, ControlledFeature[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "Call Center Agent", new [] { ControlledFeature.CallCenterAgent } },
            { "Office Manager", new [] { ControlledFeature.CallCenterAgent } },
        };
        static readonly Dictionary<string, string> PolicyToCountryCodeMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "US and Canada", "1" },
            { "United Kingdom", "44" }
        };
        /// <summary>
        /// Returns the dialing code for a known policy name, ignoring case, so "united kingdom"
        /// gives "44". Unknown names give the fallback value.
        /// </summary>
        public static string GetCountry(string policy)
        {
            return PolicyToCountryCodeMap.GetValueOrDefault(policy, "");
        }

        /// <summary>
        /// Builds the device list: the portal profile first, then softphone and other special
        /// profiles. When no softphone device exists and branding allows it, a softphone device is
        /// created on the server. Dialing endpoints start as every device with a user agent;
        /// entries are removed as they become profiles or are recognised by a user-agent prefix.
        /// </summary>
        public Task<DeviceProfile[]> GetDeviceProfiles(LoginCredentials credentials)
        {
            return ExecuteWithToken(credentials, async rest =>
            {
                var hasSoftphone = false;
                var subscribers = await rest.GetSubscriber(credentials.Username);
                var subscriber = subscribers[0];
                // When this branding flag is true, the softphone handling is skipped, so only the
                // portal profile is returned and it has no dialing endpoints.
                var simple = Branding.Current.TryGetStringOrDefault("BehaviorSimpleDeviceBoolean", false.ToString()).ToSafe(defaultValue: false);
                var proxy = Branding.Current.TryGetStringOrDefault("SipProxyString", "");
                // Default SIP port, kept unless the branded proxy or the NDP server supplies a
                // valid one.
                var port = 5060;
                var devices = await rest.GetDevices(subscriber.User, subscriber.Domain);
                var ndps = await rest.ReadUiConfig(subscriber.User, NdpServerConfigName);
                // ndpServerId is null when no config entry carries the NDP server name.
                var ndpServerId = ndps.FirstOrDefault(f => f.ConfigName == NdpServerConfigName)?.ConfigValue;
                var ndpServers = await rest.GetNdpServer(ndpServerId);
                var ndpServer = ndpServers.FirstOrDefault();

                // The server must be an absolute URI; its host is the last fallback for the proxy.
                var uriInfo = new Uri(credentials.Server);

                // The same token and lifetime are copied into every profile built below.
                var at = new AccessToken(
                    rest.StartupInfo.AccessToken,
                    rest.StartupInfo.RefreshToken,
                    TimeSpan.FromSeconds(rest.StartupInfo.ExpiresInSeconds));

                // With no branded proxy, the NDP server's host and its port (only if positive) are
                // used; otherwise the login server's host is used with port 5060.
                if (proxy.IsNullOrEmpty())
                {
                    // PIN-51
                    proxy = ndpServer?.Hostname ?? uriInfo.Host;
                    if ((ndpServer?.Port ?? 0) > 0)
                    {
                        port = ndpServer.Port;
                    }
                }
                else
                {
                    // A branded "host:port" is split, so "sip.example.com:5080" gives that host
                    // and port 5080. A non-numeric port falls back to 5060, and a value without
                    // exactly one colon is used whole with 5060.
                    var bits = proxy.Split(':');
                    if (bits.Length == 2)
                    {
                        proxy = bits[0];
                        if (!int.TryParse(bits[1], out port)) port = 5060; // if bad port, we use default port
                    }
                }
                var apiResult = new List<DeviceProfile>();
                // Captured by the lambda below and incremented once per endpoint, in device order.
                var ordinal = 0;

                Dictionary<string, DialingEndpointInfo> dialEndpoints = null;
                if (!simple)
                {
                    // Keyed by AOR so later steps can drop entries by AOR. Two devices with the
                    // same AOR make ToDictionary throw ArgumentException.
                    dialEndpoints = devices.Where(w => !w.UserAgent.IsNullOrEmpty()).ToDictionary(d => d.Aor, d =>
                    {
                        // "sip:201@host" yields "201". The final constructor argument records
                        // whether this equals AorUser, ignoring case.
                        string extension = d.Aor.StripPrefix("sip:", StringComparison.OrdinalIgnoreCase).SplitLeft("@");
                        DeviceClass deviceClass = DeviceClass.WebPortal;
                        string appType = d.UserAgent;
                        if(appType.StartsWith(SnapMobileWebUserAgent, StringComparison.OrdinalIgnoreCase))
                        {
                            deviceClass = DeviceClass.PortalSoftphone;
                        }
                        else if (appType.StartsWith(SnapMobileUserAgent, StringComparison.OrdinalIgnoreCase))
                        {
                            deviceClass = DeviceClass.PortalSoftphone;
                        }

                        // Keeps only the first two space-separated words of the user agent, so
                        // "Agent Name 1.2 beta" becomes "Agent Name".
                        appType = string.Join(" ", appType.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Take(2));

                        var dial = new DialingEndpointInfo(d.Aor, d.Aor, appType, deviceClass, extension.Equals(d.AorUser, comparisonType: StringComparison.OrdinalIgnoreCase))
                        {
                            Ordinal = ordinal++
                        };
                        return dial;
                    });

                    // Only devices whose SubscriberName matches the subscriber's user are
                    // considered for profiles.
                    apiResult.AddRange(devices.Where(w => w.SubscriberName.ToString() == subscriber.User).Select(s =>
                    {
                        // A missing user agent is treated as an empty one, so such devices go
                        // straight to the softphone check below.
                        var ua = s.UserAgent?.ToLower() ?? "";
                        if (ua.StartsWith(VelnoRelVideoUserAgent, StringComparison.OrdinalIgnoreCase))
                        {
                            dialEndpoints.Remove(s.Aor);
                        }
                        #region Teams Connector - NCOMM-9125

                        if (ua.StartsWith(TeamsConnectorUserAgent, StringComparison.OrdinalIgnoreCase))
                        {
                            dialEndpoints.Remove(s.Aor);
                            return new DeviceProfile(s.Aor)
                            {
                                DeviceClass = DeviceClass.TeamsConnector,
                                DeviceType = DeviceType.Teams,
                                Username = credentials.Username
                            };
                        }

                        #endregion

                        var bits = NameCapture.Matches(s.Aor);
                        if (bits.Count == 0)
                        {
                            return null;
                        }

                        // A matching symbol marks a softphone: it becomes a SIP profile using the
                        // resolved proxy and port and leaves the dialing endpoints. Any other
                        // matched device returns null and is filtered out, but stays a dialing
                        // endpoint.
                        if (bits[0].Groups["symbol"].Value.Equals(SipSuffix, StringComparison.OrdinalIgnoreCase))
                        {
                            hasSoftphone = true;
                            dialEndpoints.Remove(s.Aor);
                            return new DeviceProfile(s.Aor)
                            {
                                Username = s.AorUser.ToString(),
                                Password = s.AuthenticationKey,
                                Server = proxy,
                                Port = port,
                                Domain = s.SubscriberDomain,
                                Extension = s.Aor.StripPrefix("sip:", StringComparison.OrdinalIgnoreCase).SplitLeft("@"),
                                DeviceType = DeviceType.Sip,
                                DeviceClass = DeviceClass.Softphone,
                                AccessToken = at,
                                CustomData = { ["RemoveTelSuffix"] = bool.TrueString}
                            }.WithAudioInfo().WithNetworkInfo();
                        }
                        return null;
                    }).Where(w => w != null));

                    // Runs only when the scan found no softphone and branding allows creating one.
                    if (!hasSoftphone && CanCreateSip)
                    {
                        // No softphone entry was found, so need to create one.
                        string val = "sip:" + subscriber.User + VelnoRelProvider.SipSuffix + "@" + subscriber.Domain;
                        // With the default suffix the new AOR is "sip:<user>sp@<domain>". The
                        // device is created and then read back by that AOR to obtain its generated
                        // credentials.
                        await rest.CreateDevice(subscriber.User, subscriber.Domain, val);

                        DeviceDto[] devicesu = await rest.GetDevices(subscriber.User, subscriber.Domain, val);

                        // If the read-back returns nothing, no softphone profile is added.
                        if (devicesu?.FirstOrDefault() is { } dev)
                        {
                            dialEndpoints?.Remove(devicesu[0].Aor);
                            apiResult.Add(new DeviceProfile(devicesu[0].Aor)
                            {
                                Username = devicesu[0].AorUser,
                                Password = devicesu[0].AuthenticationKey,
                                Server = proxy,
                                Port = port,
                                Domain = devicesu[0].SubscriberDomain,
                                Extension = devicesu[0].Aor.StripPrefix("sip:", StringComparison.OrdinalIgnoreCase).SplitLeft("@"),
                                DeviceType = DeviceType.Sip,
                                DeviceClass = DeviceClass.Softphone,
                                AccessToken = at,
                                CustomData = { ["RemoveTelSuffix"] = bool.TrueString }
                            }.WithAudioInfo().WithNetworkInfo());
                        }
                    }
                }

                if (!UseDialingEndpoints)
                {
                    dialEndpoints = null;
                }

                // Inserted at index 0 so the portal profile always comes first. It carries the
                // login credentials and uses "sip:" plus the login name as its id.
                apiResult.Insert(0, new DeviceProfile($"sip:{credentials.Username}")
                {
                    Username = credentials.Username,
                    Password = credentials.Password,
                    Server = credentials.Server,
                    DeviceType = DeviceType.VelnoRel,
                    DeviceClass = DeviceClass.WebPortal,
                    Domain = rest.StartupInfo.Domain,
                    Extension = subscriber.User,
                    AccessToken = at,
                    DialingEndpoints = dialEndpoints?.Values.ToArray(),
                    PlatformVersion = rest.StartupInfo.ApiVersion,
                });

                return apiResult.ToArray();
            });
        }

        /// <summary>
        /// Throws NotSupportedException synchronously, as soon as it is called, rather than
        /// returning a faulted task.
        /// </summary>
        public Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Only the ACD policy depends on the subscriber: it is active when subscriber.Scope is in
        /// Shared.SupportedRoles. Every other policy is constant false.
        /// </summary>
        public Task<Policy[]> GetPolicies(LoginCredentials credentials, string partnerId)
        {
            return ExecuteWithToken(credentials, async rest =>
            {
                var res = new List<Policy>();

                var subscribers = await rest.GetSubscriber(credentials.Username);
                var subscriber = subscribers[0];
                var roleMatch = Shared.SupportedRoles;

                #region PolicyAgent

                //Role that qualifies subscriber for access to Agent MDG-40325 --NCOMM-9642
                res.Add(new Policy() { Id = "ACD", PolicyFeature = ControlledFeature.CallCenterAgent, IsActive = roleMatch.Contains(subscriber.Scope) });

                //HARD CODED FALSE WITH LEGACY ONES
                res.Add(new Policy() { Id = "NoAgentState", PolicyFeature = ControlledFeature.PolicyNoAgentStateSettings, IsActive = false });

                //HARD CODED FALSE WITH LEGACY ONES
                res.Add(new Policy() { Id = "NoAcdOutgoing", PolicyFeature = ControlledFeature.PolicyNoAcdOutgoing, IsActive = false });

                //HARD CODED FALSE WITH LEGACY ONES
                res.Add(new Policy() { Id = "NoAcdCallOutcome", PolicyFeature = ControlledFeature.PolicyNoAcdCallOutcome, IsActive = false });

                //PIN-108
                res.Add(new Policy() { Id = "NoPickup", PolicyFeature = ControlledFeature.PolicyNoPickup, IsActive = false });

                #endregion PolicyAgent

                return res.ToArray();
            });
        }

        /// <summary>
        /// Clears _cfg and reloads it from the first entry under ConfigName, which is parsed as a
        /// JSON object of strings. The credentials and subscriber user are stored only after the
        /// call succeeds.
        /// </summary>
        public async Task InitializeConfig(LoginCredentials creds, string partnerId)
        {
            var cfg = await ExecuteWithToken(creds, async client =>
            {
                var subscribers = await client.GetSubscriber(creds.Username);
                var subscriber = subscribers[0];

                var ui = await client.ReadUiConfig(subscriber.User, ConfigName);
                // The predicate accepts any entry, so this takes the first returned entry whatever
                // its name.
                var dataDto = ui.FirstOrDefault(d => true);
                var data = dataDto?.ConfigValue;

                _cfg.Clear();
                try
                {
                    // Bad JSON is caught and logged, leaving _cfg empty because it was cleared
                    // before parsing.
                    var dict = data != null ? data.DeserializeFromJson<Dictionary<string, string>>() : null;
                    if (dict != null)
                    {
                        _cfg.AddRange(dict.ToDictionary(s => s.Key, s => new KeyValueItem(s.Key, s.Value)));
                    }
                }
                catch
                {
                    Logger.Error("Bad config data");
                }
                return subscriber;
            });

            _cfgUsername = cfg.User;
            _cfgCredentials = creds;
        }

        public IEnumerable<KeyValueItem> Items => _cfg.Values;
        /// <summary>
        /// Serialises every item's current value and writes the whole dictionary under the
        /// subscriber user saved by InitializeConfig.
        /// </summary>
        public async Task SaveConfig()
        {
            if (_cfgCredentials == null)
                return;

            await ExecuteWithToken(_cfgCredentials, async client =>
            {
                var dict = _cfg.ToDictionary(d => d.Key, d => d.Value.Value);
                await client.WriteUiConfig(_cfgUsername, ConfigName, dict.SerializeToJson(Formatting.Indented));
                // The result is ignored; ExecuteWithToken only needs a value of some type.
                return false;
            });

            // Committed only after the write succeeds, so a failed save leaves the changes
            // pending.
            _cfg.CommitChanges();
        }

        public Task DiscardChanges()
        {
            // Reverts the pending edits in memory only; the server is not contacted.
            _cfg.DiscardChanges();
            return Task.CompletedTask;
        }

        public Task<LoginCredentials> ProvideCredentials(LoginCredentials creds, string partnerId, bool auto)
        {
            return ExecuteWithToken(creds, async rest =>
            {
                // We'll pull the login credentials from here
                var subscribers = await rest.GetSubscriber(creds.Username);
                var subscriber = subscribers[0];
                // Works on a clone so the caller's credentials stay unchanged. Its
                // LicensingUsername becomes user@domain only when UseLoginForLicensing is false.
                var c = (LoginCredentials)creds.Clone();
                if (!UseLoginForLicensing)
                {
                    c.LicensingUsername = subscriber.User + "@" + subscriber.Domain;
                }
                return c;
            });
        }
    }
}
