/*
 * Connects the host application to a remote Daldevan service for one or more signed-in users,
 * supplying licenses, the user profile, device profiles, configuration, policies and CRM
 * definitions. ProvideCredentials must run first: it signs in through MSAL, opens a REST session
 * and stores that session's id and nonce in preferences under the user's name. Every other
 * per-user call goes through GetUserObject, which rebuilds a REST client from those stored values
 * and caches it with the user's storage and configuration items. InitializeConfig fills the cached
 * "cfg" item, which SaveConfig later reads back and uploads. The shared HttpClient backs every
 * REST client built here.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Device.Daldevan.Client;
using Device.Daldevan.Msal;
using Device.Daldevan.Utils;
using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin.Dialing;
using IXRIRIX.Common.Addin.Hotkey;
using IXRIRIX.Common.Addin.StartAutomatically;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Utils;

namespace Device.Daldevan;

public class DaldevanProvider : ILicenseProvider, IConfigurationProvider, IProfileProvider, ICredentialsProvider2,
    IPolicyProvider, IOsabProvider, IDisposable
{
    /// <summary>
    /// Per-user state keyed by username, compared case-insensitively so "Alice" and "alice" share
    /// one entry; entries are never removed.
    /// </summary>
    private Dictionary<string, UserObject> _cache = new(StringComparer.OrdinalIgnoreCase);

    private readonly HttpClient _httpClient;

    public DaldevanProvider(IKeyValueStorageFactory storageFactory)
    {
        StorageFactory = storageFactory;
        // One HttpClient with cookie handling turned off; every REST client created by this
        // provider uses it.
        _httpClient = HttpClientFactory.Default.CreateHttpClient(h =>
        {
            h.UseCookies = false;
            return h;
        });
    }

    public IKeyValueStorageFactory StorageFactory { get; }

    private const string ConfigurationKey = "local_crm_configuration.json";
    private const string DaldevanSessionId = "Login.Session.Daldevan.SessionId";
    private const string DaldevanNonce = "Login.Session.Daldevan.Nonce";

    public const string StorageKey = "daldevan.bin";
    public const string ProviderId = "DaldevanProvider";

    #region IKeyValueItemProvider

    public event EventHandler ConfigurationChanged;
    public event EventHandler PoliciesChanged;

    public string Id => ProviderId;

    /// <summary>
    /// Single() throws unless exactly one user is cached, so this is only usable after
    /// GetUserObject has run for exactly one user.
    /// </summary>
    public IEnumerable<KeyValueItem> Items => _cache.Single().Value.Cfg.Values;

    #endregion

    private class UserObject
    {
        public UserObject(DaldevanRestClient client, IKeyValueStorage storage)
        {
            Client = client;
            Storage = storage;
        }

        public DaldevanRestClient Client { get; }
        public IKeyValueStorage Storage { get; }

        public KeyValueItemDictionary Cfg { get; } = new();
    }

    /// <summary>
    /// Returns the cached entry, or builds one from the session id and nonce that
    /// ProvideCredentials stored; throws InvalidOperationException when either value is missing.
    /// </summary>
    private UserObject GetUserObject(LoginCredentials creds)
    {
        if (_cache.TryGetValue(creds.Username, out var ret))
            return ret;

        var cl = TryCreateDaldevanRestClientFromPreferences(_httpClient, creds.Username)
            .ThrowIfNull(() => new InvalidOperationException("Credential not found!"));

        var kvs = StorageFactory.GetUserStorage(creds.Username);

        ret = new UserObject(cl, kvs);
        _cache[creds.Username] = ret;

        return ret;
    }

    #region Licences

    public async Task<License[]> GetLicences(LoginCredentials credentials, string partnerId)
    {
        Logger.Trace();
        var obj = GetUserObject(credentials);

        var res = await obj.Client.GetCurrentUser();
        // CXILicenseType is a single branding string, wrapped in a one-element array for parsing;
        // a null Scope and an empty value both lead to the empty result.
        var license = res.Data.Scope?.CXILicenseType;

        if (license.IsNullOrEmpty())
        {
            Logger.Warning($"No licenses returned for this user: {res.Data.Username}!");
            return Array.Empty<License>();
        }

        return License.ParseFromBranding(new[] { license }).ToArray();
    }

    #endregion

    #region UserProfile

    public async Task<UserProfile> GetUserProfile(LoginCredentials credentials)
    {
        Logger.Trace();
        var obj = GetUserObject(credentials);

        var res = await obj.Client.GetCurrentUser(new[] { "TelSysUserProfile" });

        // A null number becomes empty. A number without a leading "+" is rebuilt in E.164 form
        // using the branding's default country code, or "+1" if none is set; when no area is found
        // for that country, the number is kept as-is.
        var pn = res.Data.TelSysUserProfile.PhoneNumber ?? string.Empty;
        if (!pn.StartsWith("+"))
        {
            var cc = Branding.Current.TryGetStringOrDefault("GeneralDefaultCountryCodeString", "+1");
            var country = AreaProvider.Default.CreateCountry(cc);
            var area = AreaProvider.Default.FindAreaByCountryId(country.Id);
            if (area != null)
            {
                var properPn = AreaProvider.Default.CreateNumber(pn, area);
                pn = properPn.E164;
            }
        }

        return new UserProfile
        {
            Email = res.Data.EmailAddr,
            Name = res.Data.FullName,
            ExternalTel = pn,
            UserId = res.Data.TelSysUserProfile.UserGuid
        };
    }

    #endregion

    /// <summary>
    /// Returns null, rather than throwing, when either the session id or the nonce for this user is
    /// missing or empty. Both are read with writeEncrypted: false, so nothing is rewritten in
    /// preferences during the read.
    /// </summary>
    public static DaldevanRestClient TryCreateDaldevanRestClientFromPreferences(HttpClient httpClient, string username,
        bool disposeHttpClient = false)
    {
        var keySid = PreferencesKey.Tagged(DaldevanSessionId, username);
        var sid = Preferences.Default.GetEncryptedOrLegacyStringOrDie(keySid, writeEncrypted: false);

        if (sid.IsNullOrEmpty())
            return null;

        var keyNonce = PreferencesKey.Tagged(DaldevanNonce, username);
        var nonce = Preferences.Default.GetEncryptedOrLegacyStringOrDie(keyNonce, writeEncrypted: false);

        if (nonce.IsNullOrEmpty())
            return null;

        return new DaldevanRestClient(httpClient, Branding.Daldevan.BaseUrl.Value, sid, nonce, disposeHttpClient);
    }

    #region DeviceProfiles

    /// <summary>
    /// Builds one fixed Teams softphone profile from the given credentials without any network
    /// call.
    /// </summary>
    public Task<DeviceProfile[]> GetDeviceProfiles(LoginCredentials creds) =>
        Task.FromResult(new[]
        {
            new DeviceProfile("DaldevanTeams")
            {
                Username = creds.Username,
                Server = creds.Server,
                DialingEndpoints = new[]
                {
                    new DialingEndpointInfo("Teams", "Teams", "Teams", DeviceClass.Softphone, isPrimary: true)
                },
                AccessToken = creds.AccessToken,
                DeviceClass = DeviceClass.Softphone,
                DeviceType = DeviceType.Teams
            }
        });

    #endregion

    #region CredientialsProvider2 

    public Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Works on a clone, so the caller's credentials are left unchanged. On any failure, including
    /// the user mismatch check, the cached MSAL token is erased before the exception is rethrown,
    /// so a bad token is not reused on the next attempt.
    /// </summary>
    public async Task<LoginCredentials> ProvideCredentials(CredentialsProvider2Options opts)
    {
        var tokenProvider = new MsalTokenProvider(StorageFactory.GetCommonStorage(), StorageKey);
        var msal = MsalApp.FromGraphBranding(tokenProvider);

        var creds = (LoginCredentials)opts.Credentials.Clone();

        try
        {
            var auth = await msal.GetAuth(opts.CancellationToken);
            if (auth == null)
                throw new InvalidOperationException("Unable to get access token");

            var restClient = await DaldevanRestClient
                .Login(_httpClient, Branding.Daldevan.BaseUrl.Value, auth.AccessToken);

            var currentUser = await restClient.GetCurrentUser();
            // The MSAL account and the service's current user must match case-insensitively,
            // otherwise the session is rejected and nothing is stored.
            if (!auth.Account.Username.Equals(currentUser.Data.Username, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException("Users mismatch!");

            // The username is lowercased before it is used as the preferences tag, so later
            // lookups in TryCreateDaldevanRestClientFromPreferences need the same lowercase name.
            creds.Username = currentUser.Data.Username.ToLowerInvariant();

            var keySid = PreferencesKey.Tagged(DaldevanSessionId, creds.Username);
            Preferences.Default.SetEncryptedString(keySid, restClient.SessionId);

            var keyNonce = PreferencesKey.Tagged(DaldevanNonce, creds.Username);
            Preferences.Default.SetEncryptedString(keyNonce, restClient.Nonce);
        }
        catch
        {
            await tokenProvider.Erase();
            throw;
        }

        return creds;
    }

    #endregion

    #region Config

    public KeyValueItem GetOrAddItem(string key, string defaultValue = null) =>
        _cache.Single().Value.Cfg.GetOrAddItem(key, defaultValue);

    /// <summary>
    /// The order matters. Server settings are mapped into a fresh blob, locally stored CRM add-ins
    /// are then laid over it, and the blob is serialized into the "cfg" item that SaveConfig reads.
    /// Only after that are the log-level and analytics values applied to preferences.
    /// </summary>
    public async Task InitializeConfig(LoginCredentials creds, string partnerId)
    {
        var obj = GetUserObject(creds);

        var dict = await obj.Client.GetIntegratorClientSettings();

        var cfg = new ConfigurationBlob();
        dict.MapDaldevanToConfig(cfg);

        await RestoreCrmsLocally(obj.Storage, cfg);

        var v = cfg.Save();
        obj.Cfg["cfg"] = new KeyValueItem("cfg", v);

        dict.MapDaldevanToPrefs();
    }

    private async Task RestoreCrmsLocally(IKeyValueStorage storage, ConfigurationBlob dst)
    {
        // When nothing is stored, CrmAddins keeps whatever the mapping set; otherwise the stored
        // dictionary replaces it completely.
        var crms = await storage.GetString(ConfigurationKey);
        if (crms.IsNullOrEmpty())
            return;

        dst.CrmAddins = crms.DeserializeFromJson<Dictionary<string, ConfigurationBlob.CrmAddinBlob>>();
    }

    private async Task SaveCrmsLocally(IKeyValueStorage storage, ConfigurationBlob src)
    {
        // A null or empty add-in set removes the key instead of writing an empty value, so
        // RestoreCrmsLocally leaves the blob alone next time.
        if (src.CrmAddins == null || src.CrmAddins.Count == 0)
        {
            await storage.RemoveKey(ConfigurationKey);
            return;
        }

        var crms = src.CrmAddins.SerializeToJson(Formatting.None);
        await storage.SetString(ConfigurationKey, crms);
    }

    public async Task SaveConfig()
    {
        // Users whose "cfg" item was never filled by InitializeConfig are skipped. For each
        // remaining user, CRM add-ins are saved locally before the server update, so they persist
        // even if the upload throws.
        foreach (var userObj in _cache.Values)
        {
            var cfg = userObj.Cfg.GetValueOrDefault("cfg");
            if (cfg == null)
                continue;

            var config = ConfigurationBlob.Load(cfg.Value);

            var dict = new Dictionary<string, string>();
            config.MapConfigToDaldevan(dict);
            dict.MapPrefsToDaldevan();

            await SaveCrmsLocally(userObj.Storage, config);
            await userObj.Client.UpdateIntegratorClientSettings(dict);
        }
    }

    public Task DiscardChanges()
    {
        foreach (var userObj in _cache.Values)
            userObj.Cfg.DiscardChanges();

        return Task.CompletedTask;
    }
    #endregion

    #region IDisposable 

    public void Dispose()
    {
        foreach (var userObj in _cache.Values)
            userObj.Client.Dispose();
    }

    #endregion

    #region Policies

    public async Task<Policy[]> GetPolicies(LoginCredentials credentials, string partnerId)
    {
        var obj = GetUserObject(credentials);

        var p = await obj.Client.GetIntegratorClientPolicies();
        return p.MapDaldevanToPolicies();
    }

    #endregion

    #region Osab

    public async Task<OsabDefinition[]> GetOsabDefinitions(LoginCredentials creds, string partnerId)
    {
        var obj = GetUserObject(creds);

        // A null Data gives an empty array. A null Items list is tolerated by
        // ToEnumerableWithNullCheck.
        var cfg = await obj.Client.GetInternalCrmConfigs();
        if (cfg.Data == null)
            return Array.Empty<OsabDefinition>();

        return cfg.Data.Items
            .ToEnumerableWithNullCheck()
            .Select(s =>
            {
                ConfigurationBlob.CrmAddinBlob o = null;

                var cc = s.CrmConfigurationCommon;
                if (cc != null)
                {
                    // An unrecognized cache frequency unit comes back as unknown and is replaced
                    // with Minutes.
                    var cfu = cc.CacheFrequencyUnit.ToSafeEnum<CacheFrequencyUnit>();
                    o = new ConfigurationBlob.CrmAddinBlob(s.CrmType)
                    {
                        Name = s.Description,
                        Enabled = true,
                        AutoPopOption = cc.AutoPopOption.ToSafeEnum<CrmActivityAutoPopOption>(),
                        CreateActivityOnCallEnd = cc.CreateActivityOnCallEnd,
                        EnableActivitiesOnInternalNumbers = cc.EnableActivitiesOnInternalNumbers,
                        ShowActivityOnCall = cc.ShowActivityOnCall,
                        Cached = cc.Cached,
                        CacheFrequencyUnit = cfu == CacheFrequencyUnit.unknown ? CacheFrequencyUnit.Minutes : cfu,
                        CacheFrequency = cc.CacheFrequency,
                        RelatedDataEnabled = cc.RelatedDataEnabled,
                        OsabKind = OsabKind.Osab
                    };
                }
                else
                {
                    // Without common CRM settings, only the name, the enabled flag and the kind
                    // are set; all other add-in fields keep their defaults.
                    o = new ConfigurationBlob.CrmAddinBlob(s.CrmType)
                    {
                        Name = s.Description,
                        Enabled = true,
                        OsabKind = OsabKind.Osab
                    };
                }

                // The CRM configuration arrives encrypted and is decrypted with the nonce of this
                // user's session; an empty value is passed through unchanged.
                var cs = s.CrmConfiguration;
                if (!cs.IsNullOrEmpty())
                    cs = EncryptionUtils.DecryptAesEcbBase64(cs, obj.Client.Nonce);

                return new OsabDefinition(s.CrmConfigurationId, s.CrmType)
                {
                    ForceUseCommonConfig = true,
                    CommonConfig = o,
                    Name = s.Description,
                    CrmConfigurationJson = cs
                };
            })
            .ToArray();
    }

    #endregion
}
